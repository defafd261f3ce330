/*
 * Registers factory delegates for BusinessCloudModule and BusinessSodCloudModule with the Unity
 * container, so resolving either type runs an explicit constructor call. Each argument is resolved
 * from the container passed to the delegate at resolve time, not when Register runs. The host's
 * services therefore need to be registered only before a module is resolved, not before this call.
 * Many arguments are Lazy wrappers, which Unity can supply so the wrapped service is built only
 * when the module first reads Value.
 */
using System;
using Lorvomex.Business.Cloud.Interfaces.Providers;
using Lorvomex.Business.Cloud.Interfaces.Services.Permissions;
using Lorvomex.Business.Cloud.Module;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.Navigation.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Unity;

namespace Lorvomex.Business.Cloud.Example
{
    /// <summary>
    /// The container creates each module by calling its constructor with the container's services. Unity would find the
    /// constructor by reflection, which Mono cannot do for these classes (it loads the WPF Control that constrains CreateView).
    /// </summary>
    public static class ModuleFactories
    {
        public static void Register(IUnityContainer container)
        {
            // The module receives the container itself as its first argument, followed by the
            // resolved services in the constructor's parameter order; reordering the arguments
            // here must follow any change to that constructor.
            container.RegisterFactory<BusinessCloudModule>(c => new BusinessCloudModule(c, c.Resolve<IModulesContainer>(),
                c.Resolve<IShellNavigator>(), c.Resolve<IApplicationInfo>(), c.Resolve<IAppNavigator>(), c.Resolve<INavigationRegistry>(),
                c.Resolve<Lazy<IShowMessage>>(), c.Resolve<ICloudConfigurationStatus>(), c.Resolve<Lazy<IKSeFInvoicesImportUIService>>(),
                c.Resolve<Lazy<IKSeFDocumentKindChangeUIService>>(), c.Resolve<Lazy<IeArchiveOperationService>>(),
                c.Resolve<Lazy<ICloudDocumentRootNameProvider>>(), c.Resolve<Lazy<ISynchronizationContextHelper>>(),
                c.Resolve<ICardIndexMenuOperationsRegister>(), c.Resolve<Lazy<IOperationPermissionCheckerService>>(), c.Resolve<IInternalNavigationService>()));

            // Compared with the first factory, this one also resolves ILoginService,
            // ICompanyDataService and the services whose names start with Sod, and it takes
            // neither the KSeF UI services nor the eArchive operation service.
            container.RegisterFactory<BusinessSodCloudModule>(c => new BusinessSodCloudModule(c, c.Resolve<IModulesContainer>(),
                c.Resolve<IShellNavigator>(), c.Resolve<IApplicationInfo>(), c.Resolve<IAppNavigator>(), c.Resolve<ILoginService>(),
                c.Resolve<INavigationRegistry>(), c.Resolve<ICardIndexMenuOperationsRegister>(), c.Resolve<ICloudConfigurationStatus>(),
                c.Resolve<Lazy<IShowMessage>>(), c.Resolve<Lazy<ICompanyDataService>>(), c.Resolve<Lazy<ILorvomexSodInvoiceImportService>>(),
                c.Resolve<Lazy<ISodCloudService>>(), c.Resolve<IInternalNavigationService>(), c.Resolve<Lazy<ICurrentUserLorvomexIdController>>(),
                c.Resolve<Lazy<ISodCloudApiClient>>(), c.Resolve<Lazy<ICloudDocumentRootNameProvider>>(),
                c.Resolve<Lazy<ISynchronizationContextHelper>>(), c.Resolve<Lazy<IOperationPermissionCheckerService>>()));
        }
    }
}
