namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Serwis okna kartoteki dokumentów chmurowych.
    /// </summary>
    public interface ISodCloudCardIndexViewUIService
    {
    }
}
