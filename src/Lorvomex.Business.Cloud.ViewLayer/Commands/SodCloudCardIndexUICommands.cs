/*
 * Defines the routed UI commands of the cloud documents card index, each with display text and a
 * name equal to its field name, all owned by this class.
 */
using System.Windows.Input;

namespace Lorvomex.Business.Cloud.ViewLayer.Commands
{
    /// <summary>
    /// Polecenia kartoteki dokumentów chmurowych.
    /// </summary>
    public static class SodCloudCardIndexUICommands
    {
        public static readonly RoutedUICommand ShowLorvomexEDokumentyCommand = Create("Otwórz dokument w aplikacji źródłowej", nameof(ShowLorvomexEDokumentyCommand));
        public static readonly RoutedUICommand HiddeDocumentFromList = Create("Ukryj dokument", nameof(HiddeDocumentFromList));
        public static readonly RoutedUICommand DownloadInvoices = Create("Pobierz", nameof(DownloadInvoices));
        public static readonly RoutedUICommand ExportToExcel = Create("Eksport do Excela", nameof(ExportToExcel));
        public static readonly RoutedUICommand PreviewInvoice = Create("Podgląd", nameof(PreviewInvoice));

        /// <summary>
        /// Because this class is the owner type, ExportToExcel and PreviewInvoice here stay
        /// distinct from the same-named KSeF card index commands, and each needs its own binding.
        /// </summary>
        private static RoutedUICommand Create(string text, string name) => new RoutedUICommand(text, name, typeof(SodCloudCardIndexUICommands));
    }
}
