using System.Collections.Generic;
using Lorvomex.Business.Cloud.Interfaces.DTO;

namespace Lorvomex.Business.Cloud.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium wierszy kartoteki faktur KSeF.
    /// </summary>
    public interface IKSeFCardIndexRepository
    {
        /// <summary>Faktury KSeF z Chmury.</summary>
        List<KSeFCardIndexDTO> GetAll();
    }
}
