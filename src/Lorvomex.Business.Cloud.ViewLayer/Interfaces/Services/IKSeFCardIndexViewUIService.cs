using System.Collections.Generic;
using System.Threading.Tasks;
using Sage.PL.Common.Interfaces;
using Lorvomex.Business.Cloud.Interfaces.DTO;

namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Serwis okna repozytorium dokumentów KSeF.
    /// </summary>
    public interface IKSeFCardIndexViewUIService
    {
        /// <summary>Otwiera okno Faktury KSeF albo informuje o braku konfiguracji połączenia z Chmurą.</summary>
        void ShowKsefInvoicesList();

        /// <summary>Aktualizuje powiązania wierszy z Chmurą i pokazuje wynik.</summary>
        Task<KSeFSynchronizationResult> SynchronizeKSeFCloudWithLocalDataAsync(IEnumerable<KSeFCardIndexDTO> dtos);

        /// <summary>Pokazuje ustawienia importu faktur KSeF i zapisuje zatwierdzone.</summary>
        PopupServiceResult ShowKSeFImportSettingsDialog();
    }
}
