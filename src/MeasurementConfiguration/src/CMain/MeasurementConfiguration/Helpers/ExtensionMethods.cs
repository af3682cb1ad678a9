/*
 * Attach and detach property-change and collection-change handlers on any value. Each does nothing
 * when the value does not implement the matching notification interface, so callers can pass
 * objects of unknown type without checking first.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace torneTec.MeasurementConfiguration.Helpers
{
    internal static class ExtensionMethods
    {
        public static void RegisterPropertyChanged<T>(this T t, PropertyChangedEventHandler handler)
        {
            // The as cast gives null both for null input and for types without change
            // notification, and the null check covers both cases.
            INotifyPropertyChanged notify = t as INotifyPropertyChanged;
            if (notify != null)
            {
                notify.PropertyChanged += handler;
            }
        }

        /// <summary>
        /// Pass the same handler delegate that was given to RegisterPropertyChanged so that exactly
        /// that subscription is removed.
        /// </summary>
        public static void UnregisterPropertyChanged<T>(this T t, PropertyChangedEventHandler handler)
        {
            INotifyPropertyChanged notify = t as INotifyPropertyChanged;
            if (notify != null)
            {
                notify.PropertyChanged -= handler;
            }
        }

        public static void RegisterCollectionChanged<T>(this T t, NotifyCollectionChangedEventHandler handler)
        {
            INotifyCollectionChanged notify = t as INotifyCollectionChanged;
            if (notify != null)
            {
                notify.CollectionChanged += handler;
            }
        }

        public static void UnregisterCollectionChanged<T>(this T t, NotifyCollectionChangedEventHandler handler)
        {
            INotifyCollectionChanged notify = t as INotifyCollectionChanged;
            if (notify != null)
            {
                notify.CollectionChanged -= handler;
            }
        }
    }
}
