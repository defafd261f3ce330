/*
 * Runs the two cloud modules outside the full application. It builds a Unity container and
 * registers the host's services with an in-memory cloud holding three invoices and three
 * documents; for the FKF code it also registers the accounting synchronization. Both modules are
 * then resolved through their factories. Each module gets RegisterTypes then OnInitialized, and
 * afterwards every module held by the modules container gets PostInitialize. After the host setup
 * and after each step it prints what is registered, so the steps can be compared, and any
 * exception ends the run with exit code 1.
 */
using System;
using System.Linq;
using Lorvomex.Business.Cloud.Interfaces.Services;
using Lorvomex.Business.Cloud.Module;
using Lorvomex.PL.Common.eArchive;
using Lorvomex.PL.Common.eArchive.DTO;
using Prism.Ioc;
using Prism.Modularity;
using Sage.PL.App;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Module.Helpers;
using Sage.PL.Navigation.Interfaces;
using Unity;

namespace Lorvomex.Business.Cloud.Example
{
    /// <summary>
    /// The host's part, and no more: its services, the cloud, the two modules started as Prism starts them.
    /// Usage: Example [HMF|FKF]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Defaults to HMF with no argument; only the exact string FKF adds the synchronization
            // below, and the code is also handed to the host registration.
            var moduleCode = args.FirstOrDefault() ?? "HMF";
            var container = new UnityContainer();
            HostStandIn.Register(container, moduleCode, CreateCloud());
            if (moduleCode == "FKF")
            {
                // Under HMF nothing maps this interface, so Unity cannot build it when asked.
                container.RegisterType<IKSeFCardIndexCloudSynchronizationService, AccountingCloudSynchronization>();
            }
            // The factories resolve their arguments only when a module is resolved, so this must
            // precede the Resolve calls in the try block.
            ModuleFactories.Register(container);
            Print("host", container);

            try
            {
                var extension = new UnityContainerExtension(container);
                // Both modules are constructed when this array is built, before either one's
                // RegisterTypes runs; then each finishes RegisterTypes and OnInitialized before
                // the next starts.
                foreach (var module in new IModule[] { container.Resolve<BusinessCloudModule>(), container.Resolve<BusinessSodCloudModule>() })
                {
                    module.RegisterTypes(extension);
                    module.OnInitialized(extension);
                    Print(module.GetType().Name + ": RegisterTypes, OnInitialized", container);
                }
                // Casts to the concrete ModulesContainer to reach its Modules list; a different
                // implementation makes the cast throw, which the catch reports.
                foreach (var module in ((ModulesContainer)container.Resolve<IModulesContainer>()).Modules)
                {
                    module.PostInitialize();
                    Print(module.GetType().Name + ": PostInitialize", container);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine($"Zatrzymano: {e.GetType().Name}: {e.Message}");
                return 1;
            }
        }

        /// <summary>
        /// The base address comes from the EDOKUMENTY_BASE_ADDRESS environment variable and falls
        /// back to a fixed local address when it is unset.
        /// </summary>
        private static InMemoryCloud CreateCloud()
        {
            var cloud = new InMemoryCloud
            {
                IsConfigured = true, CompanyNip = "5260001246", CompanyEnvironmentId = "firma-1", OrganizationEnvironmentId = "organizacja-1",
                ConfiguredUser = "jan.kowalski", Token = "token-jan.kowalski",
                BaseAddress = Environment.GetEnvironmentVariable("EDOKUMENTY_BASE_ADDRESS") ?? "http://localhost:8080/edokumenty"
            };
            // For i from 1 to 3 this adds one invoice and one document, each with a fresh Guid
            // whose XML content is keyed by that Guid in the shared Contents map.
            for (var i = 1; i <= 3; i++)
            {
                var invoice = new InvoiceToGet { Id = Guid.NewGuid(), KsefNumber = $"5260001246-20261201-00000{i}", KsefDate = DateTime.Today, DocumentNumber = $"FV/{i}/2026", SchemaVersion = "FA(3)" };
                var document = new DocumentsListDtoV3 { DocumentId = Guid.NewGuid() };
                cloud.Invoices.Add(invoice);
                cloud.Documents.Add(document);
                cloud.Contents[invoice.Id] = $"<Faktura><Numer>{invoice.DocumentNumber}</Numer></Faktura>";
                cloud.Contents[document.DocumentId] = $"<Dokument><Numer>eDok/{i}/2026</Numer></Dokument>";
            }
            return cloud;
        }

        /// <summary>
        /// Casts to the concrete ShellNavigator to read what the modules registered; for each
        /// command it prints the method names of the two handler delegates in the tuple.
        /// </summary>
        private static void Print(string step, IUnityContainer container)
        {
            var shell = (ShellNavigator)container.Resolve<IShellNavigator>();
            Console.WriteLine($"== {step}");
            foreach (var item in shell.NavigationItems)
            {
                Console.WriteLine($"  nawigacja: {item.Group} / {item.Text} (widoczna: {item.IsVisible()})");
            }
            foreach (var item in shell.InternalNavigationItems)
            {
                Console.WriteLine($"  nawigacja wewnętrzna: {item.Path}{item.Text}");
            }
            foreach (var plugin in container.ResolveAll<CardIndexPluginRegistration>())
            {
                Console.WriteLine($"  plugin kartoteki {plugin.RowType.Name}: {plugin.Text}{(plugin.RootName == null ? "" : " [" + plugin.RootName + "]")}");
            }
            foreach (var command in shell.Commands)
            {
                Console.WriteLine($"  obsługa polecenia: {command.Item2.Method.Name}, {command.Item3.Method.Name}");
            }
        }
    }
}
