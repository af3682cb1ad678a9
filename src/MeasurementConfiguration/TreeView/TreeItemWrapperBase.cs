/*
 * Generic tree item that wraps a domain object and passes requests for tooltips, property objects,
 * drag-and-drop and context menus to it. Each request is forwarded only when the wrapped object
 * implements the matching interface; otherwise a neutral default is returned. Property changes of
 * the wrapped object are re-raised on the wrapper, with Name translated to DisplayName, so
 * bindings on the tree item stay current. Icons are loaded by name from the resources class
 * through reflection.
 */
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.Types.ExtensionMethods.ImagingExtension;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media.Imaging;
using MeasurementInterfaces = torneTec.Common.MeasurementConfiguration;


namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Generic tree item which is the basis for the treeview items.
    /// </summary>
    /// <typeparam name="TInternalInterface">The object which is wrapped.</typeparam>
    internal abstract class TreeItemWrapperBase<TInternalInterface> :
    TreeItemBase,
        MeasurementInterfaces.IPropertyProvider,
        MeasurementInterfaces.IDragSupport,
        MeasurementInterfaces.IDropSupport,
        IContextMenuCreator
    {

        /// <summary>
        /// The value is stored in the base class's InternalInterfaceObject, and the getter casts it
        /// back to the generic type.
        /// </summary>
        public virtual TInternalInterface InternalInterface
        {
            get => (TInternalInterface)InternalInterfaceObject;
            set
            {
                InternalInterfaceObject = value;
                // Subscribes once per assignment, so the wrapper receives the wrapped object's
                // change notifications and re-raises them.
                if (InternalInterface is INotifyPropertyChanged)
                {
                    (InternalInterface as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;
                }
            }
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The tree displays DisplayName, so a change of the wrapped object's Name must be
            // re-raised under that name to refresh the label. Other names are forwarded unchanged.
            var propertyName = e.PropertyName == "Name" ? "DisplayName" : e.PropertyName;

            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Whether the item should be displayed enabled or not
        /// </summary>
        public virtual bool Enabled => true;


        /// <summary>
        /// The displayed text.
        /// </summary>
        public abstract string DisplayName { get; }


        /// <summary>
        /// Gets a bitmap source with the provided icon
        /// </summary>
        /// <param name="resourceName">The icons resource name.</param>
        /// <returns>A bitmap source.</returns>
        public virtual BitmapSource GetBitmapSourceFromString(string resourceName)
        {
            // Returns null when the resources type cannot be found. Otherwise the named static
            // Bitmap property is read and converted with CreateBitmapSource.
            BitmapSource source = null;
            var type = System.Type.GetType("torneTec.MeasurementConfiguration.Properties.Resources");
            if (type != null)
            {
                var prop = type.GetProperty(resourceName);
                var img = prop.GetValue(null, null) as Bitmap;
                source = img.CreateBitmapSource();
            }
            return source;
        }

        /// <summary>
        /// Provides the tool.tip and the property object of the inner interface if available.
        /// </summary>
        public override string ToolTip => (InternalInterface as MeasurementInterfaces.IToolTipProvider)?.ToolTip;
        /// <summary>
        /// Null when the wrapped object does not implement IPropertyProvider. CreateContextMenu
        /// uses this value to decide whether to add the properties entry.
        /// </summary>
        public object PropertyObject => (InternalInterface as MeasurementInterfaces.IPropertyProvider)?.PropertyObject;


        /// <summary>
        /// Drag data if such is available from inner interface
        /// </summary>
        public virtual object DataObject => (InternalInterface as MeasurementInterfaces.IDragSupport)?.DataObject;

        /// <summary>
        /// The drag handlers return None, refusing the drop, unless the wrapped object implements
        /// IDropSupport. In that case its result is returned as is.
        /// </summary>
        public virtual MeasurementInterfaces.DragDropEffects OnDragEnter(object sender, object args)
        {
            MeasurementInterfaces.DragDropEffects eff = MeasurementInterfaces.DragDropEffects.None;
            var iface = InternalInterface as MeasurementInterfaces.IDropSupport;
            if (iface != null)
            {
                eff = iface.OnDragEnter(sender, args);
            }
            return eff;
        }

        public virtual MeasurementInterfaces.DragDropEffects OnDragOver(object sender, object args)
        {
            MeasurementInterfaces.DragDropEffects eff = MeasurementInterfaces.DragDropEffects.None;
            var iface = InternalInterface as MeasurementInterfaces.IDropSupport;
            if (iface != null)
            {
                eff = iface.OnDragOver(sender, args);
            }
            return eff;
        }

        public virtual MeasurementInterfaces.DragDropEffects OnDragLeave(object sender, object args)
        {
            MeasurementInterfaces.DragDropEffects eff = MeasurementInterfaces.DragDropEffects.None;
            var iface = InternalInterface as MeasurementInterfaces.IDropSupport;
            if (iface != null)
            {
                eff = iface.OnDragLeave(sender, args);
            }
            return eff;
        }

        /// <summary>
        /// A drop on an item whose wrapped object does not support dropping is ignored.
        /// </summary>
        public virtual void OnDrop(object sender, object args)
        {
            (InternalInterface as MeasurementInterfaces.IDropSupport)?.OnDrop(sender, args);
        }

        /// <summary>
        /// The wrapped object adds its own entries first. The properties entry is added after them
        /// only when a property object exists.
        /// </summary>
        public virtual void CreateContextMenu(IExtensibleMenuItems items)
        {
            (InternalInterface as IContextMenuCreator)?.CreateContextMenu(items);
            if (PropertyObject != null)
            {
                PropertiesContextMenu.Create(items, PropertyObject);
            }
        }
    }
} // namespace torneTec.MeasurementConfiguration.Control
