using Sage.PL.Common.Controls.DynamicDialogs.Extensions;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Lorvomex.Authorization.Application.Interfaces;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace Lorvomex.Business.Cloud.Module.Services
{
    /// <summary>
    /// Lorvomex Cloud Invoices Display User Interface Service.
    /// Provides UI Service methods on Lorvomex Cloud Invoices arbitrary files.
    /// </summary>
    public class LorvomexCloudInvoicesDisplayUiService : ILorvomexCloudInvoicesDisplayUiService
    {
        private readonly ILorvomexCloudInvoiceFileService _lorvomexCloudInvoiceFileImportService;
        private readonly IDynamicDialogProvider _dynamicDialogProvider;
        private readonly Sage.PL.App.Interfaces.IApplicationInfo _applicationInfo;
        private readonly IAuthSessionManager _authSessionManager;

        /// <summary>
        /// Set on each download that returns content, and read by SavePdfFile.
        /// </summary>
        private string _fileName = string.Empty;

        /// <summary>
        /// Initializes a new instance of the LorvomexCloudInvoicesDisplayUiService class.
        /// </summary>
        /// <param name="lorvomexCloudInvoiceFileImportService">Lorvomex Cloud Invoice File service invoice.</param>
        /// <param name="dynamicDialogProvider">Dynamic dialog provider.</param>
        /// <param name="applicationInfo">Application information.</param>
        /// <param name="authSessionManager">Authorization session manager.</param>
        public LorvomexCloudInvoicesDisplayUiService(
            ILorvomexCloudInvoiceFileService lorvomexCloudInvoiceFileImportService,
            IDynamicDialogProvider dynamicDialogProvider,
            Sage.PL.App.Interfaces.IApplicationInfo applicationInfo,
            IAuthSessionManager authSessionManager)
        {
            _lorvomexCloudInvoiceFileImportService = lorvomexCloudInvoiceFileImportService;
            _dynamicDialogProvider = dynamicDialogProvider;
            _applicationInfo = applicationInfo;
            _authSessionManager = authSessionManager;
        }

        /// <summary>
        /// Retrieves and displays an invoice PDF document from Lorvomex Cloud.
        /// </summary>
        /// <param name="eArchiveGuid">Unique eArchive document identifier.</param>
        public async Task ShowInvoicePdfAsync(Guid eArchiveGuid)
        {
            // Created before try so that both the success path and the catch can close the dialog.
            LorvomexCloudPdfDownloadProgress progress = new LorvomexCloudPdfDownloadProgress();
            try
            {
                var token = await _authSessionManager.GetTokenAsync(false);
                // An empty token means no sign-in. An info dialog is shown and nothing is
                // downloaded.
                if (string.IsNullOrEmpty(token))
                {
                    _dynamicDialogProvider.ShowInfoDialog(
                        _applicationInfo.ProductNameWithLine,
                        "Wyświetlenie podglądu dokumentu wymaga zalogowania do Chmury Symfonii.",
                        "Nie udało się zalogować użytkownika",
                        true);
                    return;
                }

                // Only queues the dialog on the dispatcher. The download starts without waiting
                // for it.
                ShowProgressDialog(progress);

                byte[] pdfContentStream = await _lorvomexCloudInvoiceFileImportService.GetInvoicePdfFromLorvomexCloudAsync(eArchiveGuid);

                // Null content opens nothing, but the dialog is still closed below.
                if (pdfContentStream != null)
                {
                    // Named by the document Guid in the temp folder, so previewing the same
                    // document again overwrites that file.
                    _fileName = Path.Combine(Path.GetTempPath(), $"{eArchiveGuid}.pdf");

                    SavePdfFile(pdfContentStream);

                    if (File.Exists(_fileName))
                    {
                        Process.Start(_fileName);
                    }
                }

                // Sets IsClosed, so a dialog still queued in ShowProgressDialog is never shown.
                progress.CloseDialog();
            }
            catch (Exception ex)
            {
                progress.CloseDialog();
                _dynamicDialogProvider.ShowInfoDialog(
                    _applicationInfo.ProductNameWithLine,
                    "Nie udało się wyświetlić podglądu dokumentu. Spróbuj ponownie później.",
                    ex.Message,
                    true);
            }

        }

        /// <summary>
        /// Shows a progress dialog while downloading file from Lorvomex Cloud.
        /// </summary>
        /// <param name="downloadProgress">Download progress</param>
        private void ShowProgressDialog(LorvomexCloudPdfDownloadProgress downloadProgress)
        {
            // If the download has already ended when the dispatcher runs this, IsClosed is set and
            // no dialog appears. Otherwise the dialog closes on progress 100.
            Application.Current.Dispatcher.InvokeAsync(() => downloadProgress.IsClosed ? null : _dynamicDialogProvider.ShowProgressDialog(
                downloadProgress,
                _applicationInfo.ProductNameWithLine,
                "Pobieranie z Chmury Symfonii w toku." + Environment.NewLine + "Proszę czekać...",
                (cfg) => cfg.SetProgressBarMode(ProgressBarMode.Indeterminate)));
        }

        /// <summary>
        /// Zapisuje plik PDF, z Symfonii Cloud, na dysku lokalnym.
        /// </summary>
        private void SavePdfFile(byte[] pdfContentStream)
        {
            File.WriteAllBytes(_fileName, pdfContentStream);
        }

        #region Lorvomex Cloud PDF Download Progress

        /// <summary>
        /// Lorvomex Cloud Invoice File Download Progress.
        /// </summary>
        private class LorvomexCloudPdfDownloadProgress : IProgressChangeRequested
        {
            /// <inheritdoc />
            public event ProgressChangeRequestedEventHandler ProgressChangeRequested;

            /// <summary>
            /// Whether the download has ended: a dialog not shown by then is not shown at all.
            /// </summary>
            public bool IsClosed { get; private set; }

            /// <summary>
            /// Closes dialog.
            /// </summary>
            public void CloseDialog()
            {
                // Set before raising the event, so a dialog queued but not yet shown is skipped.
                // Without subscribers only this flag changes.
                IsClosed = true;
                if (ProgressChangeRequested != null)
                {
                    ProgressChangeRequested(this, new ProgressChangeRequestedEventArgs(100));
                }
            }
        }
        #endregion Lorvomex Cloud PDF Download Progress
    }
}
