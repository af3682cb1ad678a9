namespace torneTec.MeasurementConfiguration.Control
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Provides common basic implementation for binding to materialize changes of model.
    /// </summary>
    internal class PropertyChangedBase : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="propName">Name of the prop.</param>
        public void RaisePropertyChanged(string propName)
        {
            // PropertyChanged is null while nothing is subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        public void RaisePropertyChanged()
        {
            // An empty property name tells bindings that every property changed.
            this.RaisePropertyChanged(string.Empty);
        }

        /// <summary>Ensures that changes are only raised when they differ from existing property.</summary>
        /// <typeparam name="T">Type of existing property.</typeparam>
        /// <param name="backingField">Referenz to existing property.</param>
        /// <param name="newValue">New value for the existing property.</param>
        /// <param name="propertyName">Name of property to be changed.</param>
        protected void ChangeProperty<T>(ref T backingField, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Values are compared with the default equality for T, so assigning an equal value
            // raises nothing. CallerMemberName fills in the calling property's name, so a setter
            // can call this without naming itself.
            if (!EqualityComparer<T>.Default.Equals(backingField, newValue))
            {
                backingField = newValue;
                this.RaisePropertyChanged(propertyName);
            }
        }

        #endregion
    }
}
