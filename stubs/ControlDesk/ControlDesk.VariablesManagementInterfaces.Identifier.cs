// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.VariablesManagementInterfaces.Identifier.
// The identifiers are values (equal when their parts are equal); the factory and formatter make and print a
// variable's path within its container; converters and serializers are the host's.

using System;
using System.Collections.Generic;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.VariableFramework.VariableDescriptionModel.Identifier;

namespace torneTec.ControlDesk.VariablesManagementInterfaces.Identifier
{
    /// <summary>Identifies a variable of the experiment.</summary>
    public sealed class VariableIdentifier : IEquatable<VariableIdentifier>
    {
        public static readonly VariableIdentifier Invalid = new VariableIdentifier(null, null, null);

        public VariableIdentifier(string platformId, string variableDescriptionContainerPartName, string path,
            bool isCalculatedVariable = false, string variableMappingName = null, string measurementFileName = null)
        {
            PlatformId = platformId;
            VariableDescriptionContainerPartName = variableDescriptionContainerPartName;
            Path = path;
            IsCalculatedVariable = isCalculatedVariable;
            VariableMappingName = variableMappingName;
            MeasurementFileName = measurementFileName;
        }

        public string PlatformId { get; }

        public string VariableDescriptionContainerPartName { get; }

        public string Path { get; }

        public bool IsCalculatedVariable { get; }

        public string VariableMappingName { get; }

        public string MeasurementFileName { get; }

        public bool Equals(VariableIdentifier other)
        {
            return other is not null
                && PlatformId == other.PlatformId
                && VariableDescriptionContainerPartName == other.VariableDescriptionContainerPartName
                && Path == other.Path
                && IsCalculatedVariable == other.IsCalculatedVariable
                && VariableMappingName == other.VariableMappingName
                && MeasurementFileName == other.MeasurementFileName;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as VariableIdentifier);
        }

        public override int GetHashCode()
        {
            int hash = PlatformId?.GetHashCode() ?? 0;
            hash = (hash * 397) ^ (VariableDescriptionContainerPartName?.GetHashCode() ?? 0);
            hash = (hash * 397) ^ (Path?.GetHashCode() ?? 0);
            return (hash * 397) ^ (VariableMappingName?.GetHashCode() ?? 0);
        }

        public static bool operator ==(VariableIdentifier left, VariableIdentifier right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(VariableIdentifier left, VariableIdentifier right)
        {
            return !(left == right);
        }
    }

    /// <summary>Identifies a signal: a variable, measured in a raster.</summary>
    public sealed class SignalIdentifier : IEquatable<SignalIdentifier>
    {
        public static readonly SignalIdentifier Invalid = new SignalIdentifier(VariableIdentifier.Invalid);

        public SignalIdentifier(VariableIdentifier variableIdentifier)
            : this(variableIdentifier, null)
        {
        }

        public SignalIdentifier(VariableIdentifier variableIdentifier, string rasterName)
        {
            VariableIdentifier = variableIdentifier;
            RasterName = rasterName;
        }

        public VariableIdentifier VariableIdentifier { get; }

        public string RasterName { get; }

        public bool Equals(SignalIdentifier other)
        {
            return other is not null && VariableIdentifier == other.VariableIdentifier && RasterName == other.RasterName;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SignalIdentifier);
        }

        public override int GetHashCode()
        {
            return ((VariableIdentifier?.GetHashCode() ?? 0) * 397) ^ (RasterName?.GetHashCode() ?? 0);
        }

        public static bool operator ==(SignalIdentifier left, SignalIdentifier right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(SignalIdentifier left, SignalIdentifier right)
        {
            return !(left == right);
        }
    }

    public interface IVariableIdentifierConverter
    {
        VariableIdentifier FromVariable(IVariable variable);

        VariableIdentifier FromIdentifierComponents(string platformId, string variableDescriptionContainerPartName, string path);

        bool TryResolve(VariableIdentifier identifier, out IVariable variable);

        bool TryResolve(ref VariableIdentifier identifier, out IVariable variable);

        bool TryResolveToReference(ref VariableIdentifier identifier, out torneTec.Common.MeasurementConfiguration.IVariableReference variableReference);
    }

    public interface ISignalIdentifierReader
    {
        SignalIdentifier Deserialize(string text);
    }

    public interface ISignalIdentifierSerializer : ISignalIdentifierReader
    {
        string Serialize(VariableIdentifier identifier);

        string ExtractExperimentPlatform(string text);

        string ExtractRaster(string text);

        string ExtractUniqueName(string text);
    }

    /// <summary>Makes the identifier of a variable within its variable description container (host's variable description model).</summary>
    public class IdentifierFactory
    {
        public VariableDescriptionContainerVariableIdentifier FromVariable(IVariable variable)
        {
            var names = new List<string>();
            IVariable top = variable;
            for (IVariable current = variable; current != null; current = current.ParentVariable)
            {
                names.Insert(0, current.Name);
                top = current;
            }

            if (!string.IsNullOrEmpty(top.ParentGroup?.Name))
            {
                names.Insert(0, top.ParentGroup.Name);
            }

            return new VariableDescriptionContainerVariableIdentifier(variable.ParentContainerPart?.Name, names);
        }
    }

    /// <summary>Formats container identifiers as variable paths (host's variable description model).</summary>
    public class IdentifierFormatter
    {
        public string ToPath(VariableDescriptionContainerVariableIdentifier identifier, bool forDisplay = false)
        {
            return string.Join("/", identifier.Names);
        }
    }

    public class VariableIdentifierChangedEventArgs : EventArgs
    {
        public VariableIdentifierChangedEventArgs(VariableIdentifier oldIdentifier, VariableIdentifier newIdentifier)
        {
            OldIdentifier = oldIdentifier;
            NewIdentifier = newIdentifier;
        }

        public VariableIdentifier OldIdentifier { get; }

        public VariableIdentifier NewIdentifier { get; }
    }
}
