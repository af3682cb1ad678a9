/*
 * Tests the shared host's measurement signal list for the platform with device id Platform_1:
 * adding signals, moving them between rasters, deactivating and removing them, and how connection
 * changes remove signals or restart a running measurement. Signals are compared as sorted
 * platform|raster|variable strings built by Listed. Each finally block empties the list, and the
 * first also publishes platform.xml again if the platform was withdrawn, so later tests start from
 * the same host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.Host;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

namespace torneTec.MeasurementConfiguration.Tests
{
    [Collection("host")]
    public class SignalTests
    {
        private readonly StartedHost started;

        public SignalTests(StartedHost started)
        {
            this.started = started;
        }

        /// <summary>
        /// Sorted, so the comparisons do not depend on the order signals were added.
        /// </summary>
        private static List<string> Listed(IXaMeasurementSignals signals) =>
            Program.Enumerate(signals.GetEnumerator()).Cast<IXaMeasurementSignal>()
                .Select(signal => $"{signal.PlatformName}|{signal.RasterName}|{signal.VariableName}").OrderBy(text => text).ToList();

        [Fact]
        public void VariablesBecomeSignalsThatMoveBetweenRastersAndAreRemoved()
        {
            IXaMeasurementSignals signals = started.Host.Signals;
            try
            {
                signals.Add("MicroAutoBox(Periodic 10 ms)://Engine/Speed");
                signals.Add("MicroAutoBox(Triggered samples)://Engine/Throttle");
                // An empty raster part puts the signal in Periodic 10 ms, as its Definition then
                // shows.
                IXaMeasurementSignal gear = signals.Add("MicroAutoBox()://Gear");

                Assert.Equal(new[] { "MicroAutoBox|Periodic 10 ms|Engine/Speed", "MicroAutoBox|Periodic 10 ms|Gear", "MicroAutoBox|Triggered samples|Engine/Throttle" }, Listed(signals));
                Assert.Equal("MicroAutoBox(Periodic 10 ms)://Gear", gear.Definition);
                // Adding an existing definition again leaves the count at 3.
                signals.Add("MicroAutoBox(Periodic 10 ms)://Engine/Speed");
                Assert.Equal(3, signals.Count);
                // An unknown variable is refused, and CanBeMeasured is false for it.
                Assert.Throws<ArgumentException>(() => signals.Add("MicroAutoBox()://Engine/Unknown"));
                Assert.False(MeasurementSignalList.CanBeMeasured(new VariableIdentifier("Platform_1", null, "Engine/Unknown")));

                // Changing RasterName moves the signal; an unknown raster is refused and the
                // signal stays in Triggered duration.
                gear.RasterName = "Triggered duration";
                Assert.Throws<ArgumentException>(() => gear.RasterName = "No such raster");
                Assert.True(signals.Contains("MicroAutoBox(Triggered duration)://Gear"));
                Assert.False(signals.Contains("MicroAutoBox(Periodic 10 ms)://Gear"));

                gear.Active = false;
                Assert.False(signals.Item("MicroAutoBox(Triggered duration)://Gear").Active);
                signals.Item("MicroAutoBox(Triggered duration)://Gear").Remove();
                Assert.Equal(new[] { "MicroAutoBox|Periodic 10 ms|Engine/Speed", "MicroAutoBox|Triggered samples|Engine/Throttle" }, Listed(signals));

                // What the Variables menu's commands call (they stay disabled in the runtime edition).
                var gearId = new VariableIdentifier("Platform_1", null, "Gear");
                // With empty raster and further arguments, CreateSignals places Gear in Periodic
                // 10 ms; DeleteVariable then removes its signal.
                MeasurementSignalList.Instance.SignalManager.CreateSignals(new List<VariableIdentifier> { gearId }, string.Empty, string.Empty);
                Assert.True(signals.Contains("MicroAutoBox(Periodic 10 ms)://Gear"));
                MeasurementSignalList.Instance.SignalManager.DeleteVariable(gearId);
                Assert.False(signals.Contains("MicroAutoBox()://Gear"));

                signals.RemoveAll();
                Assert.Equal(0, signals.Count);
                signals.Add("MicroAutoBox()://Gear");
                // Withdrawing the platform removes its signals from the list.
                started.Host.Withdraw("Platform_1");
                Assert.Equal(0, signals.Count);
            }
            finally
            {
                // Republishes the platform if it was withdrawn, so later tests find it.
                if (!started.Host.Platforms.Contains("MicroAutoBox"))
                {
                    started.Host.Publish("platform.xml");
                }

                signals.RemoveAll();
            }
        }

        [Fact]
        public void ConnectionChangeRemovesDisconnectedSignalsAndRestartsAMeasurementWithNewSignals()
        {
            IXaMeasurementSignals signals = started.Host.Signals;
            VariableVisualizationOptions options = started.Host.VariableVisualizationOptions;
            var properties = Common.Types.Utilities.ServiceAccess.GetService<Common.MeasurementConfiguration.IMeasurementConfigurationProperties>();
            var speed = new VariableIdentifier("Platform_1", null, "Engine/Speed");
            Acquisition acquisition = MeasurementSignalList.Instance.Acquisition;
            // Counts IsMeasuringChanged events; the handler is attached only after the measurement
            // has started, so the start itself is not counted.
            int measuringChanges = 0;
            EventHandler countChanges = (sender, e) => measuringChanges++;
            try
            {
                signals.Add("MicroAutoBox(Periodic 10 ms)://Engine/Speed");
                signals.Add("MicroAutoBox()://Gear");
                // With asking switched off, AutoremoveUnusedSignals alone decides whether a
                // disconnected signal is removed.
                options.AskBeforeRemoveUnusedSignal = false;

                // RemoveSignalsForm answered Cancel: the disconnected signal stays.
                options.AutoremoveUnusedSignals = false;
                started.Host.ChangeConnections(false, speed);
                Assert.False(signals.Item("MicroAutoBox(Periodic 10 ms)://Engine/Speed").IsConnected);
                // Reconnected so the removal case below starts from a connected signal.
                started.Host.ChangeConnections(true, speed);

                // Answered OK: it goes.
                options.AutoremoveUnusedSignals = true;
                started.Host.ChangeConnections(false, speed);
                Assert.Equal(new[] { "MicroAutoBox|Periodic 10 ms|Gear" }, Listed(signals));

                // RestartMeasuringForm answered Yes: a signal created while measuring restarts the measurement.
                properties.AskBeforeRestartMeasuring = false;
                properties.AutoRestartMeasuring = true;
                MeasurementSignalList.Instance.StartMeasurement();
                MeasurementSignalList.Instance.GetSignal("Platform_1", "Triggered samples", "Engine/Throttle");
                acquisition.IsMeasuringChanged += countChanges;
                started.Host.ChangeConnections(true, speed);
                // Two changes with IsMeasuring true afterwards match the measurement stopping and
                // starting again.
                Assert.Equal(2, measuringChanges);
                Assert.True(acquisition.IsMeasuring);
            }
            finally
            {
                acquisition.IsMeasuringChanged -= countChanges;
                MeasurementSignalList.Instance.StopMeasurement();
                // Reconnects Engine/Speed and sets the options to fixed values, whatever the test
                // reached.
                started.Host.ChangeConnections(true, speed);
                options.AskBeforeRemoveUnusedSignal = true;
                options.AutoremoveUnusedSignals = true;
                properties.AskBeforeRestartMeasuring = true;
                properties.AutoRestartMeasuring = false;
                signals.RemoveAll();
            }
        }
    }
}
