/*
 * Gives the property grid a fixed drop-down of export file types taken from the export filter
 * string. Standard values are supported and exclusive, so only the listed entries can be chosen.
 */
using System;
using System.Collections;           // IEnumerator
using System.Collections.Generic;   // IEnumerator
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Helpers
{
    internal class SelectAutoExportFileType : TypeConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Only the '|'-separated segments that contain '(' are kept, so "Data (*.x)|*.x"
            // yields just "Data (*.x)".
            return new TypeConverter.StandardValuesCollection(FileTypeHelper.ExportFilter.Split('|').Where(s => s.Contains('(')).ToList());
        }

        /// <summary>
        /// The values of GetStandardValues cannot be modified (like any other dhas file names)
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
