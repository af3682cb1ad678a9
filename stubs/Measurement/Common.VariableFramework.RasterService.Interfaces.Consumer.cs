// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.

namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer
{
    public interface IRasterService { }
    public interface IAddRemoveRaster { }
    public interface IRasterGroup { }
    public interface IGenericRasterServiceResult<T> { }
    public interface IVariableRasterInfo { }
    public class RasterProvider { }
    public enum VDVariableTypeConstants { }
}
