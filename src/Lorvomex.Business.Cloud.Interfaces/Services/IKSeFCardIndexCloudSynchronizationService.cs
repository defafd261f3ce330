using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Helpers;

namespace Lorvomex.Business.Cloud.Interfaces.Services
{
    /// <summary>
    /// Aktualizacja powiązań faktur KSeF z Chmurą na podstawie danych lokalnych (dostarcza ją program księgowy).
    /// </summary>
    public interface IKSeFCardIndexCloudSynchronizationService
    {
        Task<KSeFSynchronizationResult> SynchronizeCloudWithLocalDataAsync(IEnumerable<KSeFCardIndexDTO> dtos, OperationProgress progress, CancellationToken cancellationToken);
    }
}
