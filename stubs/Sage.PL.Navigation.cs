// Stand-in for the host ERP shell's navigation (Sage.PL.Navigation.Interfaces): records navigation items,
// routed commands and the views it opens. Not the real shell.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Sage.PL.App.Interfaces.DTO;
using Sage.PL.Common.Interfaces.CardIndex;

namespace Sage.PL.Navigation.Interfaces
{
    public class OpenViewParams
    {
        public string ViewType { get; set; }

        public bool OpenFullScreen { get; set; }

        public string Title { get; set; }

        public bool ShowProgressControl { get; set; }

        public int ProgressDelay { get; set; }

        public bool OpenUsingLastFrameParams { get; set; }
    }

    public interface IAppNavigator
    {
        Task ShowViewAsync<T>(Func<T> createView, OpenViewParams parameters);
    }

    public interface IShellNavigator
    {
        void AddNavigationItem(string name, string group, string text, ICommand command, Func<bool> isVisible, int order);

        void RegisterCommandHandlers(ICommand command, Delegate executed, Delegate canExecute);
    }

    public static class ShellNavigatorExtensions
    {
        /// <summary>Registers the handlers of a routed command with the shell.</summary>
        public static void RegisterCommand(this IShellNavigator shellNavigator, RoutedUICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute) =>
            shellNavigator.RegisterCommandHandlers(command, executed, canExecute);
    }

    public interface IShellNavigator2 : IShellNavigator, IAppNavigator { }

    public interface INavigationRegistry
    {
        void RefreshNavigation();
    }

    public interface IInternalNavigationService
    {
        void RegisterNavigationItem(InternalNavigationItem item);
    }

    public class NavigationItem
    {
        public string Name { get; set; }

        public string Group { get; set; }

        public string Text { get; set; }

        public ICommand Command { get; set; }

        public Func<bool> IsVisible { get; set; }

        public int Order { get; set; }
    }

    /// <summary>The shell: navigation items, internal navigation, routed commands and opened views, as recorded.</summary>
    public class ShellNavigator : IShellNavigator2, INavigationRegistry, IInternalNavigationService, ICardIndexMenuOperationsRegister
    {
        public List<NavigationItem> NavigationItems { get; } = new List<NavigationItem>();

        public List<InternalNavigationItem> InternalNavigationItems { get; } = new List<InternalNavigationItem>();

        /// <summary>Routed commands with their executed and can-execute handlers.</summary>
        public List<Tuple<ICommand, Delegate, Delegate>> Commands { get; } = new List<Tuple<ICommand, Delegate, Delegate>>();

        public List<KeyValuePair<OpenViewParams, object>> OpenedViews { get; } = new List<KeyValuePair<OpenViewParams, object>>();

        public int RefreshCount { get; private set; }

        public event EventHandler<MenuOperationsNeededEventArgs> MenuOperationsNeeded;

        public void AddNavigationItem(string name, string group, string text, ICommand command, Func<bool> isVisible, int order) =>
            NavigationItems.Add(new NavigationItem { Name = name, Group = group, Text = text, Command = command, IsVisible = isVisible, Order = order });

        public void RegisterCommandHandlers(ICommand command, Delegate executed, Delegate canExecute) =>
            Commands.Add(Tuple.Create<ICommand, Delegate, Delegate>(command, executed, canExecute));

        public void RegisterNavigationItem(InternalNavigationItem item) => InternalNavigationItems.Add(item);

        public void RefreshNavigation() => RefreshCount++;

        public Task ShowViewAsync<T>(Func<T> createView, OpenViewParams parameters)
        {
            OpenedViews.Add(new KeyValuePair<OpenViewParams, object>(parameters, createView()));
            return Task.CompletedTask;
        }
    }
}
