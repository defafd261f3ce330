/*
 * Handles Excel export for the cloud documents card index. The command is enabled only when the
 * source is a LeanCardIndexControl whose grid has rows. On execution it exports through the
 * IExport interface taken from the command parameter.
 */
using System.Windows.Input;
using Sage.PL.Common.Interfaces.CardIndex;
using Lorvomex.Business.Cloud.ViewLayer.Controls;

namespace Lorvomex.Business.Cloud.ViewLayer.Commands
{
    /// <summary>
    /// Obsługa poleceń kartoteki dokumentów chmurowych.
    /// </summary>
    public static class SodCloudCardIndexUICommandHandlers
    {
        private const string CardIndexTitle = "Dokumenty chmurowe";

        /// <summary>
        /// A source that is not such a control, or any null along the chain, counts as zero rows
        /// and disables the command.
        /// </summary>
        public static void CanExecuteExportToExcel(object sender, CanExecuteRoutedEventArgs e) =>
            e.CanExecute = ((e.Source as LeanCardIndexControl)?.CardIndexGrid?.TotalRowsCount ?? 0) > 0;

        public static void ExportToExcelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Parameter is CardIndexCommandParam param))
            {
                return;
            }
            param.GetInterface<IExport>()?.ExportGridDataToExcel(CardIndexTitle, false);
        }
    }
}
