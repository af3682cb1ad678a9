// Stand-in for the host's variable-object coordinator (torneTec.COORDINAOTRINTERFACESLib2), which serves the
// devices' variables as variable objects. Not rebuilt: one variable set per device of the experiment, one
// observable variable object per variable, a signal buffer per raster that records whether it is enabled and
// which signal it serves, and the variable set's rasters, which learn the configuration's raster they measure in
// and hand it to the device, the master of its capture (stubs/Host/Device.Rasters.cs).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.MeasurementConfiguration;
using torneTec.COORDINAOTRINTERFACESLib2;

namespace torneTec.Host
{
    public class VariableObjectCoordinator : _VariableObjectCoordinator, _VariableSets
    {
        private readonly Dictionary<string, VariableSet> sets = new Dictionary<string, VariableSet>();

        public VariableObjectCoordinator(DeviceCoordinator devices)
        {
            Devices = devices;
        }

        /// <summary>The started host's devices: the coordinator is the host process's, which a component keeps for as long.</summary>
        public DeviceCoordinator Devices { get; set; }

        public double TimeFrame { get; set; } = 10.0;

        public object VariableSets => this;

        public IEnumerator GetEnumerator()
        {
            foreach (Device device in Devices.Devices)
            {
                if (!sets.TryGetValue(device.Id, out VariableSet set) || set.Device != device)
                {
                    set = new VariableSet(device);
                    sets[device.Id] = set;
                }

                yield return set;
            }
        }
    }

    public class VariableSet : _VariableSet4
    {
        private readonly Dictionary<string, VariableObject> variableObjects;
        private readonly Dictionary<string, VariableSetRaster> rasters = new Dictionary<string, VariableSetRaster>();

        public VariableSet(Device device)
        {
            Device = device;
            DeviceName = device.Id;
            variableObjects = device.DeviceVariables.ToDictionary(variable => variable.UniqueName, variable => new VariableObject(variable));
        }

        public Device Device { get; }

        public string DeviceName { get; }

        public object GetVariableObject(string variableName)
        {
            if (!variableObjects.TryGetValue(variableName, out VariableObject variableObject))
            {
                throw new COMException("Unknown variable " + variableName);
            }

            return variableObject;
        }

        public void GetVariableTree(out object variableTree) => variableTree = variableObjects.Keys.ToArray();

        public _VariableSetRaster GetVariableSetRaster(string rasterName)
        {
            if (!rasters.TryGetValue(rasterName, out VariableSetRaster raster))
            {
                raster = new VariableSetRaster(Device);
                rasters.Add(rasterName, raster);
            }

            return raster;
        }
    }

    public class VariableObject : _VariableObject, _SimpleSignalValue3
    {
        private readonly Dictionary<string, SignalBuffer> signalBuffers = new Dictionary<string, SignalBuffer>();

        public VariableObject(DeviceVariable variable)
        {
            Variable = variable;
        }

        public object Variable { get; }

        public object CalibrationObject => this;

        public int Observable => 1;

        public object GetSignalBuffer(string rasterName)
        {
            if (!signalBuffers.TryGetValue(rasterName, out SignalBuffer buffer))
            {
                buffer = new SignalBuffer();
                signalBuffers.Add(rasterName, buffer);
            }

            return buffer;
        }
    }

    /// <summary>A raster of the device's variable set, told which raster of the configuration it measures in.</summary>
    public class VariableSetRaster : _VariableSetRaster, IRasterClient
    {
        public VariableSetRaster(Device device)
        {
            Device = device;
        }

        public Device Device { get; }

        public IRaster Raster { get; private set; }

        public void SetRaster(IRaster raster) => Raster = Device.Connect(Raster, raster);
    }

    public class SignalBuffer : _SignalBuffer, ISignalBuffer, ISignalBuffer2
    {
        public int EnableSignal { get; set; }

        /// <summary>The configuration's signal that measures into this buffer.</summary>
        public ISignal Signal { get; set; }
    }
}
