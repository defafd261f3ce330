using Lorvomex.Business.Cloud.Interfaces.Repositories;

namespace Lorvomex.Business.Cloud.DAL.Repositories.KSeF
{
    /// <summary>
    /// Repozytorium lokalnych danych kartoteki faktur KSeF.
    /// </summary>
    public class DefaultKSeFCardIndexLocalDataRepository : IKSeFCardIndexLocalDataRepository
    {
    }
}
