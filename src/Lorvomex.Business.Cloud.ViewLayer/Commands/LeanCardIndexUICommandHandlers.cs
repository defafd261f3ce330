/*
 * Routed command handlers for Select all, Reverse selection and Refresh on a card index grid. Each
 * handler takes the grid from the command parameter, which must be a CardIndexCommandParam
 * exposing ICardIndexGrid. Any other parameter disables the command and leaves execution
 * unhandled. Selecting needs at least one row; Refresh needs only a grid.
 */
using System;
using System.Windows.Input;
using Sage.PL.Common.Interfaces.CardIndex;

namespace Lorvomex.Business.Cloud.ViewLayer.Commands
{
    /// <summary>
    /// Obsługa poleceń wspólnych kartotek na siatce kartoteki.
    /// </summary>
    public static class LeanCardIndexUICommandHandlers
    {
        public static void CanExecuteSelectAll(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = HasRows(e.Parameter);

        public static void SelectAllExecuted(object sender, ExecutedRoutedEventArgs e) => UseGrid(e, grid => grid.SelectAll());

        public static void CanExecuteReverseSelection(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = HasRows(e.Parameter);

        public static void ReverseSelectionExecuted(object sender, ExecutedRoutedEventArgs e) => UseGrid(e, grid => grid.ReverseSelection());

        public static void CanExecuteRefresh(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = GetGrid(e.Parameter) != null;

        public static void RefreshExecuted(object sender, ExecutedRoutedEventArgs e) => UseGrid(e, grid => grid.Refresh());

        private static ICardIndexGrid GetGrid(object parameter) => (parameter as CardIndexCommandParam)?.GetInterface<ICardIndexGrid>();

        /// <summary>
        /// A missing grid counts as zero rows, so the command is disabled.
        /// </summary>
        private static bool HasRows(object parameter) => (GetGrid(parameter)?.TotalRowsCount ?? 0) > 0;

        private static void UseGrid(ExecutedRoutedEventArgs e, Action<ICardIndexGrid> action)
        {
            var grid = GetGrid(e.Parameter);
            if (grid != null)
            {
                action(grid);
                // Set only after the action runs, so with no grid the routed command is left
                // unhandled for other handlers.
                e.Handled = true;
            }
        }
    }
}
