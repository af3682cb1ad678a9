/*
 * Decides which properties the property grid shows for a triggered raster. For a data logger
 * raster, only the names in propertyNamesDataLogger remain, in the order the base converter
 * returns them. Other triggered rasters keep every inherited property, and any other value gets an
 * empty collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager
{
    internal class TriggeredRasterTypeConverter : ExpandableObjectConverter
    {
        List<string> propertyNamesDataLogger = new List<string>() { "Name", "SamplingPeriod", "DownsamplingFactor", "AutoRepeatEnabled", "OriginalRasterName" };

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            IEnumerable<PropertyDescriptor> propertyDescriptors = Enumerable.Empty<PropertyDescriptor>();
            if (value is ITriggeredRasterInternal raster)
            {
                var inheritedPr = base.GetProperties(context, value, attributes).OfType<PropertyDescriptor>();
                // Example: for a data logger raster, SamplingPeriod is kept and AutoRepeatBehavior
                // is dropped.
                Func<PropertyDescriptor, bool> predicate = property => !raster.IsDataLoggerRaster || this.propertyNamesDataLogger.Contains(property.Name);
                propertyDescriptors = inheritedPr.Where(predicate);
            }
            return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
        }
    }
}
