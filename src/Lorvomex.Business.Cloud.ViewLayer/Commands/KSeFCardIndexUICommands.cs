/*
 * Defines the routed UI commands of the KSeF invoice card index as static fields. Each has display
 * text and a name equal to its field name.
 */
using System.Windows.Input;

namespace Lorvomex.Business.Cloud.ViewLayer.Commands
{
    /// <summary>
    /// Polecenia kartoteki faktur KSeF.
    /// </summary>
    public static class KSeFCardIndexUICommands
    {
        public static readonly RoutedUICommand ImportInvoices = Create("Wprowadź do bufora", nameof(ImportInvoices));
        public static readonly RoutedUICommand AssignBookingTemplate = Create("Przypisz wzorzec", nameof(AssignBookingTemplate));
        public static readonly RoutedUICommand ExportToExcel = Create("Eksport do Excela", nameof(ExportToExcel));
        public static readonly RoutedUICommand OpenLorvomexKsef = Create("Lorvomex KSeF Plus", nameof(OpenLorvomexKsef));
        public static readonly RoutedUICommand KSeFImportSettings = Create("Ustawienia", nameof(KSeFImportSettings));
        public static readonly RoutedUICommand OpenInvoiceSavedByModule = Create("Otwórz fakturę", nameof(OpenInvoiceSavedByModule));
        public static readonly RoutedUICommand PreviewInvoice = Create("Podgląd", nameof(PreviewInvoice));
        public static readonly RoutedUICommand UpdateCloudLinks = Create("Aktualizuj powiązania z chmurą", nameof(UpdateCloudLinks));
        public static readonly RoutedUICommand MarkAsSale = Create("Oznacz jako sprzedaż", nameof(MarkAsSale));
        public static readonly RoutedUICommand MarkAsPurchase = Create("Oznacz jako zakup", nameof(MarkAsPurchase));

        /// <summary>
        /// Giving this class as owner type keeps ExportToExcel and PreviewInvoice here separate
        /// instances from the same-named commands in SodCloudCardIndexUICommands, so a binding for
        /// one does not handle the other.
        /// </summary>
        private static RoutedUICommand Create(string text, string name) => new RoutedUICommand(text, name, typeof(KSeFCardIndexUICommands));
    }
}
