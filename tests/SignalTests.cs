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
                IXaMeasurementSignal gear = signals.Add("MicroAutoBox()://Gear");

                Assert.Equal(new[] { "MicroAutoBox|Periodic 10 ms|Engine/Speed", "MicroAutoBox|Periodic 10 ms|Gear", "MicroAutoBox|Triggered samples|Engine/Throttle" }, Listed(signals));
                Assert.Equal("MicroAutoBox(Periodic 10 ms)://Gear", gear.Definition);
                signals.Add("MicroAutoBox(Periodic 10 ms)://Engine/Speed");
                Assert.Equal(3, signals.Count);
                Assert.Throws<ArgumentException>(() => signals.Add("MicroAutoBox()://Engine/Unknown"));
                Assert.False(MeasurementSignalList.CanBeMeasured(new VariableIdentifier("Platform_1", null, "Engine/Unknown")));

                gear.RasterName = "Triggered duration";
                Assert.Throws<ArgumentException>(() => gear.RasterName = "No such raster");
                Assert.True(signals.Contains("MicroAutoBox(Triggered duration)://Gear"));
                Assert.False(signals.Contains("MicroAutoBox(Periodic 10 ms)://Gear"));

                signals.Item("MicroAutoBox(Triggered duration)://Gear").Remove();
                Assert.Equal(new[] { "MicroAutoBox|Periodic 10 ms|Engine/Speed", "MicroAutoBox|Triggered samples|Engine/Throttle" }, Listed(signals));
            }
            finally
            {
                signals.RemoveAll();
            }

            Assert.Equal(0, signals.Count);
        }
    }
}
