/*
 * Supplies a WPF BitmapSource to XAML by looking up a Bitmap resource, named by Name, on the
 * resources class and converting it through a GDI bitmap handle. If the resources type cannot be
 * found, the value is null.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Converts a gdi bitmap into a wpf bitmapsource
    /// </summary>
    internal class ToBitmapSourceExtension : MarkupExtension
    {
        public ToBitmapSourceExtension()
        {
        }

        /// <summary>
        /// GetHbitmap creates a GDI object that the .NET Bitmap does not release, so it is freed
        /// here explicitly.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(System.IntPtr hObject);

        public string Name { get; set; }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            BitmapSource source = null;
            var type = System.Type.GetType("torneTec.MeasurementConfiguration.Properties.Resources");
            if (type != null)
            {
                var prop = type.GetProperty(Name);
                var img = prop.GetValue(null, null) as Bitmap;
                var imageHandle = img.GetHbitmap();
                // The finally block deletes the GDI handle even when the conversion throws, so the
                // handle is not leaked.
                try
                {
                    source = Imaging.CreateBitmapSourceFromHBitmap(imageHandle, System.IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(imageHandle);
                }
            }
            return source;
        }
    }
} // namespace torneTec.MeasurementConfiguration.Control
