/*
 * Defines three routed UI commands shared by the card indexes, for selecting and refreshing, each
 * owned by this class and named after its field, so handlers bind to these single static
 * instances.
 */
using System.Windows.Input;

namespace Lorvomex.Business.Cloud.ViewLayer.Commands
{
    /// <summary>
    /// Polecenia wspólne kartotek.
    /// </summary>
    public static class LeanCardIndexUICommands
    {
        public static readonly RoutedUICommand SelectAll = new RoutedUICommand("Zaznacz wszystkie", nameof(SelectAll), typeof(LeanCardIndexUICommands));
        public static readonly RoutedUICommand ReverseSelection = new RoutedUICommand("Odwróć selekcję", nameof(ReverseSelection), typeof(LeanCardIndexUICommands));
        public static readonly RoutedUICommand Refresh = new RoutedUICommand("Odśwież", nameof(Refresh), typeof(LeanCardIndexUICommands));
    }
}
