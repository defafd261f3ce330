namespace Lorvomex.Business.Cloud.Interfaces.Services
{
    /// <summary>
    /// Serwis deklaracji z Chmury.
    /// </summary>
    public interface ICloudDeclarationService
    {
    }
}
