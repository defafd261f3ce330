// Stand-in for Prism (Prism.Core, Prism.Unity): only the members this module calls. Prism is not served on NuGet here.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>Command running the given action.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute) => _execute = execute;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry { }

    public interface IContainerProvider { }

    /// <summary>The registry and provider that Prism hands to the modules, over the host's Unity container.</summary>
    public class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        public UnityContainerExtension(Unity.IUnityContainer instance) => Instance = instance;

        public Unity.IUnityContainer Instance { get; }
    }
}

namespace Prism.Modularity
{
    using Prism.Ioc;

    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }

        public bool OnDemand { get; set; }
    }
}
