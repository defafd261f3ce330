/*
 * Clears the CloudBoundApproved flag on each given row and reports progress after every row.
 * Before each row it checks for cancellation and stops once it is requested. It returns an already
 * completed task whose count is the number of rows handled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Enums;
using Lorvomex.Business.Cloud.Interfaces.Helpers;
using Lorvomex.Business.Cloud.Interfaces.Services;

namespace Lorvomex.Business.Cloud.Example
{
    /// <summary>
    /// The accounting host's (FKF) part: updates the cloud links of the rows whose binding was approved locally.
    /// </summary>
    public class AccountingCloudSynchronization : IKSeFCardIndexCloudSynchronizationService
    {
        public Task<KSeFSynchronizationResult> SynchronizeCloudWithLocalDataAsync(IEnumerable<KSeFCardIndexDTO> dtos, OperationProgress progress, CancellationToken cancellationToken)
        {
            var rows = dtos.ToList();
            var done = 0;
            foreach (var row in rows.TakeWhile(_ => !cancellationToken.IsCancellationRequested))
            {
                row.LocalFlags &= ~KSeFCardIndexDTOLocalFlags.CloudBoundApproved;
                // Percent, truncated by integer division: with 3 rows this reports 33, 66, 100.
                // Empty input never reaches this line, so Count is never zero here.
                progress.Report(++done * 100 / rows.Count);
            }
            return Task.FromResult(new KSeFSynchronizationResult { SynchronizedCount = done });
        }
    }
}
