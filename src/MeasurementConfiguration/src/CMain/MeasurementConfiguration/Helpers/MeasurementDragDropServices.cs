/*
 * Extracts an IMeasurementDataObject from WPF or Windows Forms drag event arguments and reports
 * whether such arguments carry one. For WPF arguments it reads the data format named after the
 * interface's type name. For Windows Forms arguments it reaches the wrapped WPF DataObject through
 * private fields by reflection. The static GetDataObject finds the service through a new
 * ServiceProvider by the interface GUID and calls GetMeasurementDataObject on it, and
 * UnadviseAtServiceProvider removes the registration from ServiceAccess.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.ServiceProvider;
using torneTec.Common.Types.Utilities;

namespace torneTec.MeasurementConfiguration.Helpers
{
    // Has to be public for COM.
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class MeasurementDragDropServices : IMeasurementDragDropServices
    {
        public MeasurementDragDropServices()
        {
        }
               
        public static void UnadviseAtServiceProvider()
        {
          ServiceAccess.UnregisterService<IMeasurementDragDropServices>();
        }

        /// <summary>
        /// Follows two nested private fields, both named innerData, from the Windows Forms data
        /// object down to a System.Windows.DataObject and reads the format from it. It returns null
        /// if either field is missing or the inner value is not a WPF DataObject.
        /// </summary>
        private static object GetFormatFromWpf(System.Windows.Forms.DragEventArgs args, string format)
        {
            object retVal = null;
            // bad guys way
            // unfortunately there is no way to extract this information without reflection
            // but I think that is better as trying to find a way that could badly change with new WPF / .NET versions
            FieldInfo innerDataInfo = args.Data.GetType().GetField("innerData",
                    BindingFlags.Instance | BindingFlags.NonPublic);

            if (innerDataInfo != null)
            {
                object innerData = innerDataInfo.GetValue(args.Data);
                FieldInfo innerDataInfo2 = innerData.GetType().GetField("innerData",
                        BindingFlags.Instance | BindingFlags.NonPublic);
                if (innerDataInfo2 != null)
                {
                    System.Windows.DataObject data = innerDataInfo2.GetValue(innerData) as System.Windows.DataObject;
                    if (data != null)
                    {
                        retVal = data.GetData(format);
                    }
                }
            }

            return retVal;
        }

        public IMeasurementDataObject GetMeasurementDataObject(object clipboardObject)
        {
            IMeasurementDataObject measurementDataObject = null;
            System.Windows.DragEventArgs dragEventArgsWpf = clipboardObject as System.Windows.DragEventArgs;
            if (dragEventArgsWpf != null)
            {
                // GetFormats(false) lists only natively stored formats, without conversions. The
                // match is on the full type name string of IMeasurementDataObject, and a stored
                // value of another type gives null through the as cast.
                var formats = dragEventArgsWpf.Data.GetFormats(false);
                foreach (string format in formats)
                {
                    if (format == typeof(IMeasurementDataObject).ToString())
                    {
                        measurementDataObject = dragEventArgsWpf.Data.GetData(format, false) as IMeasurementDataObject;
                        break;
                    }
                }
            }
            else
            {
                System.Windows.Forms.DragEventArgs dragEventArgsInterop = clipboardObject as System.Windows.Forms.DragEventArgs;
                if (dragEventArgsInterop != null)
                {
                    var formats = dragEventArgsInterop.Data.GetFormats(false);
                    foreach (string format in formats)
                    {
                        // Here every listed format is tried against the wrapped WPF data and the
                        // format name is not compared. The first value that is an
                        // IMeasurementDataObject is returned.
                        measurementDataObject = GetFormatFromWpf(dragEventArgsInterop, format) as IMeasurementDataObject;
                        if (measurementDataObject != null)
                        {
                            break;
                        }
                    }
                }
            }

            return measurementDataObject;
        }

        /// <summary>
        /// Both branches only compare format names and never read the data, so a true result does
        /// not by itself guarantee that GetMeasurementDataObject returns an object.
        /// </summary>
        public bool SupportsClipboardObject(object clipboardObject)
        {
            var supports = false;
            System.Windows.DragEventArgs dragEventArgsWpf = clipboardObject as System.Windows.DragEventArgs;
            if (dragEventArgsWpf != null)
            {
                var formats = dragEventArgsWpf.Data.GetFormats(false);
                foreach (string format in formats)
                {
                    if (format == typeof(IMeasurementDataObject).ToString())
                    {
                        supports = true;
                        break;
                    }
                }
            }
            else
            {
                System.Windows.Forms.DragEventArgs dragEventArgsInterop = clipboardObject as System.Windows.Forms.DragEventArgs;
                if (dragEventArgsInterop != null)
                {
                    var formats = dragEventArgsInterop.Data.GetFormats(false);
                    foreach (string format in formats)
                    {
                        if (format == typeof(IMeasurementDataObject).ToString())
                        {
                            supports = true;
                            break;
                        }
                    }
                }
            }

            return supports;
        }

        public static IMeasurementDataObject GetDataObject(object args)
        {
            IMeasurementDataObject dataObject = null;
            // dataObject stays null when no service is registered for the GUID or when the
            // registered object does not implement the interface.
            IMeasurementDragDropServices dragDropService = new ServiceProvider().GetService(typeof(IMeasurementDragDropServices).GUID)
                                                           as IMeasurementDragDropServices;
            if (dragDropService != null)
            {
                dataObject = dragDropService.GetMeasurementDataObject(args);
            }

            return dataObject;
        }
    }
}
