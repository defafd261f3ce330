using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Serwis UI importu faktur KSeF do bufora.
    /// </summary>
    public interface IKSeFInvoicesImportUIService
    {
        /// <summary>Czy trwa import faktur.</summary>
        bool IsInvoicesImportInProgress { get; }

        /// <summary>Wprowadza faktury do bufora; błąd pokazuje w oknie.</summary>
        Task ImportKsefInvoicesAsync(List<InvoiceToGet> invoices, KSeFInvoicesImportArgs args);

        /// <summary>Przetwarza faktury wprowadzone do bufora.</summary>
        void ProcessKseFInvoicesImportedToBuffer();

        /// <summary>Przetwarza usunięcie faktury z bufora.</summary>
        void ProcessKseFInvoiceDeletedFromBuffer(Guid invoiceId);
    }
}
