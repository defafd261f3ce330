using System.Collections.Generic;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Enums;

namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces.Providers
{
    /// <summary>
    /// Dostęp do wierszy wydanych kartotece faktur KSeF.
    /// </summary>
    public interface IKSeFCardIndexDataProvider
    {
        /// <summary>Czy któryś wiersz ma zatwierdzone powiązanie do aktualizacji w Chmurze.</summary>
        bool IsCloudLinksUpdateNeeded { get; }

        /// <summary>Wiersze, które mają wszystkie podane znaczniki.</summary>
        IEnumerable<KSeFCardIndexDTO> GetRowsWithLocalFlags(KSeFCardIndexDTOLocalFlags flags);
    }
}
