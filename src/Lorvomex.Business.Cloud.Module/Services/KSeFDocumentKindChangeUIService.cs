/*
 * Lets the user mark KSeF invoices as purchase or sale by publishing an event with the invoices
 * that may be changed. An invoice qualifies only when it is a third-subject invoice with role
 * Faktor or no role. If any invoice in the selection does not qualify, the user must confirm
 * first, and only the qualifying subset is sent.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Controls.DynamicDialogs.Extensions;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Lorvomex.Business.Cloud.Interfaces.Events;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;

namespace Lorvomex.Business.Cloud.Module.Services
{
    /// <summary>
    /// Serwis zmiany rodzaju dokumentu KSeF
    /// </summary>
    public class KSeFDocumentKindChangeUIService : IKSeFDocumentKindChangeUIService
    {
        /// <summary>
        /// Shown when at least one selected invoice cannot have its document kind changed.
        /// </summary>
        private const string ChangeKSeFDocumentKindInfoMessage = "Zmiana rodzaju dokumentu zostanie wykonana tylko dla faktur Podmiotu innego z rolami Faktor oraz Rola inna.";

        private readonly IDynamicDialogProvider _dynamicDialogProvider;
        private readonly IEventsDispatcher _eventsDispatcher;

        /// <inheritdoc />
        public KSeFDocumentKindChangeUIService(
            IDynamicDialogProvider dynamicDialogProvider,
            IEventsDispatcher eventsDispatcher)
        {
            _dynamicDialogProvider = dynamicDialogProvider;
            _eventsDispatcher = eventsDispatcher;
        }

        /// <inheritdoc/>
        public void SetKSeFDocumentKind(List<InvoiceToGet> invoices, bool isSale)
        {
            // A null or empty selection publishes no event.
            if (invoices == null || invoices.Count == 0)
            {
                return;
            }

            if (invoices.Any(invoice => !CanSetKSeFDocumentKind(invoice)))
            {
                // With a null dialog provider the result is null, which the check below treats as
                // a refusal, so nothing is published.
                var result = _dynamicDialogProvider
                    ?.CreateBuilder()
                    .SetTitle("Zmiana rodzaju dokumentu")
                    .SetMessage(MessageType.Information, ChangeKSeFDocumentKindInfoMessage)
                    .AddButtons(
                        DialogButton.OK.SetText("OK").SetDefault(true),
                        DialogButton.Cancel.SetText("Anuluj")
                        )
                    .CreateDialog()
                    .ShowDialog();

                // Cancel or closing the dialog stops the operation.
                if (result?.ButtonType != DialogButton.Type.OK)
                {
                    return;
                }
            }

            // Can be empty when no invoice qualifies and the user pressed OK; the event is then
            // published with an empty list.
            List<InvoiceToGet> invoicesEligibleForChange = invoices.Where(CanSetKSeFDocumentKind).ToList();
            _eventsDispatcher.Publish(new KSeFInvoiceMarkedAsPurchaseOrSaleEvent(invoicesEligibleForChange, isSale));
        }

        /// <summary>
        /// A null invoice is rejected. Example: a third-subject invoice with role Faktor or null
        /// qualifies, while one with any other role, or one that is not third-subject, does not.
        /// </summary>
        private bool CanSetKSeFDocumentKind(InvoiceToGet invoice) => invoice?.IsThirdSubject == true && (invoice.ThirdSubjectRole == RolaPodmiotu3V3.Faktor || invoice.ThirdSubjectRole == null);
    }
}
