using Lorvomex.Business.Cloud.Interfaces.Services;

namespace Lorvomex.Business.Cloud.ApplicationLayer.Services
{
    /// <summary>
    /// Domyślne parametry wczytywania faktur KSeF.
    /// </summary>
    public class KSeFDefaultLoadParameters : IKSeFDefaultLoadParameters
    {
    }
}
