using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// This class would be used for binding values on
    /// connect to server
    /// </summary>
    public class ConnectToServerViewModel : ViewModelBase, IConnectToServerViewModel
    {
        #region Data Members

        private string _hostNameSelected;

        private ObservableCollection<string> _hostNames;

        private IConnectToServer _connectToServerHandler;

        private ICommand _connectCommand;

        private ICommand _cancelCommand;

        private string _userName;

        private string _password;

        private string _initialText;

        private bool _isRemember;

        private bool _bConnect;

        private readonly IConnectToServerModel _connectToServerModel;

        private AsyncRelayCommand _loadHostAsyncHandle;

        private List<string> _computerNames;
        private Logger _log;
        private string _enteredHostName;

        private string _authenticationTypeSelected;
        private List<string> _authenticationTypes;
        private string LocalhostUserInfo = string.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);

        //for holding the previous user , when user toggles between SQL Server Authentication and its reverse
        private string _previousUser;

        // Settings that keep a remembered login (never its password)
        private const string RememberedHostNameKey = "RememberedHostName";
        private const string RememberedAuthenticationTypeKey = "RememberedAuthenticationType";
        private const string RememberedUserNameKey = "RememberedUserName";

        #endregion Data Members

        #region Constructor

        public ConnectToServerViewModel()
        {
            // Model
            _connectToServerModel = MelretroAppContainer.ResolveInstance(typeof (IConnectToServerModel)) as IConnectToServerModel;

            // The launch handler decides whether to show the dialog or connect straight away. The
            // dispose handler stops the host name load.
            MelretroAppContainer appContainer = MelretroAppContainer.ResolveInstance(typeof(MelretroAppContainer)) as MelretroAppContainer;
            appContainer.OnNotifyToLaunch += AppOnNotifyToLaunch;

            _log = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;


            //Dispose Handler 
            appContainer.OnDispose += ExecuteDispose;

            // Index 1 is SQL Server Authentication and is the default. Other code matches these
            // entries by the substrings "Windows" and "SQL", so renaming them changes behaviour.
            _authenticationTypes = new List<string>() { "Windows Authentication", "SQL Server Authentication" };
            // This is set through the property so the user swap in the setter runs. UserName is
            // still null here, so it stays null.
            AuthenticationTypeSelected = _authenticationTypes[1];

            //For loading the host names
            LoadHostNames();

            // A remembered login is taken back after the load has set its prompt, so the prompt is
            // cleared by the remembered host.
            string rememberedHostName = Utility.ReadFromConfig(RememberedHostNameKey);
            if (!string.IsNullOrEmpty(rememberedHostName))
            {
                AuthenticationTypeSelected = Utility.ReadFromConfig(RememberedAuthenticationTypeKey);
                UserName = Utility.ReadFromConfig(RememberedUserNameKey);
                EnteredHostName = rememberedHostName;
                IsRemember = true;
            }
        }

        #endregion Constructor
        #region Properties
        
        /// <summary>
        /// For Holding Host Names
        /// </summary>
        public ObservableCollection<string> HostNames
        {
            get { return _hostNames; }
            set
            {
                _hostNames = value;
                NotifyPropertyChanged("HostNames");
            }
        }
        /// <summary>
        /// For holding selected Host Name
        /// </summary>
        public string HostNameSelected
        {
            get { return _hostNameSelected; }
            set
            {
                _hostNameSelected = value;

                // Picking or typing a host clears the "Loading..." or " Select Server" prompt.
                InitialText = string.Empty;
                NotifyPropertyChanged("HostNameSelected");
            }
        }
        /// <summary>
        /// For holding Host Name typed
        /// </summary>
        public string EnteredHostName
        {
            get { return _enteredHostName; }
            set
            {
                _enteredHostName = value;
                InitialText = string.Empty;
                NotifyPropertyChanged("EnteredHostName");
            }
        }      

        /// <summary>
        /// For holding whether Remember is checked or not
        /// </summary>
        public bool IsRemember
        {
            get { return _isRemember; }
            set
            {
                _isRemember = value;
                NotifyPropertyChanged("IsRemember");
            }
        }
        /// <summary>
        /// For holding User Name Entered
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                NotifyPropertyChanged("UserName");
            }
        }
        /// <summary>
        /// For holding Password Entered
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                NotifyPropertyChanged("Password");
            }
        }
        /// <summary>
        /// For holding Authentication Modes (Windows/SQL Server)
        /// </summary>
        public string AuthenticationTypeSelected
        {
            get { return _authenticationTypeSelected; }
            set
            {
                _authenticationTypeSelected = value;
                NotifyPropertyChanged("AuthenticationTypeSelected");

                //based on authentication type, 
                if (_authenticationTypeSelected.Contains("Windows"))
                {
                    _previousUser = UserName;
                    UserName = LocalhostUserInfo;
                    Password = string.Empty;                    
                }
                else
                {
                    UserName = _previousUser;
                }
            }
        }
        /// <summary>
        /// For holding Authentication Types
        /// </summary>
        public List<string> AuthenticationTypes
        {
            get { return _authenticationTypes; }
        }
        /// <summary>
        /// For holding initial Text for while is Loading
        /// </summary>
        public string InitialText
        {
            get { return _initialText; }
            set
            {
                _initialText = value;
                NotifyPropertyChanged("InitialText");
            }
        }
        #endregion Properties
        #region Commands

        /// <summary>
        /// For Cancel Command
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelWindow)); }
        }
        
        /// <summary>
        /// For handling Connect Command
        /// </summary>
        public ICommand ConnectCommand
        {
            // Created on first use. ConnectMachine runs on the worker thread, while
            // ConnectCompleted and OnConnectFailure run after it finishes.
            get { return _connectCommand ?? (_connectCommand = new AsyncRelayCommand(ConnectMachine, CanConnectMachine, ConnectCompleted,OnConnectFailure)); }
        }

        /// <summary>
        /// Handler for Connect Machine Failure
        /// </summary>
        /// <param name="obj">Exception Object</param>
        private void OnConnectFailure(Exception obj)
        {
            // After a failure the error is logged and shown, and the dialog hidden by
            // ConnectMachine is shown again.
            _log.Error(obj.Message,obj.StackTrace,obj);
            var messageBox = MelretroAppContainer.ResolveInstance(typeof (IMelretroMessageBox)) as IMelretroMessageBox;

            if (messageBox != null)
            {
                messageBox.ShowWindow(obj.Message, MelretroMessageBoxIcon.Error);
            }

            _connectToServerHandler.ShowWindow();
        }

        /// <summary>
        /// Re Connect Command to be called from Application Level
        /// </summary>
        public void ReConnect()
        {
            // This bypasses CanExecute. While a connect is still running, RunWorkerAsync throws.
            ConnectCommand.Execute(null);
        }
        #endregion Commands

       
        #region Private Methods
        
        /// <summary>
        /// Checks whether user can connect to server or not
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanConnectMachine(object obj)
        {
            bool bEnable = false;
            // SQL mode needs a valid host, with user name and password either both blank or both
            // filled. One without the other disables Connect.
            if (AuthenticationTypeSelected.Contains("SQL"))
            {
                //Check for IP and Host
                bEnable = !string.IsNullOrEmpty(EnteredHostName) && !string.IsNullOrWhiteSpace(EnteredHostName) && IsValidIPAddressFormat(EnteredHostName)
                         && ((string.IsNullOrEmpty(UserName) && string.IsNullOrWhiteSpace(UserName) &&
                              string.IsNullOrEmpty(Password) && string.IsNullOrWhiteSpace(Password))
                             || (!string.IsNullOrEmpty(UserName) && !string.IsNullOrWhiteSpace(UserName) &&
                                 !string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password)));
            }
            else
            {
                //Check for IP and Host
                bEnable = !string.IsNullOrEmpty(EnteredHostName) && !string.IsNullOrWhiteSpace(EnteredHostName) && IsValidIPAddressFormat(EnteredHostName);
            }
            return bEnable;
        }

        /// <summary>
        /// For checking the IP address format (host names without dots, like localhost, pass)
        /// </summary>
        /// <param name="enteredHostName"></param>
        /// <returns></returns>
        private bool IsValidIPAddressFormat(string enteredHostName)
        {
            bool bValid = false;
            if (enteredHostName.Contains("."))
            {
                var sqlServerInstance = enteredHostName.Split('\\');
                var server = sqlServerInstance[0].Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries);

                if (server.Length == 4)
                {
                    foreach (string s in server)
                    {
                        int value = 0;
                        if (int.TryParse(s, out value))
                        {
                            if (value <= 255)
                            {
                                bValid = true;
                            }
                            else
                            {
                                bValid = false;
                                break;
                            }
                        }
                        else
                        {
                            bValid = false;
                            break;
                        }
                    }
                }                
            }
            else
            {
                bValid = true;
            }

            return bValid;
        }

        /// <summary>
        /// Cancelling Connect Window
        /// </summary>
        /// <param name="obj"></param>
        private void CancelWindow(object obj)
        {
            // The handler is resolved from the container on first use. ConnectMachine and
            // AppOnNotifyToLaunch do the same.
            if (_connectToServerHandler == null)
            {
                _connectToServerHandler = MelretroAppContainer.ResolveInstance(typeof(IConnectToServer)) as IConnectToServer;
            }

            _connectToServerHandler.HideWindow();
        }

        /// <summary>
        /// For connecting to machine
        /// </summary>
        /// <param name="obj"></param>
        private void ConnectMachine(object obj)
        {
            if (_connectToServerHandler == null)
            {
                _connectToServerHandler = MelretroAppContainer.ResolveInstance(typeof (IConnectToServer)) as IConnectToServer;
            }
            
            // The dialog is hidden before connecting. ConnectCompleted or OnConnectFailure shows
            // it again when the connect does not succeed.
            _connectToServerHandler.HideWindow();

            // This is reset so ConnectCompleted reads the result of this attempt and not an
            // earlier one.
            _bConnect = false;

            // The host-only overload is used whenever either credential is empty. In Windows mode
            // the password was cleared, so this is the usual path there.
            if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
            {
                _bConnect = _connectToServerModel.Connect(UserName, Password, EnteredHostName,
                                                          AuthenticationTypeSelected.Contains("SQL")
                                                              ? AuthenticationType.SQLServer
                                                              : AuthenticationType.Windows);
            }
            else
            {
                _bConnect = _connectToServerModel.Connect(EnteredHostName, AuthenticationTypeSelected.Contains("SQL")
                    ? AuthenticationType.SQLServer
                    : AuthenticationType.Windows);
            }           

            if (_bConnect)
            {
                RememberLogin();
            }
        }

        /// <summary>
        /// With Remember checked, the host, authentication type and user name of a successful
        /// connect are kept in the settings; without it they are removed. The password never is.
        /// </summary>
        private void RememberLogin()
        {
            Utility.WriteToConfig(RememberedHostNameKey, IsRemember ? EnteredHostName : string.Empty);
            Utility.WriteToConfig(RememberedAuthenticationTypeKey, IsRemember ? AuthenticationTypeSelected : string.Empty);
            Utility.WriteToConfig(RememberedUserNameKey, IsRemember ? UserName : string.Empty);
        }

        /// <summary>
        /// For running operation after connect to machine Completes
        /// </summary>
        /// <param name="obj"></param>
        private void ConnectCompleted(object obj)
        {
            // Only a failed connect reopens the dialog. Nothing is done here on success.
            if (!_bConnect)
            {
                _connectCommand.CanExecute(null);
                _connectToServerHandler.ShowWindow();
            }
        }
        #endregion Private Methods

       
        #region Private Methods

        private void LoadHostNames()
        {
            InitialText = "Loading...";
            // This has no canExecute and runs once, from the constructor.
            _loadHostAsyncHandle = new AsyncRelayCommand(RunTaskAsync, null,LoadHostNameCompleted,OnException);
            _loadHostAsyncHandle.Execute(null);
        }

        private void LoadHostNameCompleted(object obj)
        {
            // " Select Server", leading space included, replaces the prompt only if no host was
            // picked or typed during the load.
            if (string.IsNullOrEmpty(HostNameSelected) && string.IsNullOrEmpty(EnteredHostName))
            {
                InitialText = " Select Server";
            }
            // _computerNames was filled on the worker thread and is read here after it finished.
            HostNames = new ObservableCollection<string>(_computerNames);
        }

        /// <summary>
        /// A failed load is only logged. HostNames stays null and the prompt stays "Loading...".
        /// </summary>
        private void OnException(Exception obj)
        {
            _log.Error(obj.Message, obj.StackTrace, obj);
        }

        private void RunTaskAsync(object obj)
        {
            _computerNames = _connectToServerModel.PullHostNames();           
        }

        private void AppOnNotifyToLaunch(bool isFirstRun)
        {
            //Check whether _connectToServerHandler is null
            if (_connectToServerHandler == null)
            {
                _connectToServerHandler = MelretroAppContainer.ResolveInstance(typeof (IConnectToServer)) as IConnectToServer;
            }

            // The dialog is shown on first run or when a login other than the current Windows
            // account is set. Otherwise it connects straight away, which is also the path with no
            // user name, as after construction.
            if ((isFirstRun) || (!string.IsNullOrEmpty(UserName) && !string.IsNullOrWhiteSpace(UserName) && UserName != LocalhostUserInfo))
            {
                _connectToServerHandler.ShowWindow();
            }
            else
            {
                // The prompt is cleared only while it still reads "Loading...", so " Select
                // Server" is kept.
                if (InitialText == "Loading...")
                {
                    InitialText = string.Empty;
                }
                ConnectCommand.Execute(null);
            }
        }

        /// <summary>
        /// Dispose handler to clean up all Async Commands in this View model
        /// </summary>
        private void ExecuteDispose()
        {
            // Cancel acts only while the host name load is still running.
            if (_loadHostAsyncHandle != null)
            {
                _loadHostAsyncHandle.Cancel();
            }
        }

        #endregion Private Methods
    }
}
