// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.VariableDescriptionModel.
// Declarations only.

using System;
using System.Collections.Generic;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.Common.VariableFramework.VariableDescriptionModel
{
    public interface IVariableDescriptionEntity { }

    public interface IVariable : IVariableDescriptionEntity
    {
        string Name { get; }
        IVariable ParentVariable { get; }
        IGroup ParentGroup { get; }
        IVariableDescriptionPart ParentContainerPart { get; }
    }

    public interface ICalculatedVariable : IVariable
    {
        string RasterSource { get; }
        IEnumerable<ICalculatedVariableInput> Inputs { get; }
    }

    public interface IVariableDescriptionPart
    {
        string Name { get; }
        IGroup RootGroup { get; }
    }

    public interface IVariableDescriptionContainer
    {
        IVariableDescriptionModel Model { get; }
        IEnumerable<IVariableDescriptionPart> VariableDescriptions { get; }
    }

    public interface IVariableDescriptionModel
    {
        event EventHandler<EntityChangedEventArgs> EntityChanging;
        event EventHandler<EntityChangedEventArgs> EntityChanged;
    }

    // A value: the component reads the first matching change without a null check (none found: no entities).
    public struct ChangedEntity
    {
        public IVariableDescriptionEntity OldEntity { get; set; }

        public IVariableDescriptionEntity NewEntity { get; set; }
    }

    public class EntityChangedEventArgs : EventArgs
    {
        public IEnumerable<ChangedEntity> ChangedEntities { get; set; }
    }
}
