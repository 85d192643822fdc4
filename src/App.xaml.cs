using System;
using System.Threading.Tasks;
using System.Windows;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Models;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;
using GarsaTec.Models;

namespace GarsaTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Protected Methods

        /// <summary>
        /// Runs one instance only: a second start brings the first window to the front and ends.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (!SingleInstance.Start())
            {
                SingleInstance.ShowFirstInstance();
                Shutdown();
                return;
            }

            base.OnStartup(e);
            MelretroAppContainer.RegisterTypes();

            IMainWindowView mainWindow = MelretroAppContainer.ResolveInstance(typeof(IMainWindowView)) as IMainWindowView;
            mainWindow.ShowWindow();

            // The connect view model takes back a remembered login when it is built. Without a
            // remembered host the connect dialog is shown.
            IConnectToServerViewModel connectToServerViewModel = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerViewModel)) as IConnectToServerViewModel;
            MelretroAppContainer appContainer = MelretroAppContainer.ResolveInstance(typeof(MelretroAppContainer)) as MelretroAppContainer;
            appContainer.NotifyLaunch(string.IsNullOrEmpty(connectToServerViewModel.EnteredHostName));

            // The routine keeps the page it checks in its fields, so the keys are checked one
            // after the other.
            INotificationRoutine notificationRoutine = MelretroAppContainer.ResolveInstance(typeof(INotificationRoutine)) as INotificationRoutine;
            Task.Run(() =>
            {
                foreach (DynamicServerPageKeysEnum key in Enum.GetValues(typeof(DynamicServerPageKeysEnum)))
                {
                    notificationRoutine.CheckServerDataStatus(key);
                }
            });
        }

        protected override void OnExit(ExitEventArgs e)
        {
            MelretroAppContainer appContainer = MelretroAppContainer.ResolveInstance(typeof(MelretroAppContainer)) as MelretroAppContainer;
            if (appContainer != null)
            {
                appContainer.NotifyDispose();
                SingleInstance.Stop();
            }
            base.OnExit(e);
        }

        #endregion Protected Methods
    }
}
