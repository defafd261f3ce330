// Stand-in for DevExpress (DevExpress.Data): the proxy that its asynchronous grid hands out for rows read on another thread.
namespace DevExpress.Data.Async.Helpers
{
    public class ReadonlyThreadSafeProxyForObjectFromAnotherThread
    {
        public ReadonlyThreadSafeProxyForObjectFromAnotherThread(object originalRow) => OriginalRow = originalRow;

        public object OriginalRow { get; }
    }
}
