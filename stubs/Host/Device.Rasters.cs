// Stand-in for the platform device's part in the configuration's rasters (the device itself: stubs/Host/Platform.cs).
// The device is a calibration platform (IPlatformCalibration), so its hardware-polling rasters are offered. It is
// the master of its triggered rasters' capture: the variable set's raster hands it the configuration's raster; the
// device joins the raster's event source interface (IRasterComEvents) as a COM client does, takes its capture
// requests and reports the capture state back through the raster's late-bound master methods, as over IDispatch.
// Not rebuilt: no data is acquired; a started capture measures until it is stopped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using torneTec.Common.MeasurementConfiguration;
using torneTec.InterfaceDefinitions.PlatformManagement;

namespace torneTec.Host
{
    public partial class Device : IPlatformCalibration
    {
        private readonly Dictionary<IRaster, RasterCapture> captures = new Dictionary<IRaster, RasterCapture>();

        /// <summary>Replaces the raster that a raster of the device measures in: the device stops being the old one's master
        /// and becomes the new triggered raster's master.</summary>
        public IRaster Connect(IRaster oldRaster, IRaster newRaster)
        {
            if (oldRaster != null && captures.TryGetValue(oldRaster, out RasterCapture oldCapture))
            {
                oldCapture.Disconnect();
                captures.Remove(oldRaster);
            }

            if (newRaster is ITriggeredRaster)
            {
                captures[newRaster] = new RasterCapture(newRaster);
            }

            return newRaster;
        }
    }

    /// <summary>The capture of one triggered raster, driven by the raster's events.</summary>
    public sealed class RasterCapture : IRasterComEvents
    {
        private readonly object raster;
        private readonly List<KeyValuePair<EventInfo, Delegate>> connections;
        private bool resume;

        public RasterCapture(object raster)
        {
            this.raster = raster;

            // As a connection point does: each method of the source interface handles the raster's event of that name.
            connections = typeof(IRasterComEvents).GetMethods()
                .Select(method => raster.GetType().GetEvent(method.Name))
                .Where(sourceEvent => sourceEvent != null)
                .Select(sourceEvent => new KeyValuePair<EventInfo, Delegate>(sourceEvent, Delegate.CreateDelegate(sourceEvent.EventHandlerType, this, sourceEvent.Name)))
                .ToList();
            connections.ForEach(connection => connection.Key.AddEventHandler(raster, connection.Value));
            Report(false);
        }

        public bool Capturing { get; private set; }

        public void ManualStartRequested() => Report(true);

        public void ManualStopRequested() => Report(false);

        /// <summary>A restart stops a running capture; its commit starts it again.</summary>
        public void BeginRestartCapture()
        {
            resume = Capturing;
            Report(false);
        }

        public void CommitRestartCapture()
        {
            Report(resume);
            resume = false;
        }

        public void Disconnect() => connections.ForEach(connection => connection.Key.RemoveEventHandler(raster, connection.Value));

        private void Report(bool capturing)
        {
            Capturing = capturing;
            Call("SetCaptureActiveMaster", capturing);
            Call("SetCaptureStateMaster", capturing ? CaptureState.Measuring : CaptureState.Standby);
        }

        private void Call(string method, object argument) => raster.GetType().GetMethod(method)?.Invoke(raster, new[] { argument });
    }
}
