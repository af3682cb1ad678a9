// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.ProjectExperimentInternalLib5.
// The project/experiment COM library as plain C# interfaces and an enum (declarations only).

using torneTec.Common.DataTypes;
using torneTec.Common.Serialization;

namespace torneTec.ProjectExperimentInternalLib5
{
    public interface IDSProjectManager
    {
        IDSProject GetActiveProject();
    }

    public interface IDSProjectManager6 : IDSProjectManager { }

    public interface IDSProject
    {
        IDSExperiment GetActiveExperiment();
    }

    public interface IDSExperiment
    {
        string GetStoragePath(string componentName, string extension, int flags);
    }

    public interface IDSNavigatorItem { }

    public interface IDSNavigatorItem6 : IDSNavigatorItem
    {
        int Modified { get; set; }
    }

    public interface IDSReportCollector { }

    public enum WizardType { }

    public interface IDSProjectExperimentSupport
    {
        int CanHandleFile(string fileName, IDSNavigatorItem parentItem);
        int InsertItem(IDSNavigatorItem item, IDSNavigatorItem parentItem, int flags);
        int RemoveItem(IDSNavigatorItem item);
        void ReloadItemData(IDSNavigatorItem item);
        void ProvideCommands(IDSNavigatorItem item, out IStrings commands, out IStrings ids, out ILongs keys, out string Default);
        void ProvideCommandsMultipleItems(IUnknowns items, out IStrings commands, out IStrings ids, out ILongs keys, out string Default);
        void Command(IDSNavigatorItem item, string commandId);
        IStrings QueryImplicitlyDependentFiles(IDSNavigatorItem item);
        void SaveItemData(IDSNavigatorItem item);
        int ReleaseFileForExternalUse(string fileName);
        void SaveExperimentInformation(IDSSerialize stream);
        void ReadExperimentInformation(IDSSerialize stream);
        void SaveProjectInformation(IDSSerialize stream);
        void ReadProjectInformation(IDSSerialize stream);
        void GetReportContentProviders(out IStrings displayNames, out IStrings settings);
        string EditReportSettings(string displayName);
        void CreateReport(string displayName, IDSReportCollector reportStream);
        void ProvideWizardPages(WizardType purpose, out IUnknowns ppgObjects, out ILongs priorities);
    }
}
