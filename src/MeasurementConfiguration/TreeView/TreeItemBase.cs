/*
 * Base class for items shown in the measurement configuration tree. It holds the selection,
 * expansion and visibility state as dependency properties, so bindings see changes without extra
 * notification. It also offers overridable image, child, font and tooltip values, which default to
 * null or normal. Derived classes raise PropertyChanged for their own values through
 * RaisePropertyChanged.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;


namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Provides the basic richt tree data
    /// </summary>
    internal abstract class TreeItemBase : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The defaults are not selected, collapsed and visible; each item has its own value
        /// through the dependency property system.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty
            = DependencyProperty.Register("IsSelected",
                                          typeof(bool),
                                          typeof(TreeItemBase),
                                          new PropertyMetadata(false));

        public static readonly DependencyProperty IsExpandedProperty
            = DependencyProperty.Register("IsExpanded",
                                          typeof(bool),
                                          typeof(TreeItemBase),
                                          new PropertyMetadata(false));

        public static readonly DependencyProperty VisibilityProperty
            = DependencyProperty.Register("Visibility",
                                          typeof(Visibility),
                                          typeof(TreeItemBase),
                                          new PropertyMetadata(Visibility.Visible));


        /// <summary>
        /// Allow for anonymous types
        /// </summary>
        public virtual object InternalInterfaceObject { get; protected set; }


        /// <summary>
        /// Base item image source
        /// </summary>
        public abstract BitmapSource Image { get; }


        /// <summary>
        /// Derived items override these members. By default there is no overlay, no preceding
        /// image, no children and no tooltip, and the font weight is normal.
        /// </summary>
        public virtual BitmapSource OverlayImage => null;


        public virtual BitmapSource PrecedingImage => null;


        public virtual System.Collections.IEnumerable Children => null;


        public virtual FontWeight FontWeight => FontWeights.Normal;


        public virtual string ToolTip => null;


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Used by derived classes to signal changes of plain CLR properties such as DisplayName,
        /// which are not dependency properties.
        /// </summary>
        protected void RaisePropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }


        /// <summary>
        /// The selection, expansion and visibility wrappers read and write the registered
        /// dependency properties directly.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }


        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }


        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }
    }
} // namespace torneTec.MeasurementConfiguration.Control
