/*
 * Builds the rows of the KSeF invoice card index from the cloud import service and hands an
 * invoice's XML to the preview. GetAll asks the import service for its invoices on every call. It
 * copies ten fields of each invoice into a new KSeFCardIndexDTO and stores the invoice Id as Guid.
 * GetApplicationData takes such a row back and passes its Guid to the file service to get the XML.
 * A row of any other type, or null, gives null and the service is not called.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.HtmlPreview.Repositories;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Repositories;
using Lorvomex.PL.Common.eArchive.API.Interfaces;

namespace Lorvomex.Business.Cloud.DAL.Repositories.KSeF
{
    /// <summary>
    /// Repozytorium faktur KSeF z Chmury; dostarcza też treść faktury do podglądu.
    /// </summary>
    public class KSeFCardIndexRepository : IKSeFCardIndexRepository, IHtmlApplicationDataRepository
    {
        /// <summary>
        /// Supplies the invoices behind every GetAll call. Nothing is cached here.
        /// </summary>
        private readonly IKSeFInvoicesImportService _ksefInvoicesImportService;
        /// <summary>
        /// Used only by GetApplicationData, keyed by the row's Guid, which GetAll filled from the
        /// invoice Id.
        /// </summary>
        private readonly ILorvomexCloudInvoiceFileService _lorvomexCloudInvoiceFileService;

        public KSeFCardIndexRepository(IKSeFInvoicesImportService ksefInvoicesImportService, ILorvomexCloudInvoiceFileService lorvomexCloudInvoiceFileService)
        {
            _ksefInvoicesImportService = ksefInvoicesImportService;
            _lorvomexCloudInvoiceFileService = lorvomexCloudInvoiceFileService;
        }

        /// <inheritdoc />
        public List<KSeFCardIndexDTO> GetAll() => _ksefInvoicesImportService.GetInvoices()
            .Select(invoice => new KSeFCardIndexDTO
            {
                Guid = invoice.Id,
                IssueDateKSeF = invoice.KsefDate,
                DocumentNumberKSeF = invoice.KsefNumber,
                StatusKSeF = invoice.KsefStatus,
                InvoiceBoundType = invoice.InvoiceBound,
                SchemaVersion = invoice.SchemaVersion,
                TemplateId = invoice.TemplateId,
                DocumentNumber = invoice.DocumentNumber,
                ThirdSubjectRole = invoice.ThirdSubjectRole,
                IsThirdSubject = invoice.IsThirdSubject
            })
            .ToList();

        /// <summary>
        /// Treść faktury z wiersza kartoteki, do podglądu.
        /// </summary>
        public string GetApplicationData(object row) =>
            row is KSeFCardIndexDTO dto ? _lorvomexCloudInvoiceFileService.GetInvoiceXml(dto.Guid) : null;
    }
}
