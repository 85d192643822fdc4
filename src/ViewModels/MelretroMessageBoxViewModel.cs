using System.Windows.Input;
using GarsaTec.Helper;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;

namespace GarsaTec.ViewModels
{
    /// <summary>
    /// This class would be used for binding values on the message box
    /// </summary>
    public class MelretroMessageBoxViewModel : ViewModelBase, IMelretroMessageBoxViewModel
    {
        #region Data Members

        private string _message;

        private string _iconPath;

        private ICommand _closeCommand;

        #endregion Data Members

        #region Properties

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                NotifyPropertyChanged("Message");
            }
        }

        public string IconPath
        {
            get { return _iconPath; }
            set
            {
                _iconPath = value;
                NotifyPropertyChanged("IconPath");
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Hides the box, which ends its modal show. The box is resolved on use, since it resolves
        /// this view model while it is being built.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new RelayCommand(obj =>
                    (MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox).HideWindow()));
            }
        }

        #endregion Commands
    }
}
