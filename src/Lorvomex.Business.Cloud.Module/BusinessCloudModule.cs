/*
 * Wires the KSeF invoice card index into a Prism/Unity shell. It registers repositories and UI
 * services in the Unity container, adds a navigation entry that opens the card index view, and
 * attaches command plugins with their routed-command handlers. Which items appear depends on
 * _applicationInfo.ModuleCode: "HMF" gets the navigation entry and invoice import, "FKF" gets
 * template assignment, cloud-link updates and import settings, and the other commands are shared.
 * Handlers take the grid or data provider from the CardIndexCommandParam in the command parameter,
 * turn selected rows into InvoiceToGet lists and pass them to lazily resolved services. Failures
 * are reported through IShowMessage.
 */
using DevExpress.Data.Async.Helpers;
using Prism.Commands;
using Prism.Ioc;
using Prism.Modularity;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.DTO;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.HtmlPreview.Repositories;
using Sage.PL.Common.Business.ViewLayer.HtmlPreview;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Module.Helpers;
using Sage.PL.Common.Tools;
using Sage.PL.Company.Interfaces.Events;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.Navigation.Interfaces;
using Lorvomex.Business.Cloud.ApplicationLayer.Services;
using Lorvomex.Business.Cloud.ApplicationLayer.Services.Permissions;
using Lorvomex.Business.Cloud.DAL.Repositories.KSeF;
using Lorvomex.Business.Cloud.DAL.Sources.KSeF;
using Lorvomex.Business.Cloud.Interfaces.Consts;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Enums;
using Lorvomex.Business.Cloud.Interfaces.Providers;
using Lorvomex.Business.Cloud.Interfaces.Repositories;
using Lorvomex.Business.Cloud.Interfaces.Services;
using Lorvomex.Business.Cloud.Interfaces.Services.Permissions;
using Lorvomex.Business.Cloud.Module.Repositories;
using Lorvomex.Business.Cloud.Module.Services;
using Lorvomex.Business.Cloud.ViewLayer.Commands;
using Lorvomex.Business.Cloud.ViewLayer.Controls;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Providers;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Lorvomex.Business.Cloud.ViewLayer.Services;
using Lorvomex.Business.Cloud.ViewLayer.ViewModels.Plugins;
using Lorvomex.Business.Cloud.ViewLayer.Views.KSeF;
using Lorvomex.PL.Common.eArchive.API.Const;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Unity;
using Unity.Lifetime;

namespace Lorvomex.Business.Cloud.Module
{
    [Module(ModuleName = "BusinessCloudModule", OnDemand = false)]
    public class BusinessCloudModule : IModule, IPostInitializableModule
    {
        /// <summary>
        /// Used both as the title of the opened card index view and as the name passed to the Excel
        /// export.
        /// </summary>
        private const string KsefInvoicesText = "Faktury KSeF";

        /// <summary>
        /// All registrations and resolutions in this class go through this captured container, not
        /// through the Prism containerRegistry or containerProvider arguments.
        /// </summary>
        private readonly IUnityContainer _container;
        private readonly IShellNavigator _shellNavigator;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IAppNavigator _appNavigator;
        private readonly INavigationRegistry _navigationRegistry;
        /// <summary>
        /// Lazy-wrapped dependencies are built only on their first Value access, so constructing
        /// the module does not create them; most are first read inside command handlers.
        /// </summary>
        private readonly Lazy<IShowMessage> _showMessage;
        private readonly ICloudConfigurationStatus _cloudConfigurationStatus;
        private readonly Lazy<IKSeFInvoicesImportUIService> _kSeFInvoicesImportUIService;
        private readonly Lazy<IKSeFDocumentKindChangeUIService> _kSeFDocumentKindChangeUIService;
        private readonly Lazy<IeArchiveOperationService> _eArchiveOperationService;
        private readonly Lazy<ICloudDocumentRootNameProvider> _cloudDocumentRootNameProvider;
        private readonly Lazy<ISynchronizationContextHelper> _synchronizationContextHelper;
        private readonly ICardIndexMenuOperationsRegister _cardIndexMenuOperationsRegister;
        private readonly Lazy<IOperationPermissionCheckerService> _operationPermissionCheckerServices;
        private readonly IInternalNavigationService _internalNavigationService;

        /// <summary>
        /// Stores dependencies, subscribes to configuration status changes and registers this
        /// instance with modulesContainer, which is not kept as a field.
        /// </summary>
        public BusinessCloudModule(IUnityContainer container,
            IModulesContainer modulesContainer,
            IShellNavigator shellNavigator,
            IApplicationInfo applicationInfo,
            IAppNavigator appNavigator,
            INavigationRegistry navigationRegistry,
            Lazy<IShowMessage> showMessage,
            ICloudConfigurationStatus cloudConfigurationStatus,
            Lazy<IKSeFInvoicesImportUIService> kSeFInvoicesImportUIService,
            Lazy<IKSeFDocumentKindChangeUIService> kSeFDocumentKindChangeUIService,
            Lazy<IeArchiveOperationService> eArchiveOperationService,
            Lazy<ICloudDocumentRootNameProvider> cloudDocumentRootNameProvider,
            Lazy<ISynchronizationContextHelper> synchronizationContextHelper,
            ICardIndexMenuOperationsRegister cardIndexMenuOperationsRegister,
            Lazy<IOperationPermissionCheckerService> operationPermissionCheckerServices,
            IInternalNavigationService internalNavigationService)
        {
            _container = container;
            _shellNavigator = shellNavigator;
            _applicationInfo = applicationInfo;
            _appNavigator = appNavigator;
            _navigationRegistry = navigationRegistry;
            _showMessage = showMessage;
            _cloudConfigurationStatus = cloudConfigurationStatus;
            _kSeFInvoicesImportUIService = kSeFInvoicesImportUIService;
            _kSeFDocumentKindChangeUIService = kSeFDocumentKindChangeUIService;
            _eArchiveOperationService = eArchiveOperationService;
            _cloudDocumentRootNameProvider = cloudDocumentRootNameProvider;
            _synchronizationContextHelper = synchronizationContextHelper;
            _cardIndexMenuOperationsRegister = cardIndexMenuOperationsRegister;
            _internalNavigationService = internalNavigationService;

            //subskrypcja zmian statusu konfiguracji chmury
            _cloudConfigurationStatus.ConfigurationStatusChanged += CloudConfigurationStatusChanged;

            modulesContainer.Register(this);
            _operationPermissionCheckerServices = operationPermissionCheckerServices;
        }

        /// <summary>
        /// Registers through _container and ignores containerRegistry. Registrations given a
        /// ContainerControlledLifetimeManager keep one instance per container. The plain
        /// RegisterType calls use Unity's default lifetime, so for example each Resolve of
        /// IKSeFCardIndexViewUIService builds a new instance.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            #region Repositories

            CommonRegistration.RegisterTypeWithOurPolicy<IKSeFCardIndexRepository, KSeFCardIndexRepository>(_container, new ContainerControlledLifetimeManager());
            CommonRegistration.RegisterTypeWithOurPolicy<ICardIndexKindRepository<KSeFDocumentKind>, KSeFDocumentKindsRepository>(_container, new ContainerControlledLifetimeManager());
            CommonRegistration.RegisterTypeWithOurPolicy<ICardIndexQueryableSource<KSeFCardIndexDTO>, KSeFCardIndexQueryableSource<KSeFCardIndexDTO>>(_container);

            #endregion Repositories

            #region CardIndexPlugins

            //KSeF
            _container.RegisterType<IKSeFCardIndexViewUIService, KSeFCardIndexViewUIService>();
            _container.RegisterType<ILorvomexCloudInvoicesDisplayUiService, LorvomexCloudInvoicesDisplayUiService>();
            _container.RegisterType<IKSeFInvoicesImportUIService, DefaultKSeFInvoicesImportUIService>();
            _container.RegisterType<IKSeFDocumentKindChangeUIService, KSeFDocumentKindChangeUIService>();

            _container.RegisterType<IKSeFCardIndexLocalDataRepository, DefaultKSeFCardIndexLocalDataRepository>();
            _container.RegisterType<IKSeFDocumentRepository, KSeFDocumentRepository>();
            // The two declaration services are singletons, unlike the neighbouring registrations
            // without a lifetime manager.
            _container.RegisterType<ICloudDeclarationService, CloudDeclarationService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICloudEDeclarationsUIService, CloudEDeclarationsUIService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IOperationPermissionCheckerService, OperationPermissionCheckerService>();
            _container.RegisterType<ICloudDocumentRootNameProvider, CloudDocumentRootNameProvider>();
            _container.RegisterType<IKSeFDefaultLoadParameters, KSeFDefaultLoadParameters>();

            #endregion CardIndexPlugins
        }

        /// <summary>
        /// Navigation and side bars or panels are set up here; command plugins and their handlers
        /// are added later, in PostInitialize.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            AddNavigationCommands();
            RegisterCardIndexPlugins();
        }

        /// <summary>
        /// Plugins and handlers are registered back to back. rootName is the same provider value
        /// used for the preview toggle button, and here it becomes the registration name under
        /// which KSeFCardIndexRepository serves as a singleton IHtmlApplicationDataRepository.
        /// </summary>
        public void PostInitialize()
        {
            RegisterRoutedUICommands();
            RegisterRoutedUICommandsHandlers();

            var rootName = _cloudDocumentRootNameProvider.Value.GetDocumentRootName(CloudDocumentType.KSeF);
            CommonRegistration.RegisterTypeWithOurPolicy<IHtmlApplicationDataRepository, KSeFCardIndexRepository>(_container, rootName, new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Gets proper row data
        /// </summary>
        private T GetRowDTO<T>(object obj) where T : class
        {
            //Jeżeli karta jest wyświetlana na innym wątku to obiekt jest spakowany w obiekt proxy – należy pobrać właściwy obiekt
            return (obj is ReadonlyThreadSafeProxyForObjectFromAnotherThread proxy
                ? proxy.OriginalRow
                : obj) as T;
        }

        /// <summary>
        /// Check if any invoice is selected in card index
        /// </summary>
        private bool CheckSelectedRows(ICardIndexGrid cardIndexGrid)
        {
            // A missing grid disables the command instead of throwing; a grid with 0 selected rows
            // also gives false.
            if (cardIndexGrid == null)
            {
                return false;
            }
            return (cardIndexGrid.SelectedRowsCount > 0);
        }

        /// <summary>
        /// Check if exist any visible rows in card index
        /// </summary>
        private bool HasVisibleRows(CanExecuteRoutedEventArgs e)
        {
            // Source is the control raising CanExecute; anything that is not a
            // LeanCardIndexControl, or a control without a grid, counts as having no rows.
            var cardIndex = e.Source as LeanCardIndexControl;
            if (cardIndex == null)
            {
                return false;
            }

            var grid = cardIndex.CardIndexGrid;
            if (grid == null)
            {
                return false;
            }

            // Uses TotalRowsCount rather than the selection, so export is enabled on a non-empty
            // list even with nothing selected.
            var rowsCount = grid.TotalRowsCount;
            return (rowsCount > 0);
        }

        /// <summary>
        /// Only the "HMF" module code gets the navigation entry.
        /// </summary>
        private void AddNavigationCommands()
        {
            //KSeF
            if (_applicationInfo.ModuleCode == "HMF")
            {
                // The DelegateCommand opens the view, and the Func passed next returns
                // IsCloudConfigurationValid for the entry's visibility. The labels and the 10 go
                // to the shell unchanged.
                _shellNavigator.AddNavigationItem("KSeFNavigationElement", "Dokumenty chmurowe", "KSeF", new DelegateCommand(() => OpenKSeFCardIndexView()), () => ShowKSeFCardIndexView(), 10);
            }
        }
        /// <summary>
        /// Checks run in order. First permission "HMF2248": on refusal it shows the checker's
        /// message and title. Then cloud configuration: when invalid it returns without a message.
        /// Only then does it open the view.
        /// </summary>
        private void OpenKSeFCardIndexView()
        {
            var validationResult = _operationPermissionCheckerServices.Value.Check("HMF2248");
            if (!validationResult.Allowed)
            {
                _showMessage.Value.ShowError(validationResult.Message, validationResult.Title);
                return;
            }

            if (!IsCloudConfigurationValid)
            {
                return;
            }

            // Runs before ShowViewAsync. That call receives a factory rather than an instance, so
            // the view is resolved from the container when the navigator invokes it.
            _synchronizationContextHelper.Value.EnsureUISynchronizationContext();

            // ShowProgressControl with ProgressDelay 0 requests the progress display at once.
            // OpenUsingLastFrameParams is read from a user settings service resolved anew on each
            // opening.
            _appNavigator.ShowViewAsync(() => CreateView<KSeFCardIndexView>(),
                new OpenViewParams
                {
                    ViewType = typeof(KSeFCardIndexView).ToString(),
                    OpenFullScreen = true,
                    Title = KsefInvoicesText,
                    ShowProgressControl = true,
                    ProgressDelay = 0,
                    OpenUsingLastFrameParams = UserSettingsHelper.ShouldUseLastFrameParams(_container.Resolve<IUserSettingsService>())
                });
        }

        private bool ShowKSeFCardIndexView() => IsCloudConfigurationValid;

        /// <summary>
        /// Views come from the container so their constructor dependencies are injected.
        /// </summary>
        private T CreateView<T>() where T : Control => _container.Resolve<T>();

        /// <summary>
        /// The side bars are keyed on KSeFCardIndexDTO, with KSeFDocumentKind for kinds. The two
        /// panel view models are named by their type names, so both can be registered for the same
        /// ICardIndexPlugin&lt;KSeFCardIndexDTO&gt; interface.
        /// </summary>
        private void RegisterCardIndexPlugins()
        {
            _container.RegisterFiltersSideBar<KSeFCardIndexDTO>(true);
            _container.RegisterKindsSideBarKSeF<KSeFCardIndexDTO, KSeFDocumentKind>();

            _container.RegisterType<ICardIndexPlugin<KSeFCardIndexDTO>, KSeFCardIndexTopPanelViewModel>(nameof(KSeFCardIndexTopPanelViewModel));
            _container.RegisterType<ICardIndexPlugin<KSeFCardIndexDTO>, KSeFCardIndexBottomPanelViewModel>(nameof(KSeFCardIndexBottomPanelViewModel));
        }

        /// <summary>
        /// Constant predicates passed to RegisterCommandPlugin as its two predicate arguments.
        /// </summary>
        private bool Visible() => true;
        private bool Hidden() => false;

        /// <summary>
        /// The selection commands pass Hidden then Visible, the reverse of commands such as Refresh
        /// or Export, which pass Visible then Hidden. "HMF" adds buffer import. "FKF" adds template
        /// assignment, import settings, the cloud-link update and its internal navigation item.
        /// </summary>
        private void RegisterRoutedUICommands()
        {
            //LeanCardIndex
            _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Z_aznacz wszystkie", "", LeanCardIndexUICommands.SelectAll, Hidden, Visible, new KeyGesture(Key.A, ModifierKeys.Control));
            _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Odwróć selekcję", "", LeanCardIndexUICommands.ReverseSelection, Hidden, Visible, new KeyGesture(Key.I, ModifierKeys.Control));

            if (_applicationInfo.ModuleCode == "HMF")
            {
                _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Wprowadź do bufora", "CreateInvoiceIcon", KSeFCardIndexUICommands.ImportInvoices, Visible, Hidden);
            }
            else if (_applicationInfo.ModuleCode == "FKF")
            {
                _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Przypisz wzorzec", "AddDocumentIcon", KSeFCardIndexUICommands.AssignBookingTemplate, Visible, Hidden);
            }

            // "FKF" gets "RefreshIcon2"; every other module code gets "RefreshIcon".
            var iconRefresh = _applicationInfo.ModuleCode == "FKF"
                ? "RefreshIcon2"
                : "RefreshIcon";
            _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Odśwież", iconRefresh, LeanCardIndexUICommands.Refresh, Visible, Hidden, new KeyGesture(Key.F5));
            _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Eksport do Excela", "ExcelIcon", KSeFCardIndexUICommands.ExportToExcel, Visible, Hidden);
            _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Lorvomex KSeF Plus", "KsefIcon2", KSeFCardIndexUICommands.OpenLorvomexKsef, Visible, Hidden);
            if (_applicationInfo.ModuleCode == "FKF")
            {
                _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Ustawienia", "ParametersIcon", KSeFCardIndexUICommands.KSeFImportSettings, Visible, Hidden);
            }

            // Empty caption and icon plus Hidden for both predicates leave left double click and
            // Enter as the ways this command is bound.
            _container.RegisterCommandPlugin<KSeFCardIndexDTO>("", "", KSeFCardIndexUICommands.OpenInvoiceSavedByModule, Hidden, Hidden, new MouseGesture(MouseAction.LeftDoubleClick), new KeyGesture(Key.Enter));
            // Fetched again here; the same value names the HTML repository registered in
            // PostInitialize.
            var rootName = _cloudDocumentRootNameProvider.Value.GetDocumentRootName(CloudDocumentType.KSeF);
            _container.RegisterCommandPluginWithToggleButton<KSeFCardIndexDTO>("Podgląd", string.Empty, rootName, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center, KSeFCardIndexUICommands.PreviewInvoice, Visible, new KeyGesture(Key.F12, ModifierKeys.Control));

            if (_applicationInfo.ModuleCode == "FKF")
            {
                // Passes null for the gesture, so this command has no shortcut.
                _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Aktualizuj powiązania z chmurą", string.Empty, KSeFCardIndexUICommands.UpdateCloudLinks, Hidden, Visible, null);
                // Makes import settings reachable from internal navigation under the given path,
                // running the same dialog as the KSeFImportSettings command.
                _internalNavigationService.RegisterNavigationItem(new InternalNavigationItem("Ustawienia importu KSeF", "Ustawienia\\Parametry stałe\\", new DelegateCommand(ShowKSeFImportSettingsExecuted)));
            }
            _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Oznacz jako sprzedaż", string.Empty, KSeFCardIndexUICommands.MarkAsSale, Hidden, Visible, null);
            _container.RegisterCommandPlugin<KSeFCardIndexDTO>("Oznacz jako zakup", string.Empty, KSeFCardIndexUICommands.MarkAsPurchase, Hidden, Visible, null);
        }

        /// <summary>
        /// Each RegisterCommand pairs a routed command with its Executed and CanExecute handlers.
        /// The "HMF" and "FKF" conditions for import, cloud-link update and import settings match
        /// those in RegisterRoutedUICommands.
        /// </summary>
        private void RegisterRoutedUICommandsHandlers()
        {
            // Selection and refresh use the shared LeanCardIndex handlers; the remaining commands
            // use this class's methods.
            _shellNavigator.RegisterCommand(LeanCardIndexUICommands.SelectAll, LeanCardIndexUICommandHandlers.SelectAllExecuted, LeanCardIndexUICommandHandlers.CanExecuteSelectAll);
            _shellNavigator.RegisterCommand(LeanCardIndexUICommands.ReverseSelection, LeanCardIndexUICommandHandlers.ReverseSelectionExecuted, LeanCardIndexUICommandHandlers.CanExecuteReverseSelection);
            _shellNavigator.RegisterCommand(LeanCardIndexUICommands.Refresh, LeanCardIndexUICommandHandlers.RefreshExecuted, LeanCardIndexUICommandHandlers.CanExecuteRefresh);

            if (_applicationInfo.ModuleCode == "HMF")
            {
                _shellNavigator.RegisterCommand(KSeFCardIndexUICommands.ImportInvoices, ImportInvoicesExecutedAsync, CanExecuteImportInvoices);
            }

            _shellNavigator.RegisterCommand(KSeFCardIndexUICommands.ExportToExcel, ExportToExcelExecuted, CanExecuteExportToExcel);
            _shellNavigator.RegisterCommand(KSeFCardIndexUICommands.OpenLorvomexKsef, OpenLorvomexKsefExecuted, CanExecuteOpenLorvomexKsef);

            _shellNavigator.RegisterCommand(KSeFCardIndexUICommands.PreviewInvoice, PreviewInvoiceExecuted, CanExecutePreviewInvoice);

            if (_applicationInfo.ModuleCode == "FKF")
            {
                _shellNavigator.RegisterCommand(KSeFCardIndexUICommands.UpdateCloudLinks, UpdateCloudLinksExecutedAsync, CanExecuteUpdateCloudLinks);
                _shellNavigator.RegisterCommand(KSeFCardIndexUICommands.KSeFImportSettings, KSeFImportSettingsExecuted, CanExecuteKSeFImportSettings);
            }
            _shellNavigator.RegisterCommand(KSeFCardIndexUICommands.MarkAsSale, MarkAsSaleExecuted, CanExecuteMarkAsSale);
            _shellNavigator.RegisterCommand(KSeFCardIndexUICommands.MarkAsPurchase, MarkAsPurchaseExecuted, CanExecuteMarkAsPurchase);
        }

        /// <summary>
        /// Import needs at least one selected row; a missing parameter or grid disables it.
        /// </summary>
        public void CanExecuteImportInvoices(object sender, CanExecuteRoutedEventArgs e)
        {
            var param = e.Parameter as CardIndexCommandParam;
            var cardIndex = param?.GetInterface<ICardIndexGrid>();
            e.CanExecute = CheckSelectedRows(cardIndex);
        }

        /// <summary>
        /// Declared async void because routed handlers return void. Errors inside
        /// ImportInvoicesAsync's try block are shown there. ImportByXML is always true on this
        /// path, and e.Handled is set only after the await completes.
        /// </summary>
        public async void ImportInvoicesExecutedAsync(object sender, ExecutedRoutedEventArgs e)
        {
            var param = e.Parameter as CardIndexCommandParam;
            var cardIndex = param?.GetInterface<ICardIndexGrid>();
            await ImportInvoicesAsync(cardIndex, new KSeFInvoicesImportArgs { ImportByXML = true });
            e.Handled = true;
        }

        /// <summary>
        /// Checks permission "HMF2249" first. It then copies the selected rows into InvoiceToGet
        /// objects, unwrapping thread proxies through GetRowDTO, and sends the whole list to the
        /// import UI service in one call. The selection is cleared only if
        /// args.ClearSelectedInvoicesAfterImport is true once that call returns.
        /// </summary>
        private async Task ImportInvoicesAsync(ICardIndexGrid cardIndexGrid, KSeFInvoicesImportArgs args)
        {
            var validationResult = _operationPermissionCheckerServices.Value.Check("HMF2249");
            if (!validationResult.Allowed)
            {
                _showMessage.Value.ShowError(validationResult.Message, validationResult.Title);
                return;
            }
            try
            {
                // A null grid becomes an exception so it reaches the catch below and is shown like
                // any import failure.
                if (cardIndexGrid == null)
                {
                    throw new ArgumentException("Brak interfejsu ICardIndexGrid");
                }

                var invoices = new List<InvoiceToGet>();
                // The list is handed to the import service after UseSelectedRows returns.
                cardIndexGrid.UseSelectedRows((i, rows) =>
                {
                    foreach (var row in rows)
                    {
                        var invoice = GetRowDTO<KSeFCardIndexDTO>(row);

                        invoices.Add(new InvoiceToGet
                        {
                            Id = invoice.Guid,
                            KsefDate = invoice.IssueDateKSeF,
                            KsefNumber = invoice.DocumentNumberKSeF,
                            KsefStatus = invoice.StatusKSeF,
                            InvoiceBound = invoice.InvoiceBoundType,
                            SchemaVersion = invoice.SchemaVersion,
                            TemplateId = invoice.TemplateId,
                            DocumentNumber = invoice.DocumentNumber
                        });
                    }
                });

                await _kSeFInvoicesImportUIService.Value.ImportKsefInvoicesAsync(invoices, args);

                if (args?.ClearSelectedInvoicesAfterImport == true)
                {
                    cardIndexGrid.ClearSelection();
                }
            }
            catch (Exception ex)
            {
                // The message is the resource text and the exception text joined with ". ":
                // resource "A" and error "B" give "A. B". The second resource is the caption.
                _showMessage.Value.ShowError(string.Join(". ", Properties.Resources.BladZapisuFakturyDoBufora, ex.Message), Properties.Resources.ZapisFakturyDoBufora);
            }
        }

        private void CanExecuteExportToExcel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HasVisibleRows(e);
        }

        private void ExportToExcelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Without a CardIndexCommandParam nothing happens. A grid that does not expose IExport
            // is skipped by the null-conditional call.
            if (!(e.Parameter is CardIndexCommandParam param))
            {
                return;
            }
            var export = param.GetInterface<IExport>();
            export?.ExportGridDataToExcel(KsefInvoicesText, false);
        }

        private void CanExecuteOpenLorvomexKsef(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, whatever the selection or row count.
            e.CanExecute = true;
        }

        /// <summary>
        /// Runs EArchiveOperationNames.ShowInvoicesListFromKsef with id 0. Any failure shows the
        /// innermost exception's message, passed through GetMessage with 500.
        /// </summary>
        private void OpenLorvomexKsefExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var param = new ExecuteEArchiveOperationArgs
                {
                    id = 0,
                };
                _eArchiveOperationService.Value.ExecuteOperation(EArchiveOperationNames.ShowInvoicesListFromKsef, param);
            }
            catch (Exception ex)
            {
                _showMessage.Value.ShowError(ex.GetBaseException().GetMessage(500));
            }
        }


        /// <summary>
        /// Check possibility of preview for KSeF invoice
        /// </summary>
        private void CanExecutePreviewInvoice(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both preview handlers delegate to the shared helper, typed on KSeFCardIndexDTO and
            // given the container.
            HtmlPreviewCommandHelper.CanExecute<KSeFCardIndexDTO>(e, _container);
        }

        private void PreviewInvoiceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            HtmlPreviewCommandHelper.Execute<KSeFCardIndexDTO>(e, _container);
        }

        /// <summary>
        /// Enabled only when the data provider reports IsCloudLinksUpdateNeeded; a missing
        /// parameter or provider, or any exception, leaves it disabled.
        /// </summary>
        private void CanExecuteUpdateCloudLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                var param = e.Parameter as CardIndexCommandParam;
                var dataProvider = param?.GetInterface<IKSeFCardIndexDataProvider>();
                e.CanExecute = dataProvider?.IsCloudLinksUpdateNeeded ?? false;
            }
            catch
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Takes the rows flagged CloudBoundApproved from the data provider and passes them to a
        /// newly resolved view UI service for synchronization. It then refreshes the grid. A
        /// missing provider or grid becomes an exception caught below, whose messages from
        /// GetAllMessages(500) follow the resource text after ". ", with the product name as
        /// caption.
        /// </summary>
        private async void UpdateCloudLinksExecutedAsync(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var param = e.Parameter as CardIndexCommandParam;
                var dataProvider = param?.GetInterface<IKSeFCardIndexDataProvider>();
                if (dataProvider == null)
                {
                    throw new ArgumentException("Brak interfejsu IKSeFCardIndexDataProvider");
                }

                var cardIndexGrid = param?.GetInterface<ICardIndexGrid>();
                if (cardIndexGrid == null)
                {
                    throw new ArgumentException("Brak interfejsu ICardIndexGrid");
                }

                var rows = dataProvider.GetRowsWithLocalFlags(KSeFCardIndexDTOLocalFlags.CloudBoundApproved);

                await _container.Resolve<IKSeFCardIndexViewUIService>().SynchronizeKSeFCloudWithLocalDataAsync(rows);

                cardIndexGrid.Refresh();
            }
            catch (Exception ex)
            {
                _showMessage.Value.ShowError(string.Join(". ", Properties.Resources.BladAktualizacjiPowiazanZChmurą, ex.GetAllMessages(500)), _applicationInfo.ProductNameWithLine);
            }
        }

        /// <summary>
        /// Same rule as import: at least one selected row in a grid taken from the parameter.
        /// </summary>
        private void CanExecuteMarkAsPurchase(object sender, CanExecuteRoutedEventArgs e)
        {
            var param = e.Parameter as CardIndexCommandParam;
            var cardIndex = param?.GetInterface<ICardIndexGrid>();
            e.CanExecute = CheckSelectedRows(cardIndex);
        }

        /// <summary>
        /// false marks the selection as purchase; MarkAsSaleExecuted passes true.
        /// </summary>
        private void MarkAsPurchaseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ChangeSelectedInvoicesBound(e, false);
        }

        private void CanExecuteMarkAsSale(object sender, CanExecuteRoutedEventArgs e)
        {
            var param = e.Parameter as CardIndexCommandParam;
            var cardIndex = param?.GetInterface<ICardIndexGrid>();
            e.CanExecute = CheckSelectedRows(cardIndex);
        }

        private void MarkAsSaleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ChangeSelectedInvoicesBound(e, true);
        }

        /// <summary>
        /// With a null parameter or grid, GetSelectedInvoices returns an empty list, and that list
        /// is still passed to SetKSeFDocumentKind. e.Handled is set after the call, and no
        /// exception is caught here.
        /// </summary>
        private void ChangeSelectedInvoicesBound(ExecutedRoutedEventArgs e, bool isSale)
        {
            var param = e.Parameter as CardIndexCommandParam;
            var cardIndexGrid = param?.GetInterface<ICardIndexGrid>();

            var invoices = GetSelectedInvoices(cardIndexGrid);

            _kSeFDocumentKindChangeUIService.Value.SetKSeFDocumentKind(invoices, isSale);

            e.Handled = true;
        }

        /// <summary>
        /// Copies the fields used for a kind change, including third-subject role data, which the
        /// import path does not copy. It omits the status, schema, template and document number
        /// fields that the import copies.
        /// </summary>
        private List<InvoiceToGet> GetSelectedInvoices(ICardIndexGrid cardIndexGrid)
        {
            var invoices = new List<InvoiceToGet>();
            if (cardIndexGrid != null)
            {
                cardIndexGrid.UseSelectedRows((i, rows) =>
                {
                    foreach (var row in rows)
                    {
                        var invoice = GetRowDTO<KSeFCardIndexDTO>(row);

                        invoices.Add(new InvoiceToGet()
                        {
                            Id = invoice.Guid,
                            InvoiceBound = invoice.InvoiceBoundType,
                            KsefDate = invoice.IssueDateKSeF,
                            KsefNumber = invoice.DocumentNumberKSeF,
                            ThirdSubjectRole = invoice.ThirdSubjectRole,
                            IsThirdSubject = invoice.IsThirdSubject
                        });
                    }
                });
            }

            return invoices;
        }

        /// <summary>
        /// A null status object counts as invalid, which hides the navigation entry and stops
        /// OpenKSeFCardIndexView.
        /// </summary>
        private bool IsCloudConfigurationValid => _cloudConfigurationStatus?.IsConfigurationValid ?? false;

        /// <summary>
        /// Subscribed in the constructor. Refreshing navigation lets the entry's visibility
        /// delegate, which reads IsCloudConfigurationValid, reflect the new state.
        /// </summary>
        private void CloudConfigurationStatusChanged(object sender, CompanyDataChangedEventArgs e)
        {
            _navigationRegistry?.RefreshNavigation();
        }

        /// <summary>
        /// Always enabled; the command is registered only for "FKF".
        /// </summary>
        private void CanExecuteKSeFImportSettings(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void KSeFImportSettingsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ShowKSeFImportSettingsExecuted();
            e.Handled = true;
        }

        /// <summary>
        /// Shared by the routed command and the internal navigation item. It resolves a new view UI
        /// service on each call and shows only ex.Message on failure.
        /// </summary>
        private void ShowKSeFImportSettingsExecuted()
        {
            try
            {
                _container.Resolve<IKSeFCardIndexViewUIService>().ShowKSeFImportSettingsDialog();
            }
            catch (Exception ex)
            {
                _showMessage.Value.ShowError(ex.Message);
            }
        }
    }
}
