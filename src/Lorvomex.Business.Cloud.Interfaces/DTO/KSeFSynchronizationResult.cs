namespace Lorvomex.Business.Cloud.Interfaces.DTO
{
    /// <summary>
    /// Wynik aktualizacji powiązań z Chmurą.
    /// </summary>
    public class KSeFSynchronizationResult
    {
        /// <summary>Liczba zaktualizowanych dokumentów.</summary>
        public int SynchronizedCount { get; set; }
    }
}
