// Stand-in for the host's calculated variables of the experiment (see VariablesManagement.cs): their rasters,
// which the experiment keeps in its folder in CalculatedVariables.cvx with the raster elements of a platform
// description file (<raster name="..." type="Cyclic|EventDriven|..." period="seconds" />). The container reads
// them when it is asked for its rasters, as the component does when the experiment loads.
using System.Collections.Generic;
using System.IO;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.ProjectExperimentInternalLib5;
using IRasterGroup = torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup;

namespace torneTec.Host
{
    public partial class CalculatedVariablesContainer : IRasterGroupProvider
    {
        public const string FileName = "CalculatedVariables.cvx";

        public IEnumerable<IRasterGroup> RasterGroups
        {
            get
            {
                string folder = (ServiceAccess.GetService<IDSProjectManager>() as ProjectManager)?.ActiveExperiment?.Folder;
                string file = folder == null ? null : Path.Combine(folder, FileName);
                return File.Exists(file) ? Device.Load(file).RasterGroups : new IRasterGroup[0];
            }
        }
    }
}
