using Lorvomex.Business.Cloud.Interfaces.Repositories;

namespace Lorvomex.Business.Cloud.DAL.Repositories.KSeF
{
    /// <summary>
    /// Repozytorium dokumentów KSeF.
    /// </summary>
    public class KSeFDocumentRepository : IKSeFDocumentRepository
    {
    }
}
