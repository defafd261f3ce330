using System.Collections.Generic;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.Business.Cloud.Interfaces.Events
{
    /// <summary>
    /// Zdarzenie oznaczenia faktur KSeF jako sprzedaż lub zakup.
    /// </summary>
    public class KSeFInvoiceMarkedAsPurchaseOrSaleEvent
    {
        public KSeFInvoiceMarkedAsPurchaseOrSaleEvent(List<InvoiceToGet> invoices, bool isSale)
        {
            Invoices = invoices;
            IsSale = isSale;
        }

        public List<InvoiceToGet> Invoices { get; }

        /// <summary>Sprzedaż (true) lub zakup (false).</summary>
        public bool IsSale { get; }
    }
}
