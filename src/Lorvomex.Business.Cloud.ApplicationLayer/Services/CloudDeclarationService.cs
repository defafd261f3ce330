using Lorvomex.Business.Cloud.Interfaces.Services;

namespace Lorvomex.Business.Cloud.ApplicationLayer.Services
{
    /// <summary>
    /// Serwis deklaracji z Chmury.
    /// </summary>
    public class CloudDeclarationService : ICloudDeclarationService
    {
    }
}
