// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.ProjectExperimentInternalLib5.

namespace torneTec.ProjectExperimentInternalLib5
{
    public interface IDSProjectManager { }
    public interface IDSExperiment { }
    public interface IDSNavigatorItem { }
    public interface IDSNavigatorItem6 { }
    public interface IDSProject { }
    public interface IDSProjectExperimentSupport { }
    public interface IDSProjectManager6 { }
    public interface IDSReportCollector { }
    public class WizardType { }
}
