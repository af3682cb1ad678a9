// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.VariableDescriptionModel.

namespace torneTec.Common.VariableFramework.VariableDescriptionModel
{
    public interface IVariable { }
    public interface ICalculatedVariable { }
    public interface IVariableDescriptionContainer { }
    public interface IVariableDescriptionEntity { }
}
