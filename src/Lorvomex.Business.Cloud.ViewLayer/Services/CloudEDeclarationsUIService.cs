using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;

namespace Lorvomex.Business.Cloud.ViewLayer.Services
{
    /// <summary>
    /// Serwis UI e-deklaracji z Chmury.
    /// </summary>
    public class CloudEDeclarationsUIService : ICloudEDeclarationsUIService
    {
    }
}
