using Sage.PL.Common.Interfaces.DynamicDialogs;

namespace Lorvomex.Business.Cloud.Interfaces.Helpers
{
    /// <summary>
    /// Postęp operacji, pokazywany w oknie z paskiem postępu.
    /// </summary>
    public class OperationProgress : IProgressChangeRequested
    {
        /// <inheritdoc />
        public event ProgressChangeRequestedEventHandler ProgressChangeRequested;

        /// <summary>
        /// Zgłasza postęp operacji (100 kończy operację).
        /// </summary>
        public void Report(int percent) => ProgressChangeRequested?.Invoke(this, new ProgressChangeRequestedEventArgs(percent));
    }
}
