/*
 * Reads every public static string or Bitmap property of the generated Resources class by
 * reflection, checks that each yields a bitmap or a non-empty string, and checks two values.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using torneTec.MeasurementConfiguration.Properties;
using Xunit;

namespace torneTec.MeasurementConfiguration.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryKeyOfResourcesYieldsItsStringOrImage()
        {
            var properties = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) || p.PropertyType == typeof(Bitmap)).ToList();

            // The count is fixed, so adding or removing a string or image resource means changing
            // this number.
            Assert.Equal(289, properties.Count);
            foreach (var property in properties)
            {
                var value = property.GetValue(null);
                Assert.True(value is Bitmap || !string.IsNullOrEmpty(value as string), property.Name);
            }
            Assert.Equal("Acquisition", Resources.MEASUREMENTCONFIGURATION_CATEGORY_ACQUISITION);
            // The default recorder name is a format string: 3 gives "Recorder 3".
            Assert.Equal("Recorder 3", string.Format(Resources.stringRecorderDefaultName, 3));
        }
    }
}
