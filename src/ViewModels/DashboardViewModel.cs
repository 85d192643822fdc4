/*
 * Feeds the dashboard from the connect model and the dashboard model. The connect model's events
 * clear the shown data when a connection starts; once a connection succeeds, they keep the host
 * and load its databases. Picking a database then fills the total memory, the tables and both
 * charts, and picking a table fills its two index lists. Database and table work runs on pool
 * threads through RunProcess, which brackets it with OnBeginProcess and OnEndProcess. The view is
 * resolved lazily for the chart and reset calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Models;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;
using GarsaTec.Models;
using TracerX;

namespace GarsaTec.ViewModels
{
    /// <summary>
    /// This class would be used for binding values on the dashboard: the connection, the
    /// databases of the server, and the memory and index figures of the selected database and
    /// table.
    /// </summary>
    public class DashboardViewModel : ViewModelBase, IDashboardViewModel
    {
        #region Data Members

        private readonly IDashboardModel _dashboardModel;

        private readonly IConnectToServerModel _connectToServerModel;

        /// <summary>
        /// This is filled on first use by DashboardView and read only through that property.
        /// </summary>
        private IDashboardView _dashboardView;

        /// <summary>
        /// This is set only by a successful connection. AnalyseDatabase and the table work read its
        /// connection parameters, so a failed connect leaves the last good host in place.
        /// </summary>
        private HostInformation _hostInformation;

        /// <summary>
        /// This text is shown until the connect model reports its first attempt.
        /// </summary>
        private string _serverConnectionStatus = "Not connected";

        /// <summary>
        /// This is the connect button's text. It becomes Change Server after the first successful
        /// connection and is not set back.
        /// </summary>
        private string _connectContent = "Connect";

        private string _totalMemoryOptimizedObjects;

        private Database _memoryOptimizedDatabaseSelected;

        private Table _tableSelected;

        private ObservableCollection<Database> _databases;

        private ObservableCollection<Table> _tables;

        private ObservableCollection<TableHashIndex> _tableHashIndexes;

        private ObservableCollection<TableIndex> _tableIndexes;

        private ICommand _launchConnectToServerCommand;

        private ICommand _refreshCommand;

        private ICommand _requestToNavigate;

        private Logger _log;

        #endregion Data Members

        #region Events

        /// <summary>
        /// This is raised on the worker thread before each RunProcess job.
        /// </summary>
        public event ProcessInformer OnBeginProcess;

        /// <summary>
        /// This is raised on the worker thread after each RunProcess job, even when the job throws.
        /// </summary>
        public event ProcessInformer OnEndProcess;

        #endregion Events

        #region Constructor

        public DashboardViewModel()
        {
            _dashboardModel = MelretroAppContainer.ResolveInstance(typeof(IDashboardModel)) as IDashboardModel;
            _connectToServerModel = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerModel)) as IConnectToServerModel;
            // The container keeps one connect model, so these handlers hear every connection the
            // application makes, including the ones started by Refresh.
            _connectToServerModel.OnConnecting += OnConnecting;
            _connectToServerModel.OnConnectionComplete += OnConnectionComplete;
            _log = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;
        }

        #endregion Constructor

        #region Properties

        public string ServerConnectionStatus
        {
            get { return _serverConnectionStatus; }
            set
            {
                _serverConnectionStatus = value;
                NotifyPropertyChanged("ServerConnectionStatus");
            }
        }

        public string ConnectContent
        {
            get { return _connectContent; }
            set
            {
                _connectContent = value;
                NotifyPropertyChanged("ConnectContent");
            }
        }

        public string TotalMemoryOptimizedObjects
        {
            get { return _totalMemoryOptimizedObjects; }
            set
            {
                _totalMemoryOptimizedObjects = value;
                NotifyPropertyChanged("TotalMemoryOptimizedObjects");
            }
        }

        /// <summary>
        /// Selecting a database analyses its memory off the window's thread.
        /// </summary>
        public Database MemoryOptimizedDatabaseSelected
        {
            get { return _memoryOptimizedDatabaseSelected; }
            set
            {
                _memoryOptimizedDatabaseSelected = value;
                NotifyPropertyChanged("MemoryOptimizedDatabaseSelected");
                // A null selection starts no work, so clearing the selection does not run an
                // analysis.
                if (value != null)
                {
                    RunProcess(() => AnalyseDatabase(value));
                }
            }
        }

        /// <summary>
        /// Selecting a table reads its hash index and index statistics off the window's thread.
        /// </summary>
        public Table TableSelected
        {
            get { return _tableSelected; }
            set
            {
                _tableSelected = value;
                NotifyPropertyChanged("TableSelected");
                // This is read once here, so the job uses the database selected when the table was
                // picked, even if that selection changes before the job runs. The connection
                // parameters, by contrast, are read when the job runs.
                Database database = MemoryOptimizedDatabaseSelected;
                if (value != null && database != null)
                {
                    RunProcess(() =>
                    {
                        // The two index queries run one after the other in the same job, so the
                        // hash list is replaced first.
                        TableHashIndexes = _dashboardModel.CalculateTableIndexHashStatistics(_hostInformation.ConnectionParameters, database, value);
                        TableIndexes = _dashboardModel.CalculateTableIndexStatistics(_hostInformation.ConnectionParameters, database, value);
                    });
                }
            }
        }

        public ObservableCollection<Database> Databases
        {
            get { return _databases; }
            set
            {
                _databases = value;
                NotifyPropertyChanged("Databases");
            }
        }

        public ObservableCollection<Table> Tables
        {
            get { return _tables; }
            set
            {
                _tables = value;
                NotifyPropertyChanged("Tables");
            }
        }

        public ObservableCollection<TableHashIndex> TableHashIndexes
        {
            get { return _tableHashIndexes; }
            set
            {
                _tableHashIndexes = value;
                NotifyPropertyChanged("TableHashIndexes");
            }
        }

        public ObservableCollection<TableIndex> TableIndexes
        {
            get { return _tableIndexes; }
            set
            {
                _tableIndexes = value;
                NotifyPropertyChanged("TableIndexes");
            }
        }

        /// <summary>
        /// The view is resolved on first use, since it resolves this view model while it is being
        /// built.
        /// </summary>
        private IDashboardView DashboardView
        {
            get { return _dashboardView ?? (_dashboardView = MelretroAppContainer.ResolveInstance(typeof(IDashboardView)) as IDashboardView); }
        }

        #endregion Properties

        #region Commands

        public ICommand LaunchConnectToServerCommand
        {
            get
            {
                // The container holds one connect dialog, so each click shows the same window
                // again.
                return _launchConnectToServerCommand ?? (_launchConnectToServerCommand = new RelayCommand(obj =>
                    (MelretroAppContainer.ResolveInstance(typeof(IConnectToServer)) as IConnectToServer).ShowWindow()));
            }
        }

        /// <summary>
        /// Connects again with the last login, which refills the dashboard
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new RelayCommand(obj =>
                    (MelretroAppContainer.ResolveInstance(typeof(IConnectToServerViewModel)) as IConnectToServerViewModel).ReConnect()));
            }
        }

        /// <summary>
        /// Opens the given address in the system browser
        /// </summary>
        public ICommand RequestToNavigate
        {
            // The command parameter is taken as the address, and its ToString result is passed
            // straight to the shell.
            get { return _requestToNavigate ?? (_requestToNavigate = new RelayCommand(obj => Process.Start(obj.ToString()))); }
        }

        #endregion Commands

        #region Private Methods

        private void OnConnecting()
        {
            // This clears everything shown for the last server before the new attempt, including
            // the charts through the view.
            ServerConnectionStatus = "Connecting...";
            TotalMemoryOptimizedObjects = string.Empty;
            Databases = null;
            Tables = null;
            TableHashIndexes = null;
            TableIndexes = null;
            DashboardView.ResetAll();
        }

        /// <summary>
        /// Runs on the connect worker. A server that predates memory-optimized tables is reported
        /// in the message box.
        /// </summary>
        private void OnConnectionComplete(HostInformation hostInformation)
        {
            // On failure only the status changes. The button text and the stored host are left as
            // they were.
            if (hostInformation.Status != ConnectionStatus.Connected)
            {
                ServerConnectionStatus = string.Format("Failed to connect to {0}", hostInformation.HostName);
                return;
            }

            _hostInformation = hostInformation;
            ServerConnectionStatus = string.Format("Connected to {0}", hostInformation.HostName);
            ConnectContent = "Change Server";
            try
            {
                // The list is kept on the host information as well as shown, so both refer to the
                // same collection.
                hostInformation.DatabaseList = _dashboardModel.PopulateDatabases(hostInformation.ConnectionParameters);
                Databases = hostInformation.DatabaseList;
            }
            catch (Exception)
            {
                // The error was logged by the DatabaseException that carried it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Any exception from loading the list leads to this same warning, not only a
                    // DatabaseException. Invoke waits until the modal box is closed, so the
                    // connect worker stays blocked until the user dismisses it.
                    IMelretroMessageBox messageBox = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
                    messageBox.ShowWindow(string.Format("The server {0} does not support memory-optimized tables.", hostInformation.HostName), MelretroMessageBoxIcon.Warning);
                });
            }
        }

        /// <summary>
        /// Total memory, the tables, and the two charts of the selected database
        /// </summary>
        private void AnalyseDatabase(Database database)
        {
            // The host is read once, so every query of this analysis uses the same login, even if
            // a new connection completes meanwhile.
            ConnectionInfo host = _hostInformation.ConnectionParameters;
            // Both index lists are cleared first, since they belong to a table of the previously
            // selected database.
            TableHashIndexes = null;
            TableIndexes = null;
            TotalMemoryOptimizedObjects = _dashboardModel.CalculateTotalMemoryConsumption(host, database);
            Tables = _dashboardModel.CalculateTableMemoryConsumption(host, database);
            // This is computed once and handed both to its own chart and to the server memory
            // calculation, which builds on it.
            DatabaseMemoryOptimized databaseMemoryOptimized = _dashboardModel.CalculateDatabaseMemoryOptimization(host, database);
            DashboardView.UpdateDatabaseMemoryOptimization(databaseMemoryOptimized);
            DashboardView.UpdateServerMemoryUsage(_dashboardModel.CalculateServerMemoryUsage(host, database, databaseMemoryOptimized));
        }

        /// <summary>
        /// Runs the work off the window's thread, between OnBeginProcess and OnEndProcess
        /// </summary>
        private void RunProcess(Action work)
        {
            // Jobs are not queued: selecting again before one ends starts another, and whichever
            // finishes last sets the shown values.
            Task.Run(() =>
            {
                OnBeginProcess?.Invoke();
                try
                {
                    work();
                }
                catch (Exception exception)
                {
                    // Errors are only logged here. The view keeps whatever the job had set before
                    // it failed.
                    _log.Error(exception.Message, exception.StackTrace);
                }
                finally
                {
                    // This runs even after a failure, so every OnBeginProcess is followed by one
                    // OnEndProcess.
                    OnEndProcess?.Invoke();
                }
            });
        }

        #endregion Private Methods
    }
}
