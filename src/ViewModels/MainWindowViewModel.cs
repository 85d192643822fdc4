/*
 * Drives the main window's bindings without touching the window directly: the commands forward to
 * an IMainWindowView taken from MelretroAppContainer, and the property setters raise change
 * notifications for the bound flags and image path. The constructor subscribes to the notification
 * routine, and each update it raises goes through OnUpdateReceived, which may mark one of three
 * page tabs and have that page reload. Commands are built on first read and the window is fetched
 * on first command use, so building this view model needs only the notification routine.
 */
using System.Windows;
using System.Windows.Input;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Models;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;
using GarsaTec.Models;

namespace GarsaTec.ViewModels
{
    /// <summary>
    /// This class would be used for binding values on the main window: the tab and window
    /// commands, and the notification flags of the three page tabs.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IMainWindowViewModel
    {
        #region Data Members

        /// <summary>
        /// Cached window, which stays null until a command first reads MainWindowView.
        /// </summary>
        private IMainWindowView _mainWindowView;

        /// <summary>
        /// Within this class the three tab flags are only ever set to true, and only by
        /// OnUpdateReceived.
        /// </summary>
        private bool _levelUpNotification;

        private bool _resourcesNotification;

        private bool _moreFreeToolsNotification;

        /// <summary>
        /// This path is shown until the maximize command first runs; after that the field holds
        /// whatever path MaximizeWindow returned.
        /// </summary>
        private string _maxButtonImagePath = "../Assets/Maximize-Melretro.png";

        /// <summary>
        /// Each command field is filled on first read and then reused, so a binding that reads the
        /// property twice gets the same instance.
        /// </summary>
        private ICommand _dashBoardCommand;

        private ICommand _levelUpCommand;

        private ICommand _resourcesCommand;

        private ICommand _moreFreeToolsCommand;

        private ICommand _minimizeCommand;

        private ICommand _maximizeCommand;

        private ICommand _exitCommand;

        #endregion Data Members

        #region Constructor

        public MainWindowViewModel()
        {
            INotificationRoutine notificationRoutine = MelretroAppContainer.ResolveInstance(typeof(INotificationRoutine)) as INotificationRoutine;
            // The routine's event now holds a reference to this view model, which keeps it
            // reachable and receiving updates for as long as the routine lives; nothing here
            // unsubscribes.
            notificationRoutine.OnUpdateReceived += OnUpdateReceived;
        }

        #endregion Constructor

        #region Properties

        public bool LevelUpNotification
        {
            get { return _levelUpNotification; }
            set
            {
                _levelUpNotification = value;
                // These setters raise the change even when the value is unchanged, so a bound view
                // refreshes on every set.
                NotifyPropertyChanged("LevelUpNotification");
            }
        }

        public bool ResourcesNotification
        {
            get { return _resourcesNotification; }
            set
            {
                _resourcesNotification = value;
                NotifyPropertyChanged("ResourcesNotification");
            }
        }

        public bool MoreFreeToolsNotification
        {
            get { return _moreFreeToolsNotification; }
            set
            {
                _moreFreeToolsNotification = value;
                NotifyPropertyChanged("MoreFreeToolsNotification");
            }
        }

        public string MaxButtonImagePath
        {
            get { return _maxButtonImagePath; }
            set
            {
                _maxButtonImagePath = value;
                NotifyPropertyChanged("MaxButtonImagePath");
            }
        }

        /// <summary>
        /// The window is resolved on first use, never in the constructor, since the window
        /// resolves this view model while it is being built.
        /// </summary>
        private IMainWindowView MainWindowView
        {
            // If the container gives back nothing usable, the field stays null and the lookup is
            // tried again on the next read.
            get { return _mainWindowView ?? (_mainWindowView = MelretroAppContainer.ResolveInstance(typeof(IMainWindowView)) as IMainWindowView); }
        }

        #endregion Properties

        #region Commands

        public ICommand DashBoardCommand
        {
            // The command parameter is ignored, and the tab to show is fixed per command.
            get { return _dashBoardCommand ?? (_dashBoardCommand = new RelayCommand(obj => MainWindowView.ShowTab(MainTabs.Dashboard))); }
        }

        public ICommand LevelUpCommand
        {
            get { return _levelUpCommand ?? (_levelUpCommand = new RelayCommand(obj => MainWindowView.ShowTab(MainTabs.LevelUp))); }
        }

        public ICommand ResourcesCommand
        {
            get { return _resourcesCommand ?? (_resourcesCommand = new RelayCommand(obj => MainWindowView.ShowTab(MainTabs.Resources))); }
        }

        public ICommand MoreFreeToolsCommand
        {
            get { return _moreFreeToolsCommand ?? (_moreFreeToolsCommand = new RelayCommand(obj => MainWindowView.ShowTab(MainTabs.MoreFreeTools))); }
        }

        public ICommand MinimizeCommand
        {
            get { return _minimizeCommand ?? (_minimizeCommand = new RelayCommand(obj => MainWindowView.MinimizeWindow())); }
        }

        public ICommand MaximizeCommand
        {
            // Assigning through the property rather than the field raises the change, so the
            // maximize button's image follows the path the window returns.
            get { return _maximizeCommand ?? (_maximizeCommand = new RelayCommand(obj => MaxButtonImagePath = MainWindowView.MaximizeWindow(false))); }
        }

        public ICommand ExitCommand
        {
            get { return _exitCommand ?? (_exitCommand = new RelayCommand(obj => MainWindowView.ExitWindow())); }
        }

        #endregion Commands

        #region Private Methods

        /// <summary>
        /// New content, unless it is the first look at the page, turns on the tab's flag and
        /// reloads the tab's page. It arrives from a worker thread, so the page is reloaded on the
        /// window's thread.
        /// </summary>
        private void OnUpdateReceived(bool showNotification, bool isFirstRun, MainTabs notifyTo)
        {
            if (!showNotification || isFirstRun)
            {
                return;
            }

            INotifyReloadPage page = null;
            // Any other tab, such as Dashboard, leaves page null, so its update sets no flag and
            // reloads nothing.
            switch (notifyTo)
            {
                case MainTabs.LevelUp:
                    LevelUpNotification = true;
                    // If the resolved view does not implement INotifyReloadPage, the as-cast gives
                    // null: the flag is still set but no reload follows.
                    page = MelretroAppContainer.ResolveInstance(typeof(ILevelUpView)) as INotifyReloadPage;
                    break;
                case MainTabs.Resources:
                    ResourcesNotification = true;
                    page = MelretroAppContainer.ResolveInstance(typeof(IResourcesView)) as INotifyReloadPage;
                    break;
                case MainTabs.MoreFreeTools:
                    MoreFreeToolsNotification = true;
                    page = MelretroAppContainer.ResolveInstance(typeof(IMoreFreeToolsView)) as INotifyReloadPage;
                    break;
            }

            if (page != null)
            {
                // Invoke blocks the calling thread until ReloadPage has finished on the window's
                // thread.
                Application.Current.Dispatcher.Invoke(() => page.ReloadPage());
            }
        }

        #endregion Private Methods
    }
}
