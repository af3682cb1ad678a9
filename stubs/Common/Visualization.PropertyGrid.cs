// Stand-in for the maker's common framework assemblies: namespace torneTec.Visualization.PropertyGrid.

namespace torneTec.Visualization.PropertyGrid
{
    public class HelpIDAttribute : System.Attribute { }
    public class LocalizableDescriptionAttribute : System.Attribute { }
    public class LocalizableDisplayNameAttribute : System.Attribute { }
    public class LocalizableCategoryAttribute : System.Attribute { }
    public class DependencyInvokeBindingAttribute : System.Attribute { }
    public class SortOrderAttribute : System.Attribute { }
    public class RangeCheckAttribute : System.Attribute { }
    public class DependencyBindingAttribute : System.Attribute { }
    public class DependencyMasterAttribute : System.Attribute { }
    public class UnitAttribute : System.Attribute { }
}
