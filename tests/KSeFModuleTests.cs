/*
 * Exercises the business cloud module in a TestHost built for module code FKF; one test builds its
 * own HMF host. xUnit creates a new class instance for each test, so every test gets a fresh
 * container and in-memory cloud. A test seeds the cloud if it needs data, starts the module
 * through Start, then resolves what the module registered and checks the values returned, the rows
 * handed out and the dialogs the host's dialog provider recorded. The cloud-links update tests
 * also register an accounting synchronization instance after Start and before resolving the UI
 * service.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lorvomex.Business.Cloud.Interfaces.Consts;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Enums;
using Lorvomex.Business.Cloud.Example;
using Lorvomex.Business.Cloud.Interfaces.Providers;
using Lorvomex.Business.Cloud.Interfaces.Repositories;
using Lorvomex.Business.Cloud.Interfaces.Services;
using Lorvomex.Business.Cloud.Interfaces.Services.Permissions;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Providers;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Business.Interfaces.HtmlPreview.Repositories;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Unity;
using Xunit;

namespace Lorvomex.Business.Cloud.Module.Tests
{
    public class KSeFModuleTests
    {
        private readonly TestHost _host = new TestHost("FKF");

        /// <summary>
        /// The test expects the document kind repository to list seven kinds in a fixed order of
        /// type codes, and GetById(2) to give the KOR kind. Renaming the returned object leaves a
        /// later GetById(2) unchanged, so each call hands out a separate object. Id 8, one past the
        /// seven kinds, gives null rather than throwing.
        /// </summary>
        [Fact]
        public void DocumentKinds_AsTheModuleRegistersThem_GiveSevenKindsCopiesAndNullForUnknownId()
        {
            _host.Start<BusinessCloudModule>();
            var repository = _host.Get<ICardIndexKindRepository<KSeFDocumentKind>>();

            Assert.Equal(new[] { "VAT", "KOR", "ZAL", "ROZ", "UPR", "KOR_ZAL", "KOR_ROZ" }, repository.GetAll().Select(kind => kind.DocumentType));
            var kind = repository.GetById(2);
            Assert.Equal("KOR - Faktury korygujące", kind.CardName);
            kind.CardName = "zmieniona";
            Assert.Equal("KOR - Faktury korygujące", repository.GetById(2).CardName);
            Assert.Null(repository.GetById(8));
        }

        /// <summary>
        /// Only the HMF host gets a shell navigation item. Its visibility delegate is called again
        /// after IsConfigured is flipped, and it then returns false, so it reads the cloud state on
        /// each call rather than once. The flip is expected to cause exactly one RefreshNavigation,
        /// which the stub counts. The class's FKF host, started afterwards, adds no shell item.
        /// </summary>
        [Fact]
        public void Start_InHMF_AddsKSeFItemVisibleWhileCloudIsConfigured_AndRefreshesNavigationOnStatusChange()
        {
            var host = new TestHost("HMF");
            host.Start<BusinessCloudModule>();

            var item = Assert.Single(host.Shell.NavigationItems);
            Assert.Equal("KSeF", item.Text);
            Assert.True(item.IsVisible());
            host.Cloud.IsConfigured = false;
            Assert.False(item.IsVisible());
            Assert.Equal(1, host.Shell.RefreshCount);

            _host.Start<BusinessCloudModule>();
            Assert.Empty(_host.Shell.NavigationItems);
        }

        /// <summary>
        /// Each resolve fails if the module registered nothing the container can build for that
        /// interface. The two root names differ, so the provider gives KSeF and Sod documents
        /// separate roots.
        /// </summary>
        [Fact]
        public void Start_RegistersServicesThatResolve()
        {
            _host.Start<BusinessCloudModule>();

            Assert.NotNull(_host.Get<IKSeFCardIndexViewUIService>());
            Assert.NotNull(_host.Get<ILorvomexCloudInvoicesDisplayUiService>());
            Assert.NotNull(_host.Get<IKSeFInvoicesImportUIService>());
            Assert.NotNull(_host.Get<IKSeFDocumentKindChangeUIService>());
            Assert.NotNull(_host.Get<IKSeFCardIndexLocalDataRepository>());
            Assert.NotNull(_host.Get<IKSeFDocumentRepository>());
            Assert.NotNull(_host.Get<ICloudDeclarationService>());
            Assert.NotNull(_host.Get<ICloudEDeclarationsUIService>());
            Assert.NotNull(_host.Get<IOperationPermissionCheckerService>());
            var rootNames = _host.Get<ICloudDocumentRootNameProvider>();
            Assert.NotEqual(rootNames.GetDocumentRootName(CloudDocumentType.KSeF), rootNames.GetDocumentRootName(CloudDocumentType.Sod));
        }

        /// <summary>
        /// The stub allows every code not in Denied, so only HMF2249 is refused. The checker is
        /// expected to pass HMF2248. For the denied code it should return Allowed false, a
        /// non-empty title and a message that contains the code.
        /// </summary>
        [Fact]
        public void PermissionChecker_AllowsGrantedOperation_AndNamesTheDeniedOne()
        {
            _host.Start<BusinessCloudModule>();
            ((PermissionsManager)_host.Get<IPermissionsManager>()).Denied.Add("HMF2249");
            var checker = _host.Get<IOperationPermissionCheckerService>();

            Assert.True(checker.Check("HMF2248").Allowed);
            var denied = checker.Check("HMF2249");
            Assert.False(denied.Allowed);
            Assert.Contains("HMF2249", denied.Message);
            Assert.False(string.IsNullOrEmpty(denied.Title));
        }

        /// <summary>
        /// Rows come back in the order the invoices were seeded, with each row's Guid equal to the
        /// invoice Id. Setting CloudBoundApproved on a row already handed out turns
        /// IsCloudLinksUpdateNeeded true without reading the source again. GetRowsWithLocalFlags
        /// then returns that same row object.
        /// </summary>
        [Fact]
        public void Source_ServesCloudInvoices_AndFindsRowsApprovedForCloudLinksUpdate()
        {
            var first = AddInvoice("KSeF/1");
            AddInvoice("KSeF/2");
            _host.Start<BusinessCloudModule>();
            var source = _host.Get<ICardIndexQueryableSource<KSeFCardIndexDTO>>();
            // This cast works only while one registered object serves both interfaces; otherwise
            // it throws InvalidCastException.
            var provider = (IKSeFCardIndexDataProvider)source;

            var rows = source.GetQueryable().ToList();
            Assert.Equal(new[] { "KSeF/1", "KSeF/2" }, rows.Select(row => row.DocumentNumberKSeF));
            Assert.Equal(first.Id, rows[0].Guid);
            Assert.False(provider.IsCloudLinksUpdateNeeded);

            rows[1].LocalFlags = KSeFCardIndexDTOLocalFlags.CloudBoundApproved;
            Assert.True(provider.IsCloudLinksUpdateNeeded);
            Assert.Same(rows[1], Assert.Single(provider.GetRowsWithLocalFlags(KSeFCardIndexDTOLocalFlags.CloudBoundApproved)));
        }

        /// <summary>
        /// The object registered as IKSeFCardIndexRepository also serves HTML preview data. For a
        /// row taken from the source, it returns the content AddInvoice stored under that invoice's
        /// Id.
        /// </summary>
        [Fact]
        public void PreviewRepository_GivesTheRowsDocument()
        {
            var invoice = AddInvoice("KSeF/1");
            _host.Start<BusinessCloudModule>();
            var row = _host.Get<ICardIndexQueryableSource<KSeFCardIndexDTO>>().GetQueryable().Single();

            var preview = (IHtmlApplicationDataRepository)_host.Get<IKSeFCardIndexRepository>();

            Assert.Equal("<Faktura>KSeF/1</Faktura>", preview.GetApplicationData(row));
        }

        /// <summary>
        /// The information dialog reports the number of rows passed, and the Polish noun changes
        /// with the count: 1 gives "dokumentu", 2 gives "dokumentów". SynchronizedCount is expected
        /// to equal that number, here 1.
        /// </summary>
        [Fact]
        public async Task CloudLinksUpdate_ShowsTheCountWithItsPolishSuffix()
        {
            _host.Start<BusinessCloudModule>();
            _host.Container.RegisterInstance<IKSeFCardIndexCloudSynchronizationService>(new AccountingCloudSynchronization());
            var service = _host.Get<IKSeFCardIndexViewUIService>();

            var result = await service.SynchronizeKSeFCloudWithLocalDataAsync(new[] { new KSeFCardIndexDTO() });
            Assert.Equal(1, result.SynchronizedCount);
            Assert.Equal("Wykonano aktualizację dla 1 dokumentu.", _host.LastDialogMessage);
            Assert.Equal("Aktualizacja powiązań z Chmurą", _host.Dialogs.Shown.Last().Title);

            await service.SynchronizeKSeFCloudWithLocalDataAsync(new[] { new KSeFCardIndexDTO(), new KSeFCardIndexDTO() });
            Assert.Equal("Wykonano aktualizację dla 2 dokumentów.", _host.LastDialogMessage);
            Assert.Equal(MessageType.Information, _host.Dialogs.Shown.Last().MessageType);
        }

        /// <summary>
        /// The recorded dialog answer is set to Cancel before the update runs. Even with an empty
        /// row list, the update then ends in a warning whose message starts with "Operacja została
        /// anulowana." ("The operation was cancelled.").
        /// </summary>
        [Fact]
        public async Task CloudLinksUpdate_BrokenOff_WarnsThatItWasCancelled()
        {
            _host.Start<BusinessCloudModule>();
            _host.Container.RegisterInstance<IKSeFCardIndexCloudSynchronizationService>(new AccountingCloudSynchronization());
            _host.Dialogs.Answer = DialogButton.Type.Cancel;

            await _host.Get<IKSeFCardIndexViewUIService>().SynchronizeKSeFCloudWithLocalDataAsync(new KSeFCardIndexDTO[0]);

            Assert.Equal(MessageType.Warning, _host.Dialogs.Shown.Last().MessageType);
            Assert.StartsWith("Operacja została anulowana.", _host.LastDialogMessage);
        }

        /// <summary>
        /// With no IKSeFCardIndexCloudSynchronizationService in the container, the update throws
        /// InvalidOperationException naming that interface rather than showing a dialog.
        /// </summary>
        [Fact]
        public async Task CloudLinksUpdate_WithoutTheAccountingService_Fails()
        {
            _host.Start<BusinessCloudModule>();

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                _host.Get<IKSeFCardIndexViewUIService>().SynchronizeKSeFCloudWithLocalDataAsync(new KSeFCardIndexDTO[0]));
            Assert.Contains(nameof(IKSeFCardIndexCloudSynchronizationService), error.Message);
        }

        /// <summary>
        /// The first dialog gets the default settings XML. The next call's popup answers with
        /// ImportByXML false. A third call whose popup answers null still opens with that confirmed
        /// XML, so a null answer leaves the stored settings as they were.
        /// </summary>
        [Fact]
        public void ImportSettings_OfferDefaultsFirst_ThenWhatWasConfirmed()
        {
            _host.Start<BusinessCloudModule>();
            var popup = (PopupUIService)_host.Get<IPopupUIService>();
            var service = _host.Get<IKSeFCardIndexViewUIService>();

            service.ShowKSeFImportSettingsDialog();
            Assert.Equal("<KSeFImportSettings><ImportByXML>true</ImportByXML><ClearSelectedInvoicesAfterImport>false</ClearSelectedInvoicesAfterImport></KSeFImportSettings>",
                popup.Shown.Last().InitialData);

            popup.AnswerData = "<KSeFImportSettings><ImportByXML>false</ImportByXML></KSeFImportSettings>";
            service.ShowKSeFImportSettingsDialog();
            popup.AnswerData = null;
            service.ShowKSeFImportSettingsDialog();

            Assert.Equal("<KSeFImportSettings><ImportByXML>false</ImportByXML></KSeFImportSettings>", popup.Shown.Last().InitialData);
        }

        /// <summary>
        /// Adds one third-subject invoice in the Faktor role to the in-memory cloud. It stores
        /// "&lt;Faktura&gt;number&lt;/Faktura&gt;" as that invoice's content under its Id, for the
        /// preview test to read back.
        /// </summary>
        private InvoiceToGet AddInvoice(string number)
        {
            var invoice = new InvoiceToGet { Id = Guid.NewGuid(), KsefNumber = number, IsThirdSubject = true, ThirdSubjectRole = RolaPodmiotu3V3.Faktor };
            _host.Cloud.Invoices.Add(invoice);
            _host.Cloud.Contents[invoice.Id] = $"<Faktura>{number}</Faktura>";
            return invoice;
        }
    }
}
