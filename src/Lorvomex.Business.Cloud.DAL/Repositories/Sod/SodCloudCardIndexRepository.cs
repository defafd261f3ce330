/*
 * Builds the rows of the cloud document card index and hands a document's content to the preview,
 * both through the SOD cloud API client. GetAll drops documents whose status is Ukryty and keeps
 * only the DocumentId of each remaining one, as IdDokumentu. GetApplicationData sends that Id back
 * to the client for the content. A row that is not a SodCloudCardIndexDto, or null, gives null.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.HtmlPreview.Repositories;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Repositories;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.Business.Cloud.DAL.Repositories.Sod
{
    /// <summary>
    /// Repozytorium dokumentów chmurowych; dostarcza też treść dokumentu do podglądu.
    /// </summary>
    public class SodCloudCardIndexRepository : ISodCloudCardIndexRepository, IHtmlApplicationDataRepository
    {
        /// <summary>
        /// Shared by both methods; each call reaches the client anew.
        /// </summary>
        private readonly ISodCloudApiClient _sodCloudApiClient;

        public SodCloudCardIndexRepository(ISodCloudApiClient sodCloudApiClient)
        {
            _sodCloudApiClient = sodCloudApiClient;
        }

        /// <inheritdoc />
        public List<SodCloudCardIndexDto> GetAll() => _sodCloudApiClient.GetDocuments()
            .Where(document => document.DocumentStatus != LorvomexEDokumentyDocumentStatus.Ukryty)
            .Select(document => new SodCloudCardIndexDto { IdDokumentu = document.DocumentId })
            .ToList();

        /// <summary>
        /// Treść dokumentu z wiersza kartoteki, do podglądu.
        /// </summary>
        public string GetApplicationData(object row) =>
            row is SodCloudCardIndexDto dto ? _sodCloudApiClient.GetDocumentContent(dto.IdDokumentu) : null;
    }
}
