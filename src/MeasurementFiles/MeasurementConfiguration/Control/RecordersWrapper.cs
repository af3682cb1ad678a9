/*
 * Tree node for the whole recorders collection, with a fixed localized title and icon; it starts
 * expanded. Assigning the wrapped interface also builds the child collection wrapper, which
 * exposes each recorder as a RecorderWrapper node. The context menu is built from the same
 * interface cast to the concrete Recorders type.
 */
using torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.Recording;
using torneTec.MeasurementConfiguration.Properties;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace torneTec.MeasurementConfiguration.Control
{
    internal class RecordersWrapper : TreeItemWrapperBase<Common.MeasurementConfiguration.IRecorders>
    {
        private InterfaceCollectionWrapper<RecorderWrapper, Common.MeasurementConfiguration.IRecorder, Common.MeasurementConfiguration.IRecorders> children;

        public override Common.MeasurementConfiguration.IRecorders InternalInterface
        {
            get => base.InternalInterface;
            // The children wrapper is rebuilt on every assignment, so Children always follows the
            // current collection; before the first assignment Children returns null.
            set
            {
                base.InternalInterface = value;
                children = new InterfaceCollectionWrapper<RecorderWrapper, Common.MeasurementConfiguration.IRecorder, Common.MeasurementConfiguration.IRecorders>(value);
            }
        }

        public override string DisplayName { get { return Resources.stringRecorders; } }
        public override BitmapSource Image { get { return GetBitmapSourceFromString("PNGRecorders"); } }
        public override IEnumerable Children { get { return children; } }

        public override void CreateContextMenu(IExtensibleMenuItems items)
        {
            // The explicit cast throws InvalidCastException if the wrapped interface is not a
            // concrete Recorders instance.
            RecordersContextMenu.Create(items, (Recorders)InternalInterface);
        }

        public RecordersWrapper()
        {
            IsExpanded = true;
        }
    }
}
