// Stand-in for the maker's common framework assemblies: the extension-method namespaces
// torneTec.Common.Types.ExtensionMethods(.EnumerableExtension, .ImagingExtension, .ListExtension,
// .ValueTypesExtension) and torneTec.Common.Types.ImagingExtension, with the extensions the files call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace torneTec.Common.Types.ExtensionMethods
{
    public static class BooleanExtension
    {
        public static int ToInt(this bool value)
        {
            return value ? 1 : 0;
        }
    }
}

namespace torneTec.Common.Types.ExtensionMethods.ValueTypesExtension
{
    public static class ValueTypesExtension
    {
        public static int ToInt(this bool value)
        {
            return value ? 1 : 0;
        }
    }
}

namespace torneTec.Common.Types.ExtensionMethods.EnumerableExtension
{
    public static class EnumerableExtension
    {
        public static IEnumerable<T> AsSingleEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}

namespace torneTec.Common.Types.ExtensionMethods.ListExtension
{
    public static class ListExtension
    {
        /// <summary>Removes every item of the list that matches the predicate.</summary>
        public static void RemoveItems<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (int i = list.Count - 1; i >= 0; --i)
            {
                if (predicate(list[i]))
                {
                    list.RemoveAt(i);
                }
            }
        }
    }
}

namespace torneTec.Common.Types.ExtensionMethods.ImagingExtension
{
    public static class ImagingExtension
    {
        /// <summary>Copies the bitmap into a frozen WPF bitmap source (32 bit BGRA).</summary>
        public static BitmapSource CreateBitmapSource(this Bitmap bitmap)
        {
            var area = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(area, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                var pixels = new byte[data.Stride * data.Height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                BitmapSource source = BitmapSource.Create(
                    data.Width, data.Height, 96, 96, PixelFormats.Bgra32, null, pixels, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}

namespace torneTec.Common.Types.ImagingExtension
{
    public static class ImagingExtension
    {
        public static BitmapSource CreateBitmapSource(this Bitmap bitmap)
        {
            return ExtensionMethods.ImagingExtension.ImagingExtension.CreateBitmapSource(bitmap);
        }
    }
}
