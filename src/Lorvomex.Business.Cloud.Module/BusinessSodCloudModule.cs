/*
 * Adds a cloud document card index to the host application: it registers the index's data, view
 * and UI-service types in the Unity container, adds an entry point to open the view, and wires
 * toolbar commands and their routed handlers. Prism calls RegisterTypes before OnInitialized,
 * which adds navigation, grid plugins and the menu-operations subscription; PostInitialize then
 * registers the toolbar commands, their handlers and the preview repository. Opening the view runs
 * a permission check, a configuration check and a login check in that order, and may try a user
 * change first. The download, hide and view-in-source handlers read rows from the grid's command
 * parameter, unwrap async grid proxies and queue service calls on the dispatcher.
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
using Sage.PL.Common.Module.Helpers;
using Sage.PL.Company.Interfaces.Events;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.Navigation.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Lorvomex.Business.Cloud.ApplicationLayer.Services.Permissions;
using Lorvomex.Business.Cloud.DAL.Repositories.Sod;
using Lorvomex.Business.Cloud.DAL.Sources.Sod;
using Lorvomex.Business.Cloud.Interfaces.Consts;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Providers;
using Lorvomex.Business.Cloud.Interfaces.Repositories;
using Lorvomex.Business.Cloud.Interfaces.Services.Permissions;
using Lorvomex.Business.Cloud.Module.Properties;
using Lorvomex.Business.Cloud.Module.Services;
using Lorvomex.Business.Cloud.ViewLayer.Commands;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Lorvomex.Business.Cloud.ViewLayer.Services;
using Lorvomex.Business.Cloud.ViewLayer.ViewModels.Plugins;
using Lorvomex.Business.Cloud.ViewLayer.Views.Sod;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.DTO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Unity;
using Unity.Lifetime;

namespace Lorvomex.Business.Cloud.Module;

/// <summary>
/// Loaded at startup (OnDemand = false), so navigation and command registration happen without an
/// explicit module load request.
/// </summary>
[Prism.Modularity.Module(ModuleName = "BusinessSodCloudModule", OnDemand = false)]
public class BusinessSodCloudModule : IModule, IPostInitializableModule
{
    private readonly IUnityContainer _container;
    private readonly IShellNavigator _shellNavigator;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IAppNavigator _appNavigator;
    private readonly ILoginService _loginService;
    private readonly INavigationRegistry _navigationRegistry;
    private readonly ICardIndexMenuOperationsRegister _cardIndexMenuOperationsRegister;
    private readonly ICloudConfigurationStatus _cloudConfigurationStatus;
    /// <summary>
    /// Services wrapped in Lazy are resolved on first Value read, which lets this module take
    /// dependencies whose types it registers itself in RegisterTypes, such as the permission
    /// checker and document root name provider.
    /// </summary>
    private readonly Lazy<IShowMessage> _showMessage;
    private readonly Lazy<ILorvomexSodInvoiceImportService> _lorvomexSodInvoiceImportService;
    private readonly Lazy<ICompanyDataService> _companyDataService;
    private readonly Lazy<ISodCloudService> _sodCloudService;
    private readonly IInternalNavigationService _internalNavigationService;
    private readonly Lazy<ICurrentUserLorvomexIdController> _currentUserLorvomexIdController;
    private readonly Lazy<ISodCloudApiClient> _sodCloudApiClient;
    private readonly Lazy<ICloudDocumentRootNameProvider> _cloudDocumentRootNameProvider;
    private readonly Lazy<ISynchronizationContextHelper> _synchronizationContextHelper;

    /// <summary>
    /// Null-safe read used by the navigation visibility predicate and both open paths; false when
    /// no status object is present or the configuration is invalid.
    /// </summary>
    private bool IsCloudConfigurationValid => _cloudConfigurationStatus?.IsConfigurationValid ?? false;
    private readonly Lazy<IOperationPermissionCheckerService> _operationPermissionCheckerServices;

    public BusinessSodCloudModule(
        IUnityContainer container,
        IModulesContainer modulesContainer,
        IShellNavigator shellNavigator,
        IApplicationInfo applicationInfo,
        IAppNavigator appNavigator,
        ILoginService loginService,
        INavigationRegistry navigationRegistry,
        ICardIndexMenuOperationsRegister cardIndexMenuOperationsRegister,
        ICloudConfigurationStatus cloudConfigurationStatus,
        Lazy<IShowMessage> showMessage,
        Lazy<ICompanyDataService> companyDataService,
        Lazy<ILorvomexSodInvoiceImportService> lorvomexSodInvoiceImportService,
        Lazy<ISodCloudService> sodCloudService,
        IInternalNavigationService internalNavigationService,
        Lazy<ICurrentUserLorvomexIdController> currentUserLorvomexIdController,
        Lazy<ISodCloudApiClient> sodCloudApiClient,
        Lazy<ICloudDocumentRootNameProvider> cloudDocumentRootNameProvider,
        Lazy<ISynchronizationContextHelper> synchronizationContextHelper,
        Lazy<IOperationPermissionCheckerService> operationPermissionCheckerServices)
    {
        _container = container;
        _shellNavigator = shellNavigator;
        _applicationInfo = applicationInfo;
        _appNavigator = appNavigator;
        _loginService = loginService;
        _navigationRegistry = navigationRegistry;
        _cardIndexMenuOperationsRegister = cardIndexMenuOperationsRegister;
        _cloudConfigurationStatus = cloudConfigurationStatus;
        _showMessage = showMessage;
        _companyDataService = companyDataService;
        _lorvomexSodInvoiceImportService = lorvomexSodInvoiceImportService;
        _sodCloudService = sodCloudService;
        _internalNavigationService = internalNavigationService;
        _currentUserLorvomexIdController = currentUserLorvomexIdController;
        _sodCloudApiClient = sodCloudApiClient;
        _cloudDocumentRootNameProvider = cloudDocumentRootNameProvider;
        _synchronizationContextHelper = synchronizationContextHelper;

        // Configuration changes trigger a navigation refresh, so the HMF navigation item's
        // visibility, which depends on IsCloudConfigurationValid, is re-evaluated.
        _cloudConfigurationStatus.ConfigurationStatusChanged += CloudConfigurationStatusChanged;
        // The modules container receives this instance; modulesContainer itself is not kept.
        modulesContainer.Register(this);
        _operationPermissionCheckerServices = operationPermissionCheckerServices;
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        #region rejestracja warstwy DAL

        // ContainerControlledLifetimeManager makes Unity hand out one repository instance per
        // container for this interface.
        _container.RegisterTypeWithOurPolicy<ISodCloudCardIndexRepository, SodCloudCardIndexRepository>(
            new ContainerControlledLifetimeManager());

        #endregion

        #region rejestracja źródeł kartotek

        // Unregistered lifetime means a new queryable source on each resolve.
        _container.RegisterTypeWithOurPolicy<ICardIndexQueryableSource<SodCloudCardIndexDto>, SodCloudCardIndexQueryableSource<SodCloudCardIndexDto>>();

        #endregion

        #region rejestracja serwisów UI warstwy widoku

        _container.RegisterType<ISodCloudCardIndexViewUIService, SodCloudCardIndexViewUIService>();
        _container.RegisterType<ILorvomexCloudInvoicesDisplayUiService, LorvomexCloudInvoicesDisplayUiService>();
        _container.RegisterType<IOperationPermissionCheckerService, OperationPermissionCheckerService>();
        _container.RegisterType<ICloudDocumentRootNameProvider, CloudDocumentRootNameProvider>();
        #endregion
    }

    /// <summary>
    /// Order here matters only in that navigation entries exist before the grid plugins and menu
    /// subscription are added; none of these steps depend on command registration, which waits for
    /// PostInitialize.
    /// </summary>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        AddNavigationCommands();
        RegisterCardIndexPlugins();
        RegisterMenuOperations();
    }

    public void PostInitialize()
    {
        // Commands must be registered as toolbar plugins before their handlers are bound on the
        // shell, and both run only after Lazy dependencies registered in RegisterTypes can be
        // resolved.
        RegisterRoutedUICommands();
        RegisterRoutedUICommandsHandlers();
        // The same root name is used for the preview toggle in RegisterRoutedUICommands, so the
        // toggle and this repository registration stay matched.
        string rootName = _cloudDocumentRootNameProvider.Value.GetDocumentRootName(CloudDocumentType.Sod);
        // SodCloudCardIndexRepository is registered a second time here, under
        // IHtmlApplicationDataRepository with rootName passed along.
        CommonRegistration.RegisterTypeWithOurPolicy<IHtmlApplicationDataRepository, SodCloudCardIndexRepository>(
            _container, rootName, new ContainerControlledLifetimeManager());
    }

    /// <summary>
    /// Only module codes HMF and FKF get an entry point; any other code leaves the view unreachable
    /// from navigation.
    /// </summary>
    private void AddNavigationCommands()
    {
        if (_applicationInfo.ModuleCode == "HMF")
        {
            // In HMF the shell item shows only while CardIndexVisibility returns true, i.e. a user
            // is logged on and the cloud configuration is valid, and it is placed with order 10.
            _shellNavigator.AddNavigationItem("SodNavigationElement", "Dokumenty chmurowe", "eDokumenty",
                new DelegateCommand(async () =>
                {
                    await ExecuteOpenSodCardIndexViewAsync();
                }), CardIndexVisibility, order: 10);
            // Returning here keeps HMF from also falling through to the FKF registration below.
            return;
        }

        if (_applicationInfo.ModuleCode == "FKF")
        {
            // FKF gets an internal navigation item under the import menu path instead of a shell
            // item; no visibility predicate is supplied (null).
            _internalNavigationService.RegisterNavigationItem(
                new InternalNavigationItem("Dokumenty chmurowe", "Dokumenty &Import\\",
                    new DelegateCommand(async () =>
                    {
                        await ExecuteOpenSodCardIndexViewAsync();
                    }), null)
            );
        }
    }

    private async Task ExecuteOpenSodCardIndexViewAsync()
    {
        // Permission is checked before any configuration or login work, so a denied user never
        // triggers a login prompt.
        var permission = _operationPermissionCheckerServices.Value.Check("HMF2252");
        if (!permission.Allowed)
        {
            _showMessage.Value.ShowError(permission.Message, permission.Title);
            return;
        }

        if (IsCloudConfigurationValid)
        {
            if (await _sodCloudApiClient.Value.IsUserLoggedInAsync())
            {
                OpenSodCardIndexView();
            }
            else
            {
                // When not logged in, a user change is attempted; a failure is shown but not
                // rethrown, so the code still falls through to the second login check.
                try
                {
                    await _currentUserLorvomexIdController.Value.ChangeUser(true);
                }
                catch (Exception e)
                {
                    _showMessage.Value.ShowError(e.Message, "Błąd otwierania kartoteki dokumentów");
                }

                // The login state is re-read after ChangeUser; if the user is still not logged in,
                // the method ends without any further message.
                if (await _sodCloudApiClient.Value.IsUserLoggedInAsync())
                {
                    OpenSodCardIndexView();
                }
            }
        }
        else
        {
            var message =
                "Nie można otworzyć kartoteki dokumentów, ponieważ nie jesteś zalogowany do systemu lub nie masz ustawionego tokenu do Pridavan Cloud.";
            _showMessage.Value.ShowError(message, "Błąd otwierania kartoteki dokumentów");
        }
    }

    private void OpenSodCardIndexView()
    {
        // Configuration is checked again because the state may have changed while awaiting the
        // login steps.
        if (IsCloudConfigurationValid)
        {
            try
            {
                // The view is created and shown on the UI synchronization context, since this
                // method can be reached after awaits that resume elsewhere.
                _synchronizationContextHelper.Value.EnsureUISynchronizationContext();
                // CreateView resolves the view through the container so its constructor
                // dependencies are injected; the title depends on the module code, FKF gets
                // "Dokumenty chmurowe" and others "eDokumenty".
                _appNavigator.ShowViewAsync<SodCloudCardIndexView>(() => CreateView<SodCloudCardIndexView>(),
                    new OpenViewParams
                    {
                        ViewType = typeof(SodCloudCardIndexView).ToString(),
                        OpenFullScreen = false,
                        Title = _applicationInfo.ModuleCode == "FKF" ? "Dokumenty chmurowe" : "eDokumenty",
                        ShowProgressControl = true,
                        ProgressDelay = 0,
                        OpenUsingLastFrameParams = true
                    });
            }
            catch (Exception e)
            {
                // Only FKF users see open errors; in other module codes the exception is
                // swallowed.
                if (_applicationInfo.ModuleCode == "FKF")
                {
                    _showMessage.Value.ShowError(e.Message, "Błąd otwierania kartoteki dokumentów");
                }
            }
        }
        else
        {
            // In non-FKF codes an invalid configuration is silent here, because
            // ExecuteOpenSodCardIndexViewAsync already reports it before this method is reached.
            if (_applicationInfo.ModuleCode == "FKF")
            {
                var message =
                    "Nie można otworzyć kartoteki dokumentów, ponieważ nie jesteś zalogowany do systemu lub nie masz ustawionego tokenu do Pridavan Cloud.";
                _showMessage.Value.ShowError(message, "Błąd otwierania kartoteki dokumentów");
            }
        }
    }

    /// <summary>
    /// Visibility predicate for the HMF shell item; both conditions must hold, so a logged-on user
    /// with an invalid configuration does not see the item.
    /// </summary>
    private bool CardIndexVisibility()
    {
        return _loginService.IsUserLoggedOn() && IsCloudConfigurationValid;
    }

    private T CreateView<T>() where T : System.Windows.Controls.Control
    {
        return _container.Resolve<T>();
    }

    private void RegisterCardIndexPlugins()
    {
        // Passing true to the filters side bar registration is kept as is; its meaning lies in the
        // helper.
        MethodExtensionForSideBarsPluginsRegistration.RegisterFiltersSideBar<SodCloudCardIndexDto>(_container, true);
        // Each grid plugin is registered under its own name so Unity keeps both implementations of
        // ICardIndexPlugin instead of the second replacing the first.
        _container.RegisterType<ICardIndexPlugin<SodCloudCardIndexDto>, SodCloudCardIndexTopPanelViewModel>(
            nameof(SodCloudCardIndexTopPanelViewModel));
        _container.RegisterType<ICardIndexPlugin<SodCloudCardIndexDto>, SodCloudCardIndexBottomPanelViewModel>(
            nameof(SodCloudCardIndexBottomPanelViewModel));
    }

    private void RegisterMenuOperations()
    {
        _cardIndexMenuOperationsRegister.MenuOperationsNeeded += CardIndexMenuOperationsRegister_MenuOperationsNeeded;
    }

    private void CardIndexMenuOperationsRegister_MenuOperationsNeeded(object sender,
        MenuOperationsNeededEventArgs e)
    {
    }

    /// <summary>
    /// Fixed predicates passed as the boolean callbacks of command plugin registrations below.
    /// </summary>
    private bool Visible() => true;
    private bool Hidden() => false;

    private void RegisterRoutedUICommands()
    {
        _container.RegisterCommandPlugin<SodCloudCardIndexDto>(
            "Z_aznacz wszystkie", "", LeanCardIndexUICommands.SelectAll, Hidden, Visible,
            new KeyGesture(Key.A, ModifierKeys.Control));
        _container.RegisterCommandPlugin<SodCloudCardIndexDto>(
            "Odwróć selekcję", "", LeanCardIndexUICommands.ReverseSelection, Hidden, Visible,
            new KeyGesture(Key.I, ModifierKeys.Control));
        _container.RegisterCommandPlugin<SodCloudCardIndexDto>(
            "Otwórz dokument w aplikacji źródłowej", "",
            SodCloudCardIndexUICommands.ShowLorvomexEDokumentyCommand, () => false, () => true);
        _container.RegisterCommandPlugin<SodCloudCardIndexDto>("Ukryj dokument",
            "", SodCloudCardIndexUICommands.HiddeDocumentFromList, () => false,
            () => true);
        _container.RegisterCommandPlugin<SodCloudCardIndexDto>("Pobierz", "DownloadIcon",
            SodCloudCardIndexUICommands.DownloadInvoices, Visible, Hidden);

        // FKF and other module codes differ in captions, icons and registration order of Refresh
        // and Export, but both bind Refresh to F5 and both route export through ExportToExcel.
        if (_applicationInfo.ModuleCode == "FKF")
        {
            _container.RegisterCommandPlugin<SodCloudCardIndexDto>(
                "Odśwież", "RefreshIcon2", LeanCardIndexUICommands.Refresh, Visible, Hidden,
                new KeyGesture(Key.F5));
            _container.RegisterCommandPlugin<SodCloudCardIndexDto>(
                "Eksport do Excela", "ExcelIcon",
                SodCloudCardIndexUICommands.ExportToExcel);
        }
        else
        {
            _container.RegisterCommandPlugin<SodCloudCardIndexDto>(
                "Ekspor_t", "ExportIcon",
                SodCloudCardIndexUICommands.ExportToExcel);
            _container.RegisterCommandPlugin<SodCloudCardIndexDto>(
                "Odśwież", "RefreshIcon", LeanCardIndexUICommands.Refresh,
                Visible, Hidden, new KeyGesture(Key.F5));
        }

        // The preview toggle is aligned right and bound to Ctrl+F12; its rootName ties it to the
        // IHtmlApplicationDataRepository registration made in PostInitialize.
        string rootName = _cloudDocumentRootNameProvider.Value.GetDocumentRootName(CloudDocumentType.Sod);
        _container.RegisterCommandPluginWithToggleButton<SodCloudCardIndexDto>("Podgląd",
            string.Empty,
            rootName, HorizontalAlignment.Right,
            VerticalAlignment.Center, SodCloudCardIndexUICommands.PreviewInvoice, Visible,
            new KeyGesture(Key.F12, ModifierKeys.Control));
    }

    /// <summary>
    /// Binds each routed command registered above to its execute and can-execute handlers on the
    /// shell, so a command plugin without a binding here would have no behavior.
    /// </summary>
    private void RegisterRoutedUICommandsHandlers()
    {
        _shellNavigator.RegisterCommand(LeanCardIndexUICommands.SelectAll,
            LeanCardIndexUICommandHandlers.SelectAllExecuted, LeanCardIndexUICommandHandlers.CanExecuteSelectAll);
        _shellNavigator.RegisterCommand(LeanCardIndexUICommands.ReverseSelection,
            LeanCardIndexUICommandHandlers.ReverseSelectionExecuted, LeanCardIndexUICommandHandlers.CanExecuteReverseSelection);
        _shellNavigator.RegisterCommand(LeanCardIndexUICommands.Refresh,
            LeanCardIndexUICommandHandlers.RefreshExecuted, LeanCardIndexUICommandHandlers.CanExecuteRefresh);
        _shellNavigator.RegisterCommand(SodCloudCardIndexUICommands.DownloadInvoices, DownloadInvoicesExecuted,
            CanExecuteDownloadInvoices);
        // Preview delegates both execution and availability to HtmlPreviewCommandHelper, passing
        // the container so the helper can resolve what it needs.
        _shellNavigator.RegisterCommand(SodCloudCardIndexUICommands.PreviewInvoice,
            (sender, e) => { HtmlPreviewCommandHelper.Execute<SodCloudCardIndexDto>(e, _container); },
            (sender, e) => { HtmlPreviewCommandHelper.CanExecute<SodCloudCardIndexDto>(e, _container); });
        _shellNavigator.RegisterCommand(SodCloudCardIndexUICommands.ExportToExcel, SodCloudCardIndexUICommandHandlers.ExportToExcelExecuted, SodCloudCardIndexUICommandHandlers.CanExecuteExportToExcel);
        _shellNavigator.RegisterCommand(SodCloudCardIndexUICommands.ShowLorvomexEDokumentyCommand,
            ViewDocumentInEDokumentyExecuted, CanExecuteViewDocumentInEDokumenty);
        _shellNavigator.RegisterCommand(SodCloudCardIndexUICommands.HiddeDocumentFromList,
            HiddeDocumentFromListExecuted, CanExecuteHiddeDocumentFromList);
    }

    public void CanExecuteDownloadInvoices(object sender, CanExecuteRoutedEventArgs e)
    {
        // Always enabled; the permission check happens on execution, so a denied user sees an
        // error instead of a disabled button.
        e.CanExecute = true;
    }

    public void DownloadInvoicesExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // Permission is checked before reading the grid, so a denied user gets the permission
        // message and no import starts.
        var permission = _operationPermissionCheckerServices.Value.Check("HMF2253");
        if (!permission.Allowed)
        {
            _showMessage.Value.ShowError(permission.Message, permission.Title);
            return;
        }
        
        try
        {
            var grid = (e.Parameter as CardIndexCommandParam)?.GetInterface<ICardIndexGrid>();

            if (grid == null)
            {
                // This exception is caught by the outer catch below and shown with the same
                // buffer-save error caption.
                throw new ArgumentException("Brak interfejsu ICardIndexGrid");
            }

            // Works only on selected rows; unlike hiding, there is no fallback to the current row
            // when nothing is selected.
            grid.UseSelectedRows((_, rows) =>
            {
                // HashSet removes duplicate ids, e.g. three selected rows where two share an
                // IdDokumentu yield two ids to import.
                HashSet<Guid> documentGuids = new();
                foreach (var row in rows)
                {
                    // Rows may arrive as async grid proxies, so they are unwrapped to the DTO
                    // before reading the id.
                    var item = GetRowDTO<SodCloudCardIndexDto>(row);
                    documentGuids.Add(item.IdDokumentu);
                }

                if (!documentGuids.Any())
                {
                    _showMessage.Value.ShowWarning("Nie wybrano żadnego dokumentu");
                    return;
                }

                // The import is queued on the dispatcher at Send priority, so it runs after this
                // callback returns; its errors are caught inside the queued delegate because the
                // outer catch has already exited by then.
                Dispatcher.CurrentDispatcher.BeginInvoke(async () =>
                {
                    try
                    {
                        await _lorvomexSodInvoiceImportService.Value.ImportInvoicesAsync(documentGuids);
                    }
                    catch (Exception ex)
                    {
                        // string.Join(". ", a, b) yields "a. b", e.g. the resource error text
                        // followed by the exception message.
                        _showMessage.Value.ShowError(
                            string.Join(". ", Resources.BladZapisuFakturyDoBufora, ex.Message),
                            Resources.ZapisFakturyDoBufora);
                    }
                }, DispatcherPriority.Send);
            });
            // Marked handled even when the warning path returned early, so the command does not
            // route further.
            e.Handled = true;
        }
        catch (Exception er)
        {
            _showMessage.Value.ShowError(
                string.Join(". ", Resources.BladZapisuFakturyDoBufora, er.Message),
                Resources.ZapisFakturyDoBufora);
        }
    }

    /// <summary>
    /// Any configuration status change refreshes navigation; the null-conditional skips this when
    /// no registry is present.
    /// </summary>
    private void CloudConfigurationStatusChanged(object sender, CompanyDataChangedEventArgs e)
    {
        _navigationRegistry?.RefreshNavigation();
    }


    /// <summary>
    /// Unwraps DevExpress's cross-thread read-only proxy to its original row; returns null when the
    /// row is not a T.
    /// </summary>
    private T GetRowDTO<T>(object obj) where T : class
    {
        object fromAsyncProxy = obj;

        if (obj is ReadonlyThreadSafeProxyForObjectFromAnotherThread ts)
        {
            fromAsyncProxy = ts.OriginalRow;
        }

        return fromAsyncProxy as T;
    }

    private void ViewDocumentInEDokumentyExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // Uses the current (clicked) row rather than the selection, so only one document is
        // opened.
        var clickedItem = (e.Parameter as CardIndexCommandParam)?.CurrentItem;
        var currentItemId = (e.Parameter as CardIndexCommandParam)?.CurrentItemId;
        object fromAsyncProxy = clickedItem;

        // A missing or non-positive current row id means no real row is focused, and the command
        // does nothing.
        if (currentItemId == null || currentItemId <= 0)
        {
            return;
        }

        if (clickedItem is ReadonlyThreadSafeProxyForObjectFromAnotherThread ts)
        {
            fromAsyncProxy = ts.OriginalRow;
        }

        if (fromAsyncProxy is SodCloudCardIndexDto dt)
        {
            var documentGuid = dt.IdDokumentu;

            // An empty Guid means the row has no cloud document id, so no URL is requested.
            if (documentGuid != default(Guid))
            {
                // The URL lookup is queued at default priority; errors are shown with the
                // exception message only.
                Dispatcher.CurrentDispatcher.BeginInvoke(async () =>
                {
                    try
                    {
                        var documentUrl = await _sodCloudService.Value.GetDocumentUrlByGuidAsync(documentGuid);
                        // An empty or null URL is skipped silently, so nothing opens and no
                        // message appears.
                        if (!string.IsNullOrEmpty(documentUrl)) Process.Start(documentUrl);
                    }
                    catch (Exception ex)
                    {
                        _showMessage.Value.ShowError(ex.Message);
                    }
                });
            }
        }
    }

    private void CanExecuteViewDocumentInEDokumenty(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = true;
    }

    /// <summary>
    /// Always enabled; the handler itself decides whether anything is hidden.
    /// </summary>
    private void CanExecuteHiddeDocumentFromList(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = true;
    }

    private void HiddeDocumentFromListExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // Unlike DownloadInvoicesExecuted, there is no surrounding try/catch here, so this
        // exception propagates to the routed command caller.
        var grid = (e.Parameter as CardIndexCommandParam)?.GetInterface<ICardIndexGrid>();

        if (grid == null)
        {
            throw new ArgumentException("Brak interfejsu ICardIndexGrid");
        }

        grid.UseSelectedRows((_, rows) =>
        {
            // One status entry per selected row, each marking the document hidden with a fixed
            // status message.
            HashSet<DocumentsListDtoV3> list = new HashSet<DocumentsListDtoV3>();
            foreach (var row in rows)
            {
                var item = GetRowDTO<SodCloudCardIndexDto>(row);
                list.Add(new DocumentsListDtoV3
                {
                    DocumentId = item.IdDokumentu,
                    DocumentStatus = LorvomexEDokumentyDocumentStatus.Ukryty,
                    DocumentStatusMessage = "Dokument ukryty"
                });
            }

            // With no selection, falls back to the current row using the same id and Guid checks
            // as the view-in-source handler.
            if (!list.Any())
            {
                var clickedItem = (e.Parameter as CardIndexCommandParam)?.CurrentItem;
                var currentItemId = (e.Parameter as CardIndexCommandParam)?.CurrentItemId;
                object fromAsyncProxy = clickedItem;

                if (currentItemId == null || currentItemId <= 0)
                {
                    return;
                }

                if (clickedItem is ReadonlyThreadSafeProxyForObjectFromAnotherThread ts)
                {
                    fromAsyncProxy = ts.OriginalRow;
                }

                if (fromAsyncProxy is SodCloudCardIndexDto dt)
                {
                    var documentId = dt.IdDokumentu;
                    // An empty document Guid leaves the list empty, so no status update is sent.
                    if (documentId == Guid.Empty)
                    {
                        return;
                    }

                    list.Add(new DocumentsListDtoV3
                    {
                        DocumentId = documentId,
                        DocumentStatus = LorvomexEDokumentyDocumentStatus.Ukryty,
                        DocumentStatusMessage = "Dokument ukryty"
                    });
                }
            }

            // The status change is queued at Send priority; any failure is shown as an error
            // message only.
            if (list.Any())
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(async () =>
                {
                    try
                    {
                        await _lorvomexSodInvoiceImportService.Value.SetDocumentsStatusAsync(
                            TargetVisibilityValue.Hidden,
                            list);
                    }
                    catch (Exception ex)
                    {
                        _showMessage.Value.ShowError(ex.Message);
                    }
                }, DispatcherPriority.Send);
            }
        });

        // Set even when nothing was hidden, so the command never routes to another handler.
        e.Handled = true;
    }
}
