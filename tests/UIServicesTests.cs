/*
 * Tests the business cloud module's UI services. Each test gets a fresh HMF host whose module is
 * already started by the constructor. The tests seed or change the in-memory cloud, permissions or
 * dialog answer, call a service, and check what lands in the cloud, the dialogs recorded by the
 * host and the events kept by the stub dispatcher. One test also installs its own
 * SynchronizationContext to see where dialogs are posted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorvomex.Business.Cloud.Interfaces.Events;
using Lorvomex.Business.Cloud.Module.Tools;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

namespace Lorvomex.Business.Cloud.Module.Tests
{
    public class UIServicesTests
    {
        private readonly TestHost _host = new TestHost("HMF");

        /// <summary>
        /// Because the module starts here, any change a test makes to the cloud or permissions
        /// happens after Start.
        /// </summary>
        public UIServicesTests() => _host.Start<BusinessCloudModule>();

        private IKSeFInvoicesImportUIService ImportService => _host.Get<IKSeFInvoicesImportUIService>();

        private List<object> Published => ((EventsDispatcher)_host.Get<IEventsDispatcher>()).Published;

        [Fact]
        public async Task Import_PutsTheInvoicesIntoTheCloudBuffer()
        {
            var invoice = new InvoiceToGet { Id = Guid.NewGuid(), KsefNumber = "KSeF/1" };
            _host.Cloud.Invoices.Add(invoice);

            await ImportService.ImportKsefInvoicesAsync(new List<InvoiceToGet> { invoice }, new KSeFInvoicesImportArgs { ImportByXML = true });

            Assert.Same(invoice, Assert.Single(_host.Cloud.Buffer));
            Assert.Empty(_host.Dialogs.Shown);
        }

        /// <summary>
        /// The invoice is not in the cloud, so the import is refused. The error dialog shows the
        /// cloud's message for that number, and its details carry the company NIP, the company
        /// environment id and the user name. Nothing lands in the buffer.
        /// </summary>
        [Fact]
        public async Task Import_RefusedByTheCloud_ShowsTheErrorWithTheCloudInformation()
        {
            _host.Cloud.UserName = "jan.kowalski";

            await ImportService.ImportKsefInvoicesAsync(new List<InvoiceToGet> { new InvoiceToGet { Id = Guid.NewGuid(), KsefNumber = "KSeF/9" } }, new KSeFInvoicesImportArgs());

            var dialog = Assert.Single(_host.Dialogs.Shown);
            Assert.Equal("Wprowadź do bufora", dialog.Title);
            Assert.Equal("Chmura nie zawiera faktury KSeF/9.", dialog.Message);
            Assert.Contains("NIP: 5260001246", dialog.Details);
            Assert.Contains("env-company", dialog.Details);
            Assert.Contains("Użytkownik: jan.kowalski", dialog.Details);
            Assert.Empty(_host.Cloud.Buffer);
        }

        /// <summary>
        /// Processing moves the buffered invoice to Processed. Deleting that invoice, now no longer
        /// in the buffer, is expected to end in an error dialog without details. The dialog arrives
        /// on another thread, and the context is expected to have received two posts.
        /// </summary>
        [Fact]
        public void BufferProcessing_ActsOnTheCloud_AndShowsFailuresOnTheCallersContextWithoutCloudInformation()
        {
            var context = new RecordingContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            var invoice = new InvoiceToGet { Id = Guid.NewGuid() };
            _host.Cloud.Buffer.Add(invoice);

            ImportService.ProcessKseFInvoicesImportedToBuffer();
            Assert.Same(invoice, Assert.Single(_host.Cloud.Processed));
            Assert.Empty(_host.Cloud.Buffer);

            ImportService.ProcessKseFInvoiceDeletedFromBuffer(invoice.Id);

            // SpinUntil gives false after 5000 ms with no dialog, so the assertion fails instead
            // of the test hanging.
            Assert.True(SpinWait.SpinUntil(() => _host.Dialogs.Shown.Count == 1, 5000));
            var dialog = _host.Dialogs.Shown.Single();
            Assert.Equal("Usuwanie z bufora", dialog.Title);
            Assert.Null(dialog.Details);
            Assert.Equal(2, context.Posts);
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        /// <summary>
        /// Third-subject invoices in the Faktor role or with no role go through without a dialog.
        /// They are published as one event holding the same list, with IsSale taken from the second
        /// argument.
        /// </summary>
        [Fact]
        public void KindChange_OfThirdSubjectInvoicesAsFaktorOrWithoutRole_PublishesThemWithoutAsking()
        {
            var invoices = new List<InvoiceToGet> { Invoice(true, RolaPodmiotu3V3.Faktor), Invoice(true, null) };

            _host.Get<IKSeFDocumentKindChangeUIService>().SetKSeFDocumentKind(invoices, true);

            Assert.Empty(_host.Dialogs.Shown);
            var published = Assert.IsType<KSeFInvoiceMarkedAsPurchaseOrSaleEvent>(Assert.Single(Published));
            Assert.Equal(invoices, published.Invoices);
            Assert.True(published.IsSale);
        }

        /// <summary>
        /// Only the first invoice is eligible: the second has the Odbiorca role and the third is
        /// not third-subject. With the provider's initial answer, the service asks once and
        /// publishes just the eligible invoice. With Cancel it asks again but publishes nothing. An
        /// empty list asks nothing, so the dialog count stays at two.
        /// </summary>
        [Fact]
        public void KindChange_WithIneligibleInvoices_AsksFirst_ConfirmedPublishesTheEligibleOnly_CancelledNothing()
        {
            var eligible = Invoice(true, RolaPodmiotu3V3.Faktor);
            var invoices = new List<InvoiceToGet> { eligible, Invoice(true, RolaPodmiotu3V3.Odbiorca), Invoice(false, null) };
            var service = _host.Get<IKSeFDocumentKindChangeUIService>();

            service.SetKSeFDocumentKind(invoices, false);

            Assert.Equal("Zmiana rodzaju dokumentu", Assert.Single(_host.Dialogs.Shown).Title);
            var published = Assert.IsType<KSeFInvoiceMarkedAsPurchaseOrSaleEvent>(Assert.Single(Published));
            Assert.Same(eligible, Assert.Single(published.Invoices));
            Assert.False(published.IsSale);

            _host.Dialogs.Answer = DialogButton.Type.Cancel;
            service.SetKSeFDocumentKind(invoices, false);
            Assert.Single(Published);

            service.SetKSeFDocumentKind(new List<InvoiceToGet>(), false);
            Assert.Equal(2, _host.Dialogs.Shown.Count);
        }

        /// <summary>
        /// The host holds no sign-in token, so asking for a PDF preview only shows a dialog asking
        /// for a cloud log-on.
        /// </summary>
        [Fact]
        public async Task InvoicePdf_WithoutSignInToken_AsksToLogIn()
        {
            await _host.Get<ILorvomexCloudInvoicesDisplayUiService>().ShowInvoicePdfAsync(Guid.NewGuid());

            Assert.Equal("Wyświetlenie podglądu dokumentu wymaga zalogowania do Chmury Symfonii.", _host.LastDialogMessage);
        }

        /// <summary>
        /// Without cloud configuration, a non-admin is told to contact the administrator. Once
        /// IsAdmin is set, the dialog offers the instructions and close buttons, help topic
        /// adm:176333 ends up among the shown topics, and no view opens in either case.
        /// </summary>
        [Fact]
        public void InvoicesList_WithoutCloudConfiguration_TellsTheAdminHowAndOpensHelp_AndOthersToAskTheAdmin()
        {
            _host.Cloud.IsConfigured = false;
            var service = _host.Get<IKSeFCardIndexViewUIService>();

            service.ShowKsefInvoicesList();
            Assert.Contains("Skontaktuj się ze swoim Administratorem", _host.LastDialogMessage);

            ((PermissionsManager)_host.Get<IPermissionsManager>()).IsAdmin = true;
            service.ShowKsefInvoicesList();
            Assert.Equal(new[] { "Przejdź do instrukcji", "Zamknij" }, _host.Dialogs.Shown.Last().Buttons.Select(b => b.Text));
            Assert.Contains("adm:176333", HelpProvider.ShownTopics);
            Assert.Empty(_host.Shell.OpenedViews);
        }

        /// <summary>
        /// The instance resolved here is expected to be the one the module tied to log-off. The
        /// stub's LogOff raises UserLoggedOff, after which the list is empty and the held instance
        /// is disposed.
        /// </summary>
        [Fact]
        public void UserLogOff_UnloadsTheInstancesHeld()
        {
            var cache = _host.Get<UserLogOffCacheReset>();
            var instance = new Disposable();
            cache.Instances.Add(instance);

            ((LoginService)_host.Get<ILoginService>()).LogOff();

            Assert.Empty(cache.Instances);
            Assert.True(instance.Disposed);
        }

        /// <summary>
        /// A null role gives an invoice with no third-subject role; each call gets a new Id.
        /// </summary>
        private static InvoiceToGet Invoice(bool isThirdSubject, RolaPodmiotu3V3? role) =>
            new InvoiceToGet { Id = Guid.NewGuid(), IsThirdSubject = isThirdSubject, ThirdSubjectRole = role };

        /// <summary>
        /// Counts each Post, then lets the base SynchronizationContext queue the callback to the
        /// thread pool, so posted work still runs.
        /// </summary>
        private sealed class RecordingContext : SynchronizationContext
        {
            public int Posts { get; private set; }

            public override void Post(SendOrPostCallback d, object state)
            {
                Posts++;
                base.Post(d, state);
            }
        }

        private sealed class Disposable : IDisposable
        {
            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;
        }
    }
}
