// Stand-in for the host ERP shell's application layer (Sage.PL.App.*): the module contracts, application info,
// events dispatcher and the host's start-up registration that the example and the tests use. Not the real shell.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lorvomex.Authorization.Application.Interfaces;
using Lorvomex.PL.Common.eArchive;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Repositories;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using Sage.PL.Navigation.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Unity;

namespace Sage.PL.App.Interfaces
{
    public enum ProductLine { Standard, PlanistaSPC }

    public interface IApplicationInfo
    {
        string ModuleCode { get; }

        string ProductNameWithLine { get; }
    }

    public interface IProductLineInfo
    {
        ProductLine ProductLine { get; }
    }

    public interface IPostInitializableModule
    {
        void PostInitialize();
    }

    public interface IModulesContainer
    {
        void Register(IPostInitializableModule module);
    }

    public class ApplicationInfo : IApplicationInfo, IProductLineInfo
    {
        public string ModuleCode { get; set; }

        public string ProductNameWithLine { get; set; }

        public ProductLine ProductLine { get; set; }
    }

    /// <summary>Holds the modules that asked to be post-initialized.</summary>
    public class ModulesContainer : IModulesContainer
    {
        public List<IPostInitializableModule> Modules { get; } = new List<IPostInitializableModule>();

        public void Register(IPostInitializableModule module) => Modules.Add(module);
    }
}

namespace Sage.PL.App.Interfaces.DTO
{
    public class InternalNavigationItem
    {
        public InternalNavigationItem(string text, string path, ICommand command, Func<bool> isVisible = null)
        {
            Text = text;
            Path = path;
            Command = command;
            IsVisible = isVisible;
        }

        public string Text { get; }

        public string Path { get; }

        public ICommand Command { get; }

        public Func<bool> IsVisible { get; }
    }
}

namespace Sage.PL.App.Interfaces.Enums
{
    public enum WindowLayoutType { Simple }
}

namespace Sage.PL.App.Interfaces.Lists
{
    public interface ICardIndexQueryFilter { }

    public interface ICardIndexKindRepository<T>
    {
        List<T> GetAll();

        T GetById(int id);

        void Delete(int id);

        void SetKinds(IEnumerable<int> CardItemIds, int kindId);

        void SetKinds(ICardIndexQueryFilter query, int kindId);
    }

    /// <summary>Source of the rows that the host's card index shows.</summary>
    public interface ICardIndexQueryableSource<T>
    {
        IQueryable<T> GetQueryable();
    }
}

namespace Sage.PL.App.Interfaces.Services
{
    public interface IEventsDispatcher
    {
        void Publish<T>(T message);
    }

    public class EventsDispatcher : IEventsDispatcher
    {
        public List<object> Published { get; } = new List<object>();

        public void Publish<T>(T message) => Published.Add(message);
    }
}

namespace Sage.PL.App
{
    /// <summary>The host's part of the start: registers its services, as the shell does before it loads the modules.</summary>
    public static class HostStandIn
    {
        public static void Register(IUnityContainer container, string moduleCode, InMemoryCloud cloud)
        {
            var appInfo = new ApplicationInfo { ModuleCode = moduleCode, ProductNameWithLine = "Pridavan ERP " + moduleCode };
            container.RegisterInstance<IApplicationInfo>(appInfo).RegisterInstance<IProductLineInfo>(appInfo);
            container.RegisterInstance<IModulesContainer>(new ModulesContainer());
            var shell = new ShellNavigator();
            container.RegisterInstance<IShellNavigator>(shell).RegisterInstance<IShellNavigator2>(shell)
                .RegisterInstance<IAppNavigator>(shell).RegisterInstance<INavigationRegistry>(shell)
                .RegisterInstance<IInternalNavigationService>(shell).RegisterInstance<ICardIndexMenuOperationsRegister>(shell);
            container.RegisterInstance<IShowMessage>(new ShowMessage());
            container.RegisterInstance<IDynamicDialogProvider>(new DynamicDialogProvider());
            container.RegisterInstance<IEventsDispatcher>(new EventsDispatcher());
            container.RegisterInstance<IPopupUIService>(new PopupUIService());
            container.RegisterInstance<ISynchronizationContextHelper>(new SynchronizationContextHelper());
            container.RegisterInstance<IUserSettingsService>(new UserSettingsService());
            var login = new LoginService { LoggedOn = true };
            container.RegisterInstance<ILoginService>(login).RegisterInstance<IPermissionsManager>(new PermissionsManager());
            var metadata = new MetadataServices(container);
            container.RegisterInstance<IServiceFactory>(metadata).RegisterInstance<IDataMetadataService>(metadata)
                .RegisterInstance<IUIMetadataRepository>(metadata).RegisterInstance<IMetadataDTOFactory>(metadata);
            container.RegisterInstance(cloud).RegisterInstance<ICloudConfigurationStatus>(cloud).RegisterInstance<IClientConfig>(cloud)
                .RegisterInstance<IKSeFInvoicesImportService>(cloud).RegisterInstance<ILorvomexCloudInvoiceFileService>(cloud)
                .RegisterInstance<IeArchiveOperationService>(cloud).RegisterInstance<ICurrentUserLorvomexIdService>(cloud)
                .RegisterInstance<ICurrentUserLorvomexIdController>(cloud).RegisterInstance<ISodCloudApiClient>(cloud)
                .RegisterInstance<ISodCloudService>(cloud).RegisterInstance<ILorvomexSodInvoiceImportService>(cloud)
                .RegisterInstance<IAuthSessionManager>(cloud);
        }
    }
}
