namespace Lorvomex.Business.Cloud.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium dokumentów KSeF.
    /// </summary>
    public interface IKSeFDocumentRepository
    {
    }
}
