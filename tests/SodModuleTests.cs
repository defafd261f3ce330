/*
 * Exercises the SOD cloud module through a fresh HMF TestHost per test, with one test using FKF.
 * The tests check which navigation entries each module code gets and what opening the card index
 * does when permission, configuration or the cloud log-on fails. They also check the card index
 * source and preview repository over documents seeded into the in-memory cloud. Every setup change
 * in the Open tests is made before Open starts the module.
 */
using System;
using System.Linq;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Repositories;
using Lorvomex.PL.Common.eArchive.DTO;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Business.Interfaces.HtmlPreview.Repositories;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

namespace Lorvomex.Business.Cloud.Module.Tests
{
    public class SodModuleTests
    {
        private readonly TestHost _host = new TestHost("HMF");

        /// <summary>
        /// The visibility delegate is called again after each change and needs both a configured
        /// cloud and a logged-on host user. So once IsConfigured is restored, the stub's LogOff
        /// alone hides the item. Turning configuration off is expected to refresh navigation
        /// exactly once.
        /// </summary>
        [Fact]
        public void Start_InHMF_AddsEDokumentyItemVisibleWhileLoggedOnAndConfigured()
        {
            _host.Start<BusinessSodCloudModule>();

            var item = Assert.Single(_host.Shell.NavigationItems);
            Assert.Equal("eDokumenty", item.Text);
            Assert.Empty(_host.Shell.InternalNavigationItems);
            Assert.True(item.IsVisible());
            _host.Cloud.IsConfigured = false;
            Assert.False(item.IsVisible());
            Assert.Equal(1, _host.Shell.RefreshCount);
            _host.Cloud.IsConfigured = true;
            ((LoginService)_host.Get<ILoginService>()).LogOff();
            Assert.False(item.IsVisible());
        }

        /// <summary>
        /// Under FKF the module adds one internal navigation item and no shell item; its Path and
        /// Text together give the expected menu location.
        /// </summary>
        [Fact]
        public void Start_InFKF_AddsInternalNavigationOnly()
        {
            var host = new TestHost("FKF");
            host.Start<BusinessSodCloudModule>();

            Assert.Empty(host.Shell.NavigationItems);
            var item = Assert.Single(host.Shell.InternalNavigationItems);
            Assert.Equal("Dokumenty &Import\\Dokumenty chmurowe", item.Path + item.Text);
        }

        /// <summary>
        /// Denying HMF2252 in the stub permissions manager is expected to make opening show a
        /// message whose text names that code.
        /// </summary>
        [Fact]
        public void Opening_WithoutPermission_ShowsThePermissionMessage()
        {
            ((PermissionsManager)_host.Get<IPermissionsManager>()).Denied.Add("HMF2252");

            var message = Open();

            Assert.Contains("HMF2252", message[2]);
        }

        /// <summary>
        /// With the cloud not configured, the message text is expected to start with "Nie można
        /// otworzyć kartoteki dokumentów" ("Cannot open the document card index").
        /// </summary>
        [Fact]
        public void Opening_WithInvalidCloudConfiguration_ShowsWhyItCannotOpen()
        {
            _host.Cloud.IsConfigured = false;

            var message = Open();

            Assert.StartsWith("Nie można otworzyć kartoteki dokumentów", message[2]);
        }

        /// <summary>
        /// A null ConfiguredUser makes the cloud log-on fail. All three strings of the message are
        /// checked exactly, and the shell must record no opened view.
        /// </summary>
        [Fact]
        public void Opening_WhenTheCloudUserCannotLogIn_ShowsTheError_AndOpensNothing()
        {
            _host.Cloud.ConfiguredUser = null;

            var message = Open();

            Assert.Equal(new[] { "Błąd", "Błąd otwierania kartoteki dokumentów", "Nie skonfigurowano użytkownika Chmury Pridavan." }, message);
            Assert.Empty(_host.Shell.OpenedViews);
        }

        /// <summary>
        /// Of the two seeded documents, the one with status Ukryty is left out, so the single row
        /// is the other document.
        /// </summary>
        [Fact]
        public void Source_ServesTheDocumentsNotHidden()
        {
            var shown = AddDocument("eDok/1", LorvomexEDokumentyDocumentStatus.Nowy);
            AddDocument("eDok/2", LorvomexEDokumentyDocumentStatus.Ukryty);
            _host.Start<BusinessSodCloudModule>();

            var row = Assert.Single(_host.Get<ICardIndexQueryableSource<SodCloudCardIndexDto>>().GetQueryable());

            Assert.Equal(shown.DocumentId, row.IdDokumentu);
        }

        /// <summary>
        /// The DTO is built here with only IdDokumentu set, so the repository finds the content by
        /// document id alone, without a row from the source.
        /// </summary>
        [Fact]
        public void PreviewRepository_GivesTheRowsDocument()
        {
            var document = AddDocument("eDok/1", LorvomexEDokumentyDocumentStatus.Nowy);
            _host.Start<BusinessSodCloudModule>();
            var preview = (IHtmlApplicationDataRepository)_host.Get<ISodCloudCardIndexRepository>();

            Assert.Equal("<Dokument>eDok/1</Dokument>", preview.GetApplicationData(new SodCloudCardIndexDto { IdDokumentu = document.DocumentId }));
        }

        /// <summary>
        /// Starts the module, runs the one shell item's command, and returns the single recorded
        /// message. Single fails on an FKF host, which adds no shell item, and Assert.Single fails
        /// unless exactly one message was shown.
        /// </summary>
        private string[] Open()
        {
            _host.Start<BusinessSodCloudModule>();
            _host.Shell.NavigationItems.Single().Command.Execute(null);
            return Assert.Single(_host.Messages.Messages);
        }

        /// <summary>
        /// Adds a document with the given status to the cloud and stores
        /// "&lt;Dokument&gt;number&lt;/Dokument&gt;" as its content under its DocumentId.
        /// </summary>
        private DocumentsListDtoV3 AddDocument(string number, LorvomexEDokumentyDocumentStatus status)
        {
            var document = new DocumentsListDtoV3 { DocumentId = Guid.NewGuid(), DocumentStatus = status };
            _host.Cloud.Documents.Add(document);
            _host.Cloud.Contents[document.DocumentId] = $"<Dokument>{number}</Dokument>";
            return document;
        }
    }
}
