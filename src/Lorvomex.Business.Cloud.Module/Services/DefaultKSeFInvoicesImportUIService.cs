/*
 * Wraps a lazily created import service so the UI can start a KSeF invoice import and the two
 * buffer-processing steps, and it reports any failure as an error dialog instead of throwing. The
 * import is awaited on a thread-pool task. The buffer calls are started and left running, with a
 * continuation that returns to the caller's synchronization context to show errors. ShowError
 * attaches a summary with company, environment, user and time details only when an eArchive
 * exception, possibly nested in aggregates, carries a cloud response error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Controls.DynamicDialogs.Extensions;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Company.Interfaces.Services;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.API.Exceptions;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.API.Tools;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.API.DTO;

namespace Lorvomex.Business.Cloud.Module.Services
{
    /// <summary>
    /// Domyślna implementacja serwisu importu faktur KSeF.
    /// </summary>
    public class DefaultKSeFInvoicesImportUIService : IKSeFInvoicesImportUIService
    {
        /// <summary>
        /// The wrapped service is created on the first .Value access, so building this class does
        /// not build the import service.
        /// </summary>
        private readonly Lazy<IKSeFInvoicesImportService> _ksefInvoicesImportService;
        private readonly IDynamicDialogProvider _dynamicDialogProvider;
        private readonly ICurrentUserLorvomexIdService _currentUserLorvomexIdService;
        private readonly IClientConfig _clientConfig;

        /// <summary>
        /// Dialog title shared by import errors and errors from processing invoices imported to the
        /// buffer.
        /// </summary>
        private const string WprowadzDoBufora = "Wprowadź do bufora";

        /// <inheritdoc />
        public bool IsInvoicesImportInProgress => _ksefInvoicesImportService.Value.IsInvoicesImportInProgress;

        /// <inheritdoc />
        public DefaultKSeFInvoicesImportUIService(
            Lazy<IKSeFInvoicesImportService> ksefInvoicesImportService,
            IDynamicDialogProvider dynamicDialogProvider,
            ICurrentUserLorvomexIdService currentUserLorvomexIdService, IClientConfig clientConfig)
        {
            _ksefInvoicesImportService = ksefInvoicesImportService;
            _dynamicDialogProvider = dynamicDialogProvider;
            _currentUserLorvomexIdService = currentUserLorvomexIdService;
            _clientConfig = clientConfig;
        }

        /// <inheritdoc />
        public async Task ImportKsefInvoicesAsync(List<InvoiceToGet> invoices, KSeFInvoicesImportArgs args)
        {
            try
            {
                // Task.Run moves the whole import off the calling thread; awaiting it brings any
                // exception from the import into the catch below. The import result is discarded.
                await Task.Run(ImportInvoicesAsync);
            }

            catch (Exception e)
            {
                // Failures are shown and swallowed, so an awaiting caller always completes
                // normally.
                ShowError(e, WprowadzDoBufora);
            }


            // Passes CancellationToken.None, so nothing here can cancel a running import.
            Task<KSeFInvoicesImportResult> ImportInvoicesAsync() => _ksefInvoicesImportService.Value.ImportInvoicesAsync(invoices, args, CancellationToken.None, null);
        }

        /// <inheritdoc />
        public void ProcessKseFInvoicesImportedToBuffer()
        {
            // Not awaited, so this method returns at once.
            // TaskScheduler.FromCurrentSynchronizationContext needs a current synchronization
            // context at call time and throws InvalidOperationException without one, so callers
            // must be on such a thread (normally the UI thread).
            _ksefInvoicesImportService.Value.ProcessKseFInvoicesImportedToBufferAsync()
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        // task.Exception is an AggregateException; ShowError looks inside it for
                        // eArchive cloud errors.
                        ShowError(task.Exception, WprowadzDoBufora);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <inheritdoc />
        public void ProcessKseFInvoiceDeletedFromBuffer(Guid invoiceId)
        {
            // Same fire-and-forget pattern as buffer processing, but errors get their own title.
            _ksefInvoicesImportService.Value.ProcessKseFInvoiceDeletedFromBufferAsync(invoiceId)
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        ShowError(task.Exception, "Usuwanie z bufora");
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void ShowError(Exception exception, string errorTitle)
        {
            // A null exception shows nothing.
            if (exception == null)
            {
                return;
            }

            if (!ShouldShowAdditionalInformation(exception))
            {
                _dynamicDialogProvider.ShowErrorDialog(errorTitle, exception);

                return;
            }

            // Built at the moment the dialog is shown, so the timestamp is local time of the error
            // display, not of the failure.
            EArchiveExceptionInfo exceptionInfo = GetAdditionalExceptionInfo();

            var exceptionInfoRaw = new SummaryInformation(
                MessageType.Information,
                exceptionInfo.ToString(),
                600);

            _dynamicDialogProvider.ShowErrorDialog(errorTitle, exception, exceptionInfoRaw);

            bool ShouldShowAdditionalInformation(Exception e)
            {
                switch (e)
                {
                    case AggregateException aggregateException:
                        // Recursive, so aggregates nested at any depth qualify if any inner
                        // exception does; an aggregate with no inner exceptions yields false.
                        return aggregateException.InnerExceptions.Any(ShouldShowAdditionalInformation);

                    case EArchiveException eArchiveException:

                        return eArchiveException.HasCloudResponseError;

                    default:

                        return false;
                }
            }

            EArchiveExceptionInfo GetAdditionalExceptionInfo() => new EArchiveExceptionInfo(
                _clientConfig.CompanyNip,
                _clientConfig.CompanyEnvironmentId,
                _clientConfig.OrganizationEnvironmentId,
                DateTime.Now,
                _currentUserLorvomexIdService.UserName);
        }
    }
}
