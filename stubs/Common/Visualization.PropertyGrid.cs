// Stand-in for the maker's common framework assemblies: namespace torneTec.Visualization.PropertyGrid.
// The property-grid attributes with the constructors the files use, and IXGrid, the service interface of the grid
// (the grid itself is the host's).
using System;

namespace torneTec.Visualization.PropertyGrid
{
    public class HelpIDAttribute : Attribute
    {
        public HelpIDAttribute(int helpId)
        {
        }
    }

    public class LocalizableDescriptionAttribute : Attribute
    {
        public LocalizableDescriptionAttribute(string resourceKey, string resourceBaseName)
        {
        }

        public LocalizableDescriptionAttribute(string resourceKey, string resourceBaseName, string assemblyName)
        {
        }
    }

    public class LocalizableDisplayNameAttribute : Attribute
    {
        public LocalizableDisplayNameAttribute(string resourceKey, string resourceBaseName)
        {
        }

        public LocalizableDisplayNameAttribute(string resourceKey, string resourceBaseName, string assemblyName)
        {
        }
    }

    public class LocalizableCategoryAttribute : Attribute
    {
        public LocalizableCategoryAttribute(string resourceKey, string resourceBaseName)
        {
        }

        public LocalizableCategoryAttribute(string resourceKey, string resourceBaseName, string assemblyName)
        {
        }
    }

    public class DependencyInvokeBindingAttribute : Attribute
    {
        public DependencyInvokeBindingAttribute(string propertyName, object enablingValue)
        {
        }
    }

    public class SortOrderAttribute : Attribute
    {
        public SortOrderAttribute(int order)
        {
        }
    }

    public class RangeCheckAttribute : Attribute
    {
        public RangeCheckAttribute(double minimum, double maximum)
        {
        }

        public RangeCheckAttribute(double minimum, double maximum, bool minimumIncluded, bool maximumIncluded)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class DependencyBindingAttribute : Attribute
    {
        public DependencyBindingAttribute(string masterId, object enablingValue)
        {
        }
    }

    public class DependencyMasterAttribute : Attribute
    {
        public DependencyMasterAttribute(string masterId)
        {
        }

        public DependencyMasterAttribute(string masterId, bool refreshAll)
        {
        }
    }

    public class UnitAttribute : Attribute
    {
        public UnitAttribute(string unit)
        {
        }
    }

    /// <summary>Looked up by its interface id (COM IID), which the attribute gives on every runtime.</summary>
    [System.Runtime.InteropServices.Guid("8009671F-25C9-5ED7-ABD9-A675D553246D")]
    public interface IXGrid
    {
        void BringToFront();
        void SetSelectedObject(object selectedObject, object context);
    }
}
