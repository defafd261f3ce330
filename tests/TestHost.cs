using System.Linq;
using Lorvomex.Business.Cloud.Example;
using Lorvomex.PL.Common.eArchive;
using Prism.Ioc;
using Prism.Modularity;
using Sage.PL.App;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Navigation.Interfaces;
using Unity;

namespace Lorvomex.Business.Cloud.Module.Tests
{
    /// <summary>The host as it loads the modules: its stand-ins in a container, the cloud configured and the user logged in.</summary>
    internal sealed class TestHost
    {
        /// <summary>
        /// The Container and Cloud initializers run before this body, so both exist when
        /// HostStandIn.Register receives them. The product line is set after registration, through
        /// the concrete ApplicationInfo.
        /// </summary>
        public TestHost(string moduleCode = "HMF")
        {
            HostStandIn.Register(Container, moduleCode, Cloud);
            ModuleFactories.Register(Container);
            ((ApplicationInfo)Container.Resolve<IApplicationInfo>()).ProductLine = ProductLine.PlanistaSPC;
        }

        public IUnityContainer Container { get; } = new UnityContainer();

        public InMemoryCloud Cloud { get; } = new InMemoryCloud
        {
            IsConfigured = true, CompanyNip = "5260001246", CompanyEnvironmentId = "env-company", OrganizationEnvironmentId = "env-org", ConfiguredUser = "jan.kowalski"
        };

        public ShellNavigator Shell => (ShellNavigator)Container.Resolve<IShellNavigator>();

        public DynamicDialogProvider Dialogs => (DynamicDialogProvider)Container.Resolve<IDynamicDialogProvider>();

        public ShowMessage Messages => (ShowMessage)Container.Resolve<IShowMessage>();

        public T Get<T>() => Container.Resolve<T>();

        /// <summary>Creates the module through the container, as Prism does, then registers its types and initializes it.</summary>
        public T Start<T>() where T : IModule
        {
            // RegisterTypes runs before OnInitialized, as in Prism, so initialization can resolve
            // what the module just registered; both calls get the same extension over Container.
            var module = Container.Resolve<T>();
            var extension = new UnityContainerExtension(Container);
            module.RegisterTypes(extension);
            module.OnInitialized(extension);
            return module;
        }

        public string LastDialogMessage => Dialogs.Shown.Last().Message;
    }
}
