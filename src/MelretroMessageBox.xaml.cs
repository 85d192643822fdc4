using System.ComponentModel;
using System.Windows;
using GarsaTec.Helper;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;
using GarsaTec.Models;

namespace GarsaTec
{
    /// <summary>
    /// Interaction logic for MelretroMessageBox.xaml
    /// </summary>
    public partial class MelretroMessageBox : Window, IMelretroMessageBox
    {
        private readonly IMelretroMessageBoxViewModel _messageBoxViewModel;
        private bool _isClosing;

        public MelretroMessageBox()
        {
            InitializeComponent();
            _messageBoxViewModel = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBoxViewModel)) as IMelretroMessageBoxViewModel;
            DataContext = _messageBoxViewModel;
        }

        /// <summary>
        /// Shows the message modally on the window's own thread; hiding the box ends it.
        /// </summary>
        public void ShowWindow(string message, MelretroMessageBoxIcon icon)
        {
            Dispatcher.Invoke(() =>
            {
                _messageBoxViewModel.Message = message;
                _messageBoxViewModel.IconPath = string.Format("../Assets/{0}-Icon.png", icon);
                ShowDialog();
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
        /// The container keeps one message box, so closing it with the title bar only hides it.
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
    }
}
