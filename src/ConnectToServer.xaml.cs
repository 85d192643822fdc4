using System.ComponentModel;
using System.Windows;
using GarsaTec.Helper;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;

namespace GarsaTec
{
    /// <summary>
    /// Interaction logic for ConnectToServer.xaml
    /// </summary>
    public partial class ConnectToServer : Window, IConnectToServer
    {
        private readonly IConnectToServerViewModel _connectToServerViewModel;
        private bool _isClosing;

        public ConnectToServer()
        {
            InitializeComponent();
            _connectToServerViewModel = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerViewModel)) as IConnectToServerViewModel;
            DataContext = _connectToServerViewModel;
        }

        /// <summary>
        /// The view model calls these from a worker thread, so each runs on the window's own thread.
        /// </summary>
        public void ShowWindow()
        {
            Dispatcher.Invoke(() =>
            {
                Show();
                Activate();
            });
        }

        public void HideWindow()
        {
            Dispatcher.Invoke(Hide);
        }

        public void CloseWindow()
        {
            Dispatcher.Invoke(() =>
            {
                _isClosing = true;
                Close();
            });
        }

        /// <summary>
        /// The container keeps one dialog, so closing it with the title bar only hides it, as
        /// Cancel does.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_isClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// A PasswordBox can't be bound, so its text is handed to the view model here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _connectToServerViewModel.Password = passwordBox.Password;
        }
    }
}
