// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.ManagedResources.
// Resource: the shared images the files use; each is a blank 16x16 placeholder (the real images are not available).
using System.Drawing;

namespace torneTec.Common.ManagedResources
{
    public static class Resource
    {
        public static Bitmap AxisPoints_Type => Blank();

        public static Bitmap Calculated_Type => Blank();

        public static Bitmap ChainRed => Blank();

        public static Bitmap ChainYellow => Blank();

        public static Bitmap Cuboid_Type => Blank();

        public static Bitmap Curve_Type => Blank();

        public static Bitmap Map_Type => Blank();

        public static Bitmap MeasurementArray_Type => Blank();

        public static Bitmap Measurement_Type => Blank();

        public static Bitmap Parameter_Type => Blank();

        public static Bitmap Platform => Blank();

        public static Bitmap Properties_Icon => Blank();

        public static Bitmap String_Type => Blank();

        public static Bitmap ValueBlock_Type => Blank();

        public static Bitmap overlay_link_small => Blank();

        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
