using System;
using System.Threading.Tasks;

namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Wyświetlanie faktur z Chmury.
    /// </summary>
    public interface ILorvomexCloudInvoicesDisplayUiService
    {
        /// <summary>Pobiera i otwiera PDF faktury.</summary>
        Task ShowInvoicePdfAsync(Guid eArchiveGuid);
    }
}
