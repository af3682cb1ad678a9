/*
 * Extends a public signal origin with the internal side of a variable's signals. It creates signal
 * buffers and raster providers, and it adds, finds, gets and removes signals by raster name. It
 * holds the variable, its container, its source platform and its identifier, and it takes updates
 * to the source, identifier, display name and available rasters. Collection changes and removal
 * are reported through events.
 */
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Collections;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using System.Collections.Specialized;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface ISignalOriginInternal : ISignalOrigin
    {
        ISignalBuffer CreateSignalBuffer(IRasterInternal raster);
        void Add(ISignalInternal signal);
        bool Remove(ISignalInternal signal);
        void Remove();

        _VariableObject VO { get; }
        IVariable Variable { get; }
        IRasterContainer RasterContainer { get; }
        IPlatform RasterSourcePlatform { get; }
        VariableIdentifier VariableIdentifier { get; }
        /// <summary>
        /// Holds a raster container and a variable identifier as one value, so the pair can serve
        /// as a single key.
        /// </summary>
        Pair<IRasterContainer, VariableIdentifier> Key { get; }

        IRasterProvider CreateRasterProvider();
        ISignalInternal FindSignal(string rasterName);
        ISignalInternal GetSignal(string rasterName, bool temporary);
        void RasterSourceChanged(string newId);
        void UpdateIdentifier(VariableIdentifier identifierNew);
        void UpdateDisplayName();
        void UpdateAvailableRasters();

        event NotifyCollectionChangedEventHandler CollectionChanged;
        event System.EventHandler Removed;
        void RaisePropertyChanged(string propertyName);
    }
}
