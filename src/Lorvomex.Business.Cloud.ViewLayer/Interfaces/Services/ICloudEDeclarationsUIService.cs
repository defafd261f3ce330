namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Serwis UI e-deklaracji z Chmury.
    /// </summary>
    public interface ICloudEDeclarationsUIService
    {
    }
}
