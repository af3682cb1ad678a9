/*
 * Base for objects that raise the standard property-change notification and mirror each one to COM
 * clients through a separate PropertyChangedCOM event that carries only the property name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using torneTec.Common.Core;

namespace torneTec.MeasurementConfiguration.Manager
{
    [ComSourceInterfaces(typeof(INotifyPropertyChangedCOMEvents))]
    public class PropertyChangedBase : INotifyPropertyChanged, INotifyPropertyChangedEvents
    {
        #region Constructor

        /// <summary>
        /// Subscribes the instance to its own PropertyChanged, so every notification raised through
        /// RaisePropertyChanged is also forwarded to the COM handlers.
        /// </summary>
        protected PropertyChangedBase()
        {
            this.PropertyChanged += OnPropertyChanged;
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// Forwards the sender and property name to the attached COM handlers; does nothing when
        /// none are attached.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (this.propertyChangedEventHandlerCOM != null)
            {
                this.propertyChangedEventHandlerCOM(this, args.PropertyName);
            }
        }

        #endregion Event Handling

        #region Property Change Notification

        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The compiler fills in the calling member's name, so a call from the setter of a property
        /// named Count raises the change for "Count".
        /// </summary>
        public void RaisePropertyChangedCaller([CallerMemberName]string propertyName = "")
        {
            RaisePropertyChanged(propertyName);
        }

        #endregion Property Change Notification

        #region INotifyPropertyChangedEvents Members

        public event PropertyChangedEventHandler PropertyChanged;

        private PropertyChangedEventHandlerCOM propertyChangedEventHandlerCOM;

        /// <summary>
        /// Explicit accessors keep the COM handlers in a private delegate, adding through
        /// Delegate.Combine and removing through Delegate.Remove.
        /// </summary>
        public event PropertyChangedEventHandlerCOM PropertyChangedCOM
        {
            add
            {
                this.propertyChangedEventHandlerCOM = (PropertyChangedEventHandlerCOM) Delegate.Combine(this.propertyChangedEventHandlerCOM, value);
            }
            remove
            {
                this.propertyChangedEventHandlerCOM = (PropertyChangedEventHandlerCOM)Delegate.Remove(this.propertyChangedEventHandlerCOM, value);
            }
        }

        #endregion INotifyPropertyChangedEvents Members
    }
}
