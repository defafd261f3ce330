/*
 * Opens the KSeF invoice list window, runs the cloud-to-local synchronization behind a cancellable
 * progress dialog, and shows and saves the KSeF import settings popup. Opening the list is gated
 * on the cloud connection configuration: without it the user gets a dialog whose content depends
 * on admin rights, and the view is not opened. Synchronization needs the optional synchronization
 * service and throws when it was not injected. A private pair of helpers builds load-parameter XML
 * and clears the fields that do not belong to the chosen period type.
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
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Enums;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Repositories;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using Sage.PL.Navigation.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Helpers;
using Lorvomex.Business.Cloud.Interfaces.Metadata.DTO;
using Lorvomex.Business.Cloud.Interfaces.Services;
using Lorvomex.Business.Cloud.Module.Properties;
using Lorvomex.Business.Cloud.ViewLayer.Services;
using Lorvomex.Business.Cloud.ViewLayer.Views.KSeF;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.API.Tools;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Styles = Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.App.Interfaces;
using Lorvomex.Business.Cloud.DAL.Extensions;
using Unity;
using Lorvomex.Business.Cloud.DAL.Resources.Metadata;

namespace Lorvomex.Business.Cloud.Module.Services
{
    /// <summary>
    /// Serwis zawierający metody inicjujące okno repozytorium dokumentów KSeF.
    /// </summary>
    /// <seealso cref="IKSeFCardIndexViewUIService" />
    public class KSeFCardIndexViewUIService : IKSeFCardIndexViewUIService
    {
        readonly IPopupUIService popupUIService;
        readonly IDataMetadataService dataMetadataService;
        readonly IServiceFactory serviceFactory;
        readonly IUIMetadataRepository uIMetadataRepository;
        readonly IShowMessage showMessage;
        readonly IMetadataDTOFactory metadataDTOFactory;
        private readonly IShellNavigator2 _shellNavigator;
        private readonly IClientConfig _clientConfig;
        private readonly IDynamicDialogProvider _dynamicDialogProvider;
        private readonly IPermissionsManager _permissionsManager;
        private readonly IProductLineInfo _productLineInfo;
        private readonly ISynchronizationContextHelper _synchronizationContextHelper;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IKSeFDefaultLoadParameters _iKSeFDefaultLoadParameters;
        /// <summary>
        /// May be null because it is injected as an optional dependency;
        /// SynchronizeKSeFCloudWithLocalDataAsync checks it before use.
        /// </summary>
        private readonly IKSeFCardIndexCloudSynchronizationService _kSeFCardIndexCloudSynchronizationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="KSeFCardIndexViewUIService" /> class.
        /// </summary>
        /// <param name="popupUIService">A service realizing basic operations on popup window.</param>
        /// <param name="dataMetadataService">A service realizing retrieving views data metadata.</param>
        /// <param name="serviceFactory">A service realizing services resolving definied in metadata.</param>
        /// <param name="uIMetadataRepository">User interface metadata repository.</param>
        /// <param name="showMessage">A service realizing showing messages.</param>
        /// <param name="metadataDTOFactory">Data transfer object factory service.</param>
        /// <param name="shellNavigator">Funkcje nawigacyjne aplikacji.</param>
        /// <param name="clientConfig">Funkcje konfiguracyjne połączenia z Chmurą.</param>
        /// <param name="permissionsManager">Serwis zarządzania uprawnieniami.</param>
        /// <param name="dynamicDialogProvider">Serwis dostarczania dynamicznych okien dialogowych.</param>
        /// <param name="productLineInfo">Informacja o produktowej linii programu.</param>
        /// <param name="synchronizationContextHelper">Narzędzia synchronizacji kontekstu.</param>
        /// <param name="applicationInfo">Informacja o bieżącej aplikacji.</param>
        public KSeFCardIndexViewUIService(
            IPopupUIService popupUIService,
            IDataMetadataService dataMetadataService,
            IServiceFactory serviceFactory,
            IUIMetadataRepository uIMetadataRepository,
            IShowMessage showMessage,
            IMetadataDTOFactory metadataDTOFactory,
            IShellNavigator2 shellNavigator,
            IClientConfig clientConfig,
            IPermissionsManager permissionsManager,
            IDynamicDialogProvider dynamicDialogProvider,
            IProductLineInfo productLineInfo,
            ISynchronizationContextHelper synchronizationContextHelper,
            IApplicationInfo applicationInfo, IKSeFDefaultLoadParameters iKSeFDefaultLoadParameters,
            [OptionalDependency] IKSeFCardIndexCloudSynchronizationService kSeFCardIndexCloudSynchronizationService)
        {
            this.popupUIService = popupUIService;
            this.dataMetadataService = dataMetadataService;
            this.serviceFactory = serviceFactory;
            this.uIMetadataRepository = uIMetadataRepository;
            this.showMessage = showMessage;
            this.metadataDTOFactory = metadataDTOFactory;
            _dynamicDialogProvider = dynamicDialogProvider;
            _permissionsManager = permissionsManager;
            _clientConfig = clientConfig;
            _shellNavigator = shellNavigator;
            _productLineInfo = productLineInfo;
            _synchronizationContextHelper = synchronizationContextHelper;
            _applicationInfo = applicationInfo;
            _iKSeFDefaultLoadParameters = iKSeFDefaultLoadParameters;
            // Unity supplies null here when no synchronization service is registered, instead of
            // failing construction.
            _kSeFCardIndexCloudSynchronizationService = kSeFCardIndexCloudSynchronizationService;
        }

        /// <inheritdoc/>
        public void ShowKsefInvoicesList()
        {
            // Without a cloud connection configuration the method shows a dialog and returns
            // without opening the view.
            if (!_clientConfig.IsCloudConnectionConfigurationSet())
            {
                // Admins get a button leading to the help topic on configuring the connection;
                // other users are only told to contact an administrator.
                if (_permissionsManager.IsAdmin)
                {
                    // With a null dialog provider nothing is shown, but the method still returns
                    // early.
                    _dynamicDialogProvider?
                    .CreateBuilder()
                    .SetTitle("Faktury KSeF")
                    .SetMessage(MessageType.Information,
                    "Przed rozpoczęciem pracy w oknie Faktury KSeF potrzebne jest wykonanie konfiguracji połączenia z Chmurą Pridavan.\n\n" +
                    "Szczegółowy opis procesu łączenia z Chmurą Pridavan znajdziesz w instrukcji.")
                    .AddButtons(
                        DialogButton.OK.SetText("Przejdź do instrukcji").OnClick(c => GoToConfigurationOfCloudConnectionHelp()),
                        DialogButton.Cancel.SetText("Zamknij")
                    )
                    .CreateDialog()
                    .ShowDialog();
                }
                else
                {
                    _dynamicDialogProvider?
                    .CreateBuilder()
                    .SetTitle("Faktury KSeF")
                    .SetMessage(MessageType.Information,
                    "Przed rozpoczęciem pracy w oknie Faktury KSeF potrzebne jest wykonanie konfiguracji połączenia z Chmurą Pridavan.\n\n" +
                    "Konfigurację może wykonać jedynie użytkownik posiadający uprawnienia administratora. Skontaktuj się ze swoim Administratorem systemu.")
                    .AddButtons(
                        DialogButton.OK.SetText("Zamknij")
                    )
                    .CreateDialog()
                    .ShowDialog();
                }

                return;
            }

            _synchronizationContextHelper.EnsureUISynchronizationContext();

            // Not awaited. The view is resolved through the factory inside the lambda, so its
            // creation is left to the navigator; the progress control is set to appear with no
            // delay.
            _shellNavigator.ShowViewAsync(() => serviceFactory.Resolve<KSeFCardIndexView>(), new OpenViewParams
            {
                Title = "Faktury KSeF",
                ShowProgressControl = true,
                ProgressDelay = 0,
            });
        }

        /// <inheritdoc/>
        public async Task<KSeFSynchronizationResult> SynchronizeKSeFCloudWithLocalDataAsync(IEnumerable<KSeFCardIndexDTO> dtos)
        {
            // Fails fast when the optional synchronization service was not registered.
            if (_kSeFCardIndexCloudSynchronizationService is null)
            {
                throw new InvalidOperationException($"Brak serwisu {nameof(IKSeFCardIndexCloudSynchronizationService)}.");
            }

            // The same progress object is written by the background synchronization and read by
            // the dialog's progress bar.
            var progress = new OperationProgress();

            // The using block covers the await below, so the token source is disposed only after
            // the synchronization finishes and its cancellation state has been read.
            using (var tokenSource = new CancellationTokenSource())
            {
                // Started on the thread pool before the dialog appears, so work runs while the
                // dialog reports progress; the dialog closes itself two seconds after the progress
                // finishes.
                var result = Task.Run(() => _kSeFCardIndexCloudSynchronizationService
                    .SynchronizeCloudWithLocalDataAsync(dtos, progress, tokenSource.Token));

                var dialogButton = _dynamicDialogProvider.CreateBuilder()
                        .SetTitle(Resources.AktualizacjaPowiazanZChmura)
                        .SetMessage(MessageType.Information, "Aktualizacja w toku. Proszę czekać.")
                        .AddButtons(DialogButton.Break.SetPrimary(true).SetDefault(true))
                        .AddProgressBar(progress, conf => conf
                            .CloseDialogAfterFinished(TimeSpan.FromSeconds(2))
                            .SetProgressBarMode(ProgressBarMode.Normal))
                        .CreateDialog()
                        .ShowDialog();

                // Cancellation is requested only when the returned button has type Cancel; a null
                // result or any other button lets the synchronization run on.
                if (dialogButton?.ButtonType == DialogButton.Type.Cancel)
                {
                    // With throwOnFirstException set, an exception from a registered cancellation
                    // callback propagates out of Cancel right away.
                    tokenSource.Cancel(throwOnFirstException: true);
                }

                // Awaited even after cancellation so the partial count can be reported; if the
                // synchronization throws, the exception reaches the caller and no summary dialog
                // is shown.
                var resultValue = await result;
                
                // Polish ending after "dla": a count of 1 gives "dokumentu"; any other count, e.g.
                // 0 or 5, gives "dokumentów".
                var suffix = resultValue.SynchronizedCount == 1 ? "u" : "ów";

                var message = $"Wykonano aktualizację dla {resultValue.SynchronizedCount} dokument{suffix}.";

                // Whether the run was cancelled is read from the token source, not from the
                // result; a cancelled run gets a warning with a cancellation line above the count.
                if (tokenSource.IsCancellationRequested)
                {
                    message = string.Join(Environment.NewLine, new[] { "Operacja została anulowana.", message });

                    _dynamicDialogProvider.ShowWarningDialog(Resources.AktualizacjaPowiazanZChmura, message, default, false);
                }
                else
                {
                    _dynamicDialogProvider.ShowInfoDialog(Resources.AktualizacjaPowiazanZChmura, message, default, false);
                }
               
                // The result is returned in both the cancelled and the completed case.
                return resultValue;
            }      
        }

        /// <inheritdoc/>
        public PopupServiceResult ShowKSeFImportSettingsDialog()
        {
            try
            {

                // The cast throws if the factory returns a different type; the catch below turns
                // that into an error message.
                var dataOperationsService = (KSeFImportSettingsDataOperationsUIService)serviceFactory.ConstructService(typeof(KSeFImportSettingsDataOperationsUIService));
                // Initial popup data is built from the same data metadata that is passed to the
                // popup.
                var initialData = dataOperationsService.SetInitialImportSettingsData(MetadataResources.KSeFImportSettingsDataMetadata);

                var popupArgs = new PopupServicePresentationArgs()
                {
                    Title = "Ustawienia importu faktur z KSeF",
                    Name = "KSeFImportSettings",
                    LayoutType = Sage.PL.App.Interfaces.Enums.WindowLayoutType.Simple,
                    WindowType = WindowType.CreateButtons,
                    Width = 485,
                    Height = 400,
                    IsSingleInstanceWindow = true
                };

                var args = new PopupServiceArgs
                {
                    DataMetadata = MetadataResources.KSeFImportSettingsDataMetadata,
                    UiMetadata = MetadataResources.KSeFImportSettingsUIMetadata,
                    DataOperationsService = dataOperationsService,
                    PossibleButtons = Sage.PL.Common.Interfaces.PossibleResults.OK,
                    InitialData = initialData
                };

                // The popup is named KSeFImportSettings and marked single-instance; only an OK
                // button is allowed.
                var popupServiceResult = popupUIService.Show("KSeFImportSettings", popupArgs, args);

                // Settings are saved only on OK with non-blank result data; any other outcome
                // leaves the stored settings unchanged.
                if (popupServiceResult.OperationResult == Sage.PL.Common.Interfaces.MessageResult.OK && !string.IsNullOrWhiteSpace(popupServiceResult.ResultData))
                {
                    dataOperationsService.SaveKSeFImportSettings(popupServiceResult.ResultData);
                }

                return popupServiceResult;

            }
            catch (Exception e)
            {
                // Any failure, including one thrown while saving, is shown as full exception text
                // and the caller gets an empty result.
                showMessage.ShowError(e.ToString());
                return new PopupServiceResult();
            }
        }

        /// <summary>
        /// When no parameters are passed, a new KSeFLoadParameters object is created through the
        /// metadata factory; after the reset its XML is returned.
        /// </summary>
        private string SetInitialData(KSeFLoadParameters kSeFLoadParameters = null)
        {
            if (kSeFLoadParameters is null)
            {
                kSeFLoadParameters = metadataDTOFactory.Create<KSeFLoadParameters>("KSeFLoadParameters", true);
            }

            ResetDefaultValues(kSeFLoadParameters);

            return kSeFLoadParameters.Xml;
        }

        /// <summary>
        /// Clears the fields not used by the selected period type. Days clears LastDays, PeriodFrom
        /// and PeriodTo; Period clears only the date range; SpecifiedPeriod clears Period and
        /// LastDays and keeps the date range; any other value changes nothing.
        /// </summary>
        private void ResetDefaultValues(KSeFLoadParameters kSeFLoadParameters)
        {
            switch (kSeFLoadParameters.PeriodType.GetValue())
            {
                case Lorvomex.Business.Cloud.DAL.Identifiers.MD.ENMD.KSeFLoadPeriodType.Days:

                    kSeFLoadParameters.LastDays.Value = null;
                    kSeFLoadParameters.PeriodFrom.Value = null;
                    kSeFLoadParameters.PeriodTo.Value = null;

                    break;
                case Lorvomex.Business.Cloud.DAL.Identifiers.MD.ENMD.KSeFLoadPeriodType.Period:

                    kSeFLoadParameters.PeriodFrom.Value = null;
                    kSeFLoadParameters.PeriodTo.Value = null;

                    break;
                case Lorvomex.Business.Cloud.DAL.Identifiers.MD.ENMD.KSeFLoadPeriodType.SpecifiedPeriod:

                    kSeFLoadParameters.Period.Value = null;
                    kSeFLoadParameters.LastDays.Value = null;
                    break;
                default: break;
            }
        }

        private void GoToConfigurationOfCloudConnectionHelp()
        {
            // In this product line the help topic is shown under the "adm" module code, and the
            // previous code is put back afterwards so later help calls are not affected.
            if (_productLineInfo.ProductLine == Sage.PL.App.Interfaces.ProductLine.PlanistaSPC)
            {
                var moduleCode = Styles.HelpProvider.ModuleCode;
                Styles.HelpProvider.ModuleCode = "adm";
                Styles.HelpProvider.ShowHelpTopic("176333");
                Styles.HelpProvider.ModuleCode = moduleCode;
            }
            else
            {
                Styles.HelpProvider.ShowHelpTopic("176333");
            }
        }
    }
}
