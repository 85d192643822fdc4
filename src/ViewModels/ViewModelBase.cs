/*
 * Gives view models a PropertyChanged event and a helper that raises it.
 */
using System;
using System.ComponentModel;

namespace GarsaTec.ViewModels
{

    public class ViewModelBase : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Event

        #region Protected Methods

        /// <summary>
        /// Raises nothing when no handler is attached or when the name is null or empty.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null && !string.IsNullOrEmpty(propertyName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                
            }
        }
        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Marked Conditional on DEBUG, so calls to it are removed from other builds. It throws
        /// when the object has no property with that name.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void CheckPropertyNameIsValid(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                throw new Exception("UI : Invalid property name: " + propertyName);
            }
        }
        #endregion Private Methods    
    }
}
