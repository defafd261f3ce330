using System.Collections.Generic;
using Lorvomex.Business.Cloud.Interfaces.DTO;

namespace Lorvomex.Business.Cloud.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium wierszy kartoteki dokumentów chmurowych.
    /// </summary>
    public interface ISodCloudCardIndexRepository
    {
        /// <summary>Nieukryte dokumenty z Chmury.</summary>
        List<SodCloudCardIndexDto> GetAll();
    }
}
