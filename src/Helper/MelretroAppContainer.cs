using System;
using System.Collections.Generic;
using GarsaTec.Interfaces.Models;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;
using GarsaTec.Models;
using GarsaTec.ViewModels;
using TracerX;

namespace GarsaTec.Helper
{
    /// <summary>
    /// Delegate to be invoked when the application is ready to launch
    /// </summary>
    /// <param name="isFirstRun">true when no login has been remembered</param>
    public delegate void NotifyToLaunch(bool isFirstRun);

    /// <summary>
    /// Delegate to be invoked when the application is closing
    /// </summary>
    public delegate void NotifyToDispose();

    /// <summary>
    /// Maps each interface to one class. The instance is created on the first resolve and then
    /// kept, so every caller shares it. The container resolves itself.
    /// </summary>
    public class MelretroAppContainer
    {
        #region Data Members

        private static readonly object _syncRoot = new object();
        private static readonly Dictionary<Type, Func<object>> _registrations = new Dictionary<Type, Func<object>>();
        private static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        #endregion Data Members

        #region Events

        public event NotifyToLaunch OnNotifyToLaunch;

        public event NotifyToDispose OnDispose;

        #endregion Events

        #region Public Methods

        /// <summary>
        /// Registers every class of the application. The views are created through lambdas, so
        /// nothing of WPF is loaded until a view is resolved.
        /// </summary>
        public static void RegisterTypes()
        {
            Register(typeof(MelretroAppContainer), () => new MelretroAppContainer());
            Register(typeof(Logger), () => Logger.GetLogger("GarsaTec"));

            // Models
            Register(typeof(IConnectToServerModel), () => new ConnectToServerModel());
            Register(typeof(IDashboardModel), () => new DashboardModel());
            Register(typeof(INotificationRoutine), () => new NotificationRoutine());

            // View models
            Register(typeof(IConnectToServerViewModel), () => new ConnectToServerViewModel());
            Register(typeof(IMainWindowViewModel), () => new MainWindowViewModel());
            Register(typeof(IDashboardViewModel), () => new DashboardViewModel());
            Register(typeof(IMelretroMessageBoxViewModel), () => new MelretroMessageBoxViewModel());

            // Views
            Register(typeof(IMainWindowView), () => new MainWindow());
            Register(typeof(IDashboardView), () => new Dashboard());
            Register(typeof(ILevelUpView), () => new LevelUp());
            Register(typeof(IResourcesView), () => new Resources());
            Register(typeof(IMoreFreeToolsView), () => new MoreFreeTools());
            Register(typeof(IConnectToServer), () => new ConnectToServer());
            Register(typeof(IMelretroMessageBox), () => new MelretroMessageBox());
        }

        /// <summary>
        /// Maps a type to the method that creates its instance
        /// </summary>
        public static void Register(Type type, Func<object> create)
        {
            lock (_syncRoot)
            {
                _registrations[type] = create;
            }
        }

        /// <summary>
        /// Gets the instance of a registered type, creating it on first use. An unregistered type
        /// gives null.
        /// </summary>
        public static object ResolveInstance(Type type)
        {
            lock (_syncRoot)
            {
                object instance;
                if (!_instances.TryGetValue(type, out instance))
                {
                    Func<object> create;
                    if (!_registrations.TryGetValue(type, out create))
                    {
                        return null;
                    }
                    instance = create();
                    _instances[type] = instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// Tells the listeners that the application can launch
        /// </summary>
        public void NotifyLaunch(bool isFirstRun)
        {
            OnNotifyToLaunch?.Invoke(isFirstRun);
        }

        /// <summary>
        /// Tells the listeners that the application is closing
        /// </summary>
        public void NotifyDispose()
        {
            OnDispose?.Invoke();
        }

        #endregion Public Methods
    }
}
