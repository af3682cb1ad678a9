/*
 * Wraps a recorder as a tree item that shows the recorder's name and picks an icon from three
 * recorder flags. The icon is looked up with a tuple key made of the write-to-file, active and
 * automatic-start flags. When any of those three properties changes, a change notification for
 * Image is raised before the base handler runs, so bindings read the icon again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;

namespace torneTec.MeasurementConfiguration.Control
{
    internal class RecorderWrapper : TreeItemWrapperBase<Common.MeasurementConfiguration.IRecorder>
    {
        /// <summary>
        /// All eight combinations of the three flags have an entry, so the lookup in Image cannot
        /// miss. The key order is (writeToFile, active, startAutomatically). For an inactive
        /// recorder the automatic flag is ignored: (true, false, true) gives the same icon as
        /// (true, false, false).
        /// </summary>
        private static readonly Dictionary<Tuple<bool, bool, bool>, string> RecorderImageNames = new Dictionary<Tuple<bool, bool, bool>, string>
        {
            { Tuple.Create(false, false, false), "PNGRecorderNoWriteInactive"},
            { Tuple.Create(false, false, true),  "PNGRecorderNoWriteInactive"},
            { Tuple.Create(false, true, false),  "PNGRecorderNoWrite"},
            { Tuple.Create(false, true, true),   "PNGRecorderNoWriteAutomatic"},
            { Tuple.Create(true, false, false),  "PNGRecorderInactive"},
            { Tuple.Create(true, false, true),   "PNGRecorderInactive"},
            { Tuple.Create(true, true, false),   "PNGRecorder"},
            { Tuple.Create(true, true, true),    "PNGRecorderAutomatic"}
        };

        public override string DisplayName
        {
            get { return InternalInterface.Name; }
        }

        public override BitmapSource Image
        {
            get
            {
                var writeToFile = InternalInterface.WriteToFileEnabled;
                var active = InternalInterface.IsActive;
                var startAutomatically = InternalInterface.AutomaticSignalConfigurationEnabled;
                var imageName = RecorderImageNames[Tuple.Create(writeToFile, active, startAutomatically)];
                return GetBitmapSourceFromString(imageName);
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three flags affect the icon, so other property changes do not make
            // bindings fetch the image again.
            if ((new[] { "WriteToFileEnabled", "IsActive", "AutomaticSignalConfigurationEnabled" }).Contains(e.PropertyName))
            {
                RaisePropertyChanged("Image");
            }
            base.OnPropertyChanged(sender, e);
        }
    }
}
