// Stand-in for the host's variables management services around variable identifiers
// (torneTec.ControlDesk.VariablesManagementInterfaces): a variable's identifier is made from its platform and
// its path, and a processor's variable's also from its container part (the processor's variable description
// file); its text form ("connection string") is "<platform display name>(<raster>)://<path>", or
// "<platform display name>()://#<mapping>" for a variable mapping; the legacy variable and the modern one are the
// same device variable; dragged variables travel as their text forms; the automation's variable identifier
// shows a signal's text form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.Host
{
    /// <summary>Makes a variable's identifier and resolves it to the device's variable.</summary>
    public class VariableIdentifierConverter : IVariableIdentifierConverter
    {
        private readonly DeviceCoordinator devices;
        private readonly IActiveExperiment experiment;

        public VariableIdentifierConverter(DeviceCoordinator devices, IActiveExperiment experiment)
        {
            this.devices = devices;
            this.experiment = experiment;
        }

        public VariableIdentifier FromVariable(IVariable variable)
        {
            string path = new IdentifierFormatter().ToPath(new IdentifierFactory().FromVariable(variable));
            string part = (variable.ParentContainerPart as Device)?.File == null ? null : variable.ParentContainerPart.Name;
            return new VariableIdentifier(experiment.GetPlatformIdOfVariableDescription(variable.ParentContainerPart), part, path, variable is ICalculatedVariable);
        }

        public VariableIdentifier FromIdentifierComponents(string platformId, string variableDescriptionContainerPartName, string path) =>
            new VariableIdentifier(devices.GetPlatformID(platformId), variableDescriptionContainerPartName, path);

        public bool TryResolve(VariableIdentifier identifier, out IVariable variable)
        {
            var device = identifier?.PlatformId == null ? null : devices.QueryDeviceInterface(identifier.PlatformId) as Device;
            string part = identifier?.VariableDescriptionContainerPartName;
            variable = part != null && part != device?.VariableDescriptionName ? null : device?.FindVariable(identifier.Path);
            return variable != null;
        }

        public bool TryResolve(ref VariableIdentifier identifier, out IVariable variable) => TryResolve(identifier, out variable);

        /// <summary>The devices' variables refer to no other variable.</summary>
        public bool TryResolveToReference(ref VariableIdentifier identifier, out IVariableReference variableReference)
        {
            variableReference = null;
            return false;
        }
    }

    /// <summary>Writes identifiers in their text form and reads them back.</summary>
    public class SignalIdentifierSerializer : IVariableUrnSerializer
    {
        private const string Separator = "://";
        private readonly DeviceCoordinator devices;

        public SignalIdentifierSerializer(DeviceCoordinator devices)
        {
            this.devices = devices;
        }

        public string Serialize(VariableIdentifier identifier) => Serialize(new SignalIdentifier(identifier));

        public string Serialize(SignalIdentifier identifier)
        {
            VariableIdentifier variable = identifier.VariableIdentifier;
            string platform = devices.GetPlatformDisplayName(variable.PlatformId ?? string.Empty) ?? variable.PlatformId;
            string name = variable.VariableMappingName != null ? "#" + variable.VariableMappingName : variable.Path;
            return $"{platform}({identifier.RasterName}){Separator}{name}";
        }

        public SignalIdentifier Deserialize(string text)
        {
            string platform = ExtractExperimentPlatform(text);
            if (platform == null)
            {
                return SignalIdentifier.Invalid;
            }

            string raster = ExtractRaster(text);
            string platformId = devices.GetPlatformID(platform);
            bool isCalculated = (devices.QueryDeviceInterface(platformId) as Device)?.FindVariable(ExtractUniqueName(text)) is ICalculatedVariable;
            var variable = new VariableIdentifier(platformId, null, ExtractUniqueName(text), isCalculated, ExtractVariableMapping(text));
            return new SignalIdentifier(variable, raster == string.Empty ? null : raster);
        }

        public string ExtractExperimentPlatform(string text) => Split(text)?.Platform;

        public string ExtractRaster(string text) => Split(text)?.Raster;

        public string ExtractUniqueName(string text)
        {
            string name = Split(text)?.Name;
            return string.IsNullOrEmpty(name) || name.StartsWith("#") ? null : name;
        }

        public string ExtractVariableMapping(string uri)
        {
            string name = Split(uri)?.Name;
            return name != null && name.StartsWith("#") ? name.Substring(1) : null;
        }

        /// <summary>The parts of "platform(raster)://name", or null when the text has another form.</summary>
        private static (string Platform, string Raster, string Name)? Split(string text)
        {
            int separator = text?.IndexOf(Separator, StringComparison.Ordinal) ?? -1;
            int open = separator < 0 ? -1 : text.IndexOf('(');
            if (open <= 0 || open > separator || text[separator - 1] != ')')
            {
                return null;
            }

            return (text.Substring(0, open), text.Substring(open + 1, separator - open - 2), text.Substring(separator + Separator.Length));
        }
    }

    /// <summary>A device variable is the legacy variable and the modern one at once.</summary>
    public class VarDescWrapperConverter : IVarDescWrapperConverter
    {
        public IVariable GetModernForLegacy(IVDVariable legacyVariable) => legacyVariable as IVariable;

        public IVDVariable GetLegacyForModern(IVariable variable) => variable as IVDVariable;
    }

    /// <summary>Dragged variables as drag and drop data: their text forms, one a line (WPF's data object).</summary>
    public class DataObjectConverter : IDataObjectConverter
    {
        private readonly SignalIdentifierSerializer serializer;

        public DataObjectConverter(SignalIdentifierSerializer serializer)
        {
            this.serializer = serializer;
        }

        public IDataObject FromSignalIdentifier(IEnumerable<SignalIdentifier> signalIdentifiers) =>
            new DataObject(DataFormats.UnicodeText, string.Join("\n", signalIdentifiers.Select(serializer.Serialize)));

        public IEnumerable<SignalIdentifier> ToSignalIdentifier(IDataObject dataObject) =>
            dataObject.GetDataPresent(DataFormats.UnicodeText)
                ? ((string)dataObject.GetData(DataFormats.UnicodeText)).Split('\n').Select(serializer.Deserialize).Where(identifier => identifier != SignalIdentifier.Invalid)
                : Enumerable.Empty<SignalIdentifier>();
    }

    /// <summary>The automation's identifier of a signal's variable.</summary>
    public class VariablesManagementToolAutomationProvider : IVariablesManagementToolAutomationProvider
    {
        private readonly SignalIdentifierSerializer serializer;

        public VariablesManagementToolAutomationProvider(SignalIdentifierSerializer serializer)
        {
            this.serializer = serializer;
        }

        public IXaVariableIdentifier GetVariableIdentifier(SignalIdentifier signalIdentifier)
        {
            string spPath = serializer.Serialize(signalIdentifier);
            return new XaVariableIdentifier(serializer.Serialize(signalIdentifier.VariableIdentifier), serializer.ExtractExperimentPlatform(spPath), spPath, serializer.ExtractUniqueName(spPath));
        }

        private sealed class XaVariableIdentifier : IXaVariableIdentifier
        {
            public XaVariableIdentifier(string path, string platformName, string spPath, string uniqueName)
            {
                Path = path;
                PlatformName = platformName;
                SPPath = spPath;
                UniqueName = uniqueName;
            }

            public string Path { get; }

            public string PlatformName { get; }

            public string SPPath { get; }

            public string UniqueName { get; }
        }
    }
}
