namespace Lorvomex.Business.Cloud.Interfaces.Services
{
    /// <summary>
    /// Domyślne parametry wczytywania faktur KSeF.
    /// </summary>
    public interface IKSeFDefaultLoadParameters
    {
    }
}
