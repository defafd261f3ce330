using Lorvomex.Business.Cloud.Interfaces.Consts;
using Lorvomex.Business.Cloud.Interfaces.Providers;

namespace Lorvomex.Business.Cloud.Module.Services
{
    /// <summary>
    /// Nazwy korzeni dokumentów chmurowych: stała i inna dla każdego rodzaju dokumentu.
    /// </summary>
    public class CloudDocumentRootNameProvider : ICloudDocumentRootNameProvider
    {
        /// <inheritdoc />
        public string GetDocumentRootName(CloudDocumentType documentType) => $"LorvomexCloud{documentType}Document";
    }
}
