// Stand-in for the host ERP shell's card index and its plug-ins (Sage.PL.Common card index, module helpers,
// HTML preview, registration policy, lifetime, help): plug-ins are recorded as named registrations. Not the real shell.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sage.PL.Common.Business.Interfaces.HtmlPreview.Repositories;
using Sage.PL.Common.Interfaces.CardIndex;
using Unity;
using Unity.Lifetime;

namespace Sage.PL.Common.Interfaces.CardIndex
{
    public interface ICardIndexGrid
    {
        int SelectedRowsCount { get; }

        int TotalRowsCount { get; }

        void UseSelectedRows(Action<int, IEnumerable<object>> action);

        void ClearSelection();

        void Refresh();

        void SelectAll();

        void ReverseSelection();
    }

    public interface IExport
    {
        void ExportGridDataToExcel(string title, bool exportSelectedRowsOnly);
    }

    public interface ICardIndexPlugin<T> { }

    public class MenuOperationsNeededEventArgs : EventArgs { }

    public interface ICardIndexMenuOperationsRegister
    {
        event EventHandler<MenuOperationsNeededEventArgs> MenuOperationsNeeded;
    }

    /// <summary>What the card index hands to a command: its current row and the interfaces it offers.</summary>
    public class CardIndexCommandParam
    {
        private readonly object[] _interfaces;

        public CardIndexCommandParam(object currentItem, int? currentItemId, params object[] interfaces)
        {
            CurrentItem = currentItem;
            CurrentItemId = currentItemId;
            _interfaces = interfaces;
        }

        public object CurrentItem { get; }

        public int? CurrentItemId { get; }

        public T GetInterface<T>() where T : class => _interfaces.OfType<T>().FirstOrDefault();
    }
}

namespace Sage.PL.Common.Module.Helpers
{
    /// <summary>A command or side bar plug-in of a card index, as registered.</summary>
    public class CardIndexPluginRegistration
    {
        public Type RowType { get; set; }

        public string Text { get; set; }

        public string RootName { get; set; }

        public ICommand Command { get; set; }

        public Func<bool> IsVisibleOnToolbar { get; set; }

        public Func<bool> IsVisibleInMenu { get; set; }
    }

    public static class MethodExtensionForSideBarsPluginsRegistration
    {
        public static void RegisterFiltersSideBar<T>(this IUnityContainer container, bool isVisible) =>
            Register(container, new CardIndexPluginRegistration { RowType = typeof(T), Text = "Filtry" }, "Filtry");

        public static void RegisterKindsSideBarKSeF<T, TKind>(this IUnityContainer container) =>
            Register(container, new CardIndexPluginRegistration { RowType = typeof(T), Text = "Rodzaje " + typeof(TKind).Name }, typeof(TKind).Name);

        public static void RegisterCommandPlugin<T>(this IUnityContainer container, string text, string icon, RoutedUICommand command,
            Func<bool> isVisibleOnToolbar = null, Func<bool> isVisibleInMenu = null, params InputGesture[] gestures) =>
            Register(container, new CardIndexPluginRegistration { RowType = typeof(T), Text = text, Command = command, IsVisibleOnToolbar = isVisibleOnToolbar, IsVisibleInMenu = isVisibleInMenu }, command.Name);

        public static void RegisterCommandPluginWithToggleButton<T>(this IUnityContainer container, string text, string icon, string rootName,
            HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, RoutedUICommand command, Func<bool> isVisibleOnToolbar, params InputGesture[] gestures) =>
            Register(container, new CardIndexPluginRegistration { RowType = typeof(T), Text = text, RootName = rootName, Command = command, IsVisibleOnToolbar = isVisibleOnToolbar }, command.Name);

        private static void Register(IUnityContainer container, CardIndexPluginRegistration plugin, string name) =>
            container.RegisterInstance($"{plugin.RowType.Name}.{name}", plugin);
    }
}

namespace Sage.PL.Common.Application
{
    public static class CommonRegistration
    {
        public static IUnityContainer RegisterTypeWithOurPolicy<TFrom, TTo>(this IUnityContainer container, ITypeLifetimeManager lifetimeManager = null) where TTo : TFrom =>
            container.RegisterType<TFrom, TTo>(lifetimeManager ?? new TransientLifetimeManager());

        public static IUnityContainer RegisterTypeWithOurPolicy<TFrom, TTo>(this IUnityContainer container, string name, ITypeLifetimeManager lifetimeManager) where TTo : TFrom =>
            container.RegisterType<TFrom, TTo>(name, lifetimeManager);
    }
}

namespace Sage.PL.Common.Application.LifetimeManagement
{
    /// <summary>Holds instances that live until the mediator unloads them.</summary>
    public abstract class LifetimeControlMediator
    {
        public List<object> Instances { get; } = new List<object>();

        protected void UnloadCurrentInstances()
        {
            foreach (var instance in Instances.OfType<IDisposable>())
            {
                instance.Dispose();
            }
            Instances.Clear();
        }
    }
}

namespace Sage.PL.Common.Business.Interfaces.HtmlPreview.Repositories
{
    /// <summary>Gives the preview the document behind a card index row.</summary>
    public interface IHtmlApplicationDataRepository
    {
        string GetApplicationData(object row);
    }
}

namespace Sage.PL.Common.Business.ViewLayer.HtmlPreview
{
    using Sage.PL.Common.Module.Helpers;

    /// <summary>The preview panel: shows the document that the repository registered under the panel's root name gives for the current row.</summary>
    public static class HtmlPreviewCommandHelper
    {
        public static List<string> Shown { get; } = new List<string>();

        public static void CanExecute<T>(CanExecuteRoutedEventArgs e, IUnityContainer container) =>
            e.CanExecute = (e.Parameter as CardIndexCommandParam)?.CurrentItem is T;

        public static void Execute<T>(ExecutedRoutedEventArgs e, IUnityContainer container)
        {
            var rootName = container.ResolveAll<CardIndexPluginRegistration>().First(p => p.RowType == typeof(T) && p.RootName != null).RootName;
            Shown.Add(container.Resolve<IHtmlApplicationDataRepository>(rootName).GetApplicationData((e.Parameter as CardIndexCommandParam)?.CurrentItem));
            e.Handled = true;
        }
    }
}

namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    public static class HelpProvider
    {
        public static string ModuleCode { get; set; }

        public static List<string> ShownTopics { get; } = new List<string>();

        public static void ShowHelpTopic(string topic) => ShownTopics.Add($"{ModuleCode}:{topic}");
    }
}
