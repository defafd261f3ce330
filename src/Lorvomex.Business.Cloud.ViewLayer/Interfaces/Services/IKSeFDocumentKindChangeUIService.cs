using System.Collections.Generic;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Serwis zmiany rodzaju dokumentu KSeF.
    /// </summary>
    public interface IKSeFDocumentKindChangeUIService
    {
        /// <summary>Oznacza faktury jako sprzedaż (true) lub zakup (false).</summary>
        void SetKSeFDocumentKind(List<InvoiceToGet> invoices, bool isSale);
    }
}
