using Lorvomex.Business.Cloud.Interfaces.Consts;

namespace Lorvomex.Business.Cloud.Interfaces.Providers
{
    /// <summary>
    /// Dostarcza nazwę korzenia dokumentu chmurowego, pod którą rejestrowane jest repozytorium podglądu.
    /// </summary>
    public interface ICloudDocumentRootNameProvider
    {
        string GetDocumentRootName(CloudDocumentType documentType);
    }
}
