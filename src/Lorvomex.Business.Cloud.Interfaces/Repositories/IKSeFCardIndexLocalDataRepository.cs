namespace Lorvomex.Business.Cloud.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium lokalnych danych kartoteki faktur KSeF.
    /// </summary>
    public interface IKSeFCardIndexLocalDataRepository
    {
    }
}
