// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Queries.

using System.Collections.Generic;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Queries
{
    public interface IRasterTriggerQueries
    {
        IEnumerable<RasterTriggerDto> GetAll();
    }
}
