// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.DataLogging.

namespace torneTec.ControlDesk.DataLogging
{
    public interface IDataLogger { }
    public interface IDataLoggingConfiguration { }
}
