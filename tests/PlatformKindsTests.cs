/*
 * Tests the data-logging platforms, the calculated-variables platform and a multiprocessor
 * platform through the automation interfaces of the shared host that the "host" collection
 * supplies. Each test publishes a platform description file onto the started host and withdraws it
 * by device id in a finally block, so later tests in the collection see the host's base platforms
 * again. The data-logging collection is reached through the acquisition service, and item names
 * are read with Names so they can be compared in order against expected arrays. The last test
 * starts a host of its own inside started.WhileStopped, with a calculated-variables file copied
 * into a new temp folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.Host;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

namespace torneTec.MeasurementConfiguration.Tests
{
    /// <summary>Data-logging, calculated-variables and multiprocessor platforms, described by own files.</summary>
    [Collection("host")]
    public class PlatformKindsTests
    {
        /// <summary>
        /// Shared host fixture that xUnit injects for the "host" collection; every test here
        /// publishes onto it or works on its lists.
        /// </summary>
        private readonly StartedHost started;

        public PlatformKindsTests(StartedHost started)
        {
            this.started = started;
        }

        /// <summary>
        /// Looked up again on each access; the double cast throws InvalidCastException if the
        /// acquisition service does not implement the provider interface.
        /// </summary>
        private static IXaDataLoggerPlatforms DataLoggingPlatforms =>
            (IXaDataLoggerPlatforms)((IToolAutomationObjectsProvider)ServiceAccess.GetService<IAcquisition>()).AutomationDataLoggingPlatforms;

        /// <summary>
        /// Walks a non-generic enumerator through Program.Enumerate, casts each item to T and
        /// applies the selector, keeping enumeration order so that Assert.Equal also checks order.
        /// Cast throws if an item is not a T.
        /// </summary>
        private static string[] Names<T>(System.Collections.IEnumerator items, Func<T, string> name) =>
            Program.Enumerate(items).Cast<T>().Select(name).ToArray();

        [Fact]
        public void DataLoggersAreAddedRenamedGivenSignalsActivatedStartedStoppedDeactivatedAndRemoved()
        {
            // Publishing datalogger.xml adds the LoggerBox platform, whose device id Platform_DL
            // is what the finally block withdraws.
            started.Host.Publish("datalogger.xml");
            try
            {
                // Only LoggerBox may be listed, so no other data-logging platform can be present
                // when this runs.
                Assert.Equal(new[] { "LoggerBox" }, Names<IXaDataLoggerPlatform>(DataLoggingPlatforms.GetEnumerator(), platform => platform.Name));
                IXaDataLoggers dataLoggers = DataLoggingPlatforms.Item("LoggerBox").DataLoggers;
                // The concrete Device is needed below for its template file and its IsLogging
                // flag.
                var device = (Device)started.Host.Devices.QueryDeviceInterface("Platform_DL");

                IXaDataLogger first = dataLoggers.Add("Logger 1");
                IXaDataLogger second = dataLoggers.Add("Logger 2");
                first.Name = "Logger A";
                second.Name = "Logger B";
                // Definitions take the form platform(raster)://variable; the two signals land in
                // two different rasters of the same logger.
                first.Signals.Add("LoggerBox(Sampled 10 ms)://Speed");
                first.Signals.Add("LoggerBox(Periodic 1 ms)://Torque");

                Assert.Equal(new[] { "Logger A", "Logger B" }, Names<IXaDataLogger>(dataLoggers.GetEnumerator(), logger => logger.Name));
                Assert.True(dataLoggers.Contains(first));
                // Periodic 1 ms is expected first although the Sampled 10 ms signal was added
                // first, so rasters are not listed in the order their signals were added.
                Assert.Equal(new[] { "Periodic 1 ms", "Sampled 10 ms" }, Names<IXaDataLoggerRaster>(first.Rasters.GetEnumerator(), raster => raster.Name));
                first.Activate();
                Assert.True(first.IsActive);
                // After activation the device's template file holds one signal element per logged
                // variable, with the variable attribute giving Speed and then Torque.
                Assert.Equal(new[] { "Speed", "Torque" }, XDocument.Load(device.DataLoggerTemplateFile).Root.Elements("signal").Select(signal => (string)signal.Attribute("variable")));
                first.Start();
                Assert.True(device.IsLogging);
                first.Stop();
                Assert.False(device.IsLogging);
                first.Deactivate();
                Assert.False(first.IsActive);
                // The logger can be removed once stopped and deactivated; the next test shows that
                // removal is refused while it is active.
                first.Remove();
                second.Remove();
                Assert.Equal(0, dataLoggers.Count);
            }
            finally
            {
                // Withdrawn by device id, not by the platform name LoggerBox.
                started.Host.Withdraw("Platform_DL");
            }
        }

        [Fact]
        public void DataLoggerRulesNamesSignalsWhileActiveOneActiveLoggerAndAdditionalRasters()
        {
            // Before publishing, the data-logging collection must not list the measurement
            // platform that platform.xml provides.
            Assert.False(DataLoggingPlatforms.Contains("MicroAutoBox"));
            started.Host.Publish("datalogger.xml");
            try
            {
                IXaDataLoggers dataLoggers = DataLoggingPlatforms.Item("LoggerBox").DataLoggers;
                IXaDataLogger first = dataLoggers.Add("Logger 1");
                IXaDataLogger second = dataLoggers.Add("Logger 2");

                // Taking another logger's name, or an empty name, is refused with
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => second.Name = "Logger 1");
                Assert.Throws<ArgumentException>(() => second.Name = string.Empty);
                // A logger with no signals cannot be activated; signals are added before the next
                // Activate.
                Assert.Throws<InvalidOperationException>(() => first.Activate());
                first.Signals.Add("LoggerBox(Periodic 1 ms)://Speed");
                second.Signals.Add("LoggerBox(Periodic 1 ms)://Torque");
                first.Activate();
                // While first is active, removing it, renaming it and adding a signal each throw a
                // COMException rather than the ArgumentException above; Assert.All requires each
                // message to contain the same fixed text.
                var refusedWhileActive = new Action[] { () => first.Remove(), () => first.Name = "Logger X", () => first.Signals.Add("LoggerBox(Periodic 1 ms)://Torque") };
                Assert.All(refusedWhileActive, action => Assert.Contains("41/10/47", Assert.Throws<COMException>(action).Message));
                // Activating second switches first off instead of failing, so only second is
                // active afterwards.
                second.Activate();
                Assert.False(first.IsActive);
                Assert.True(second.IsActive);
                second.Deactivate();

                // first holds only a Periodic 1 ms signal, yet Sampled 10 ms is found in its
                // raster list.
                var raster = (IXaDataLoggerRaster)first.Rasters.Item("Sampled 10 ms");
                IXaDataLoggerAdditionalRaster additional = raster.AddAdditionalRaster("Sampled 10 ms (2)");
                Assert.Equal("Sampled 10 ms", additional.OriginalRaster.Name);
                additional.Remove();
                // Removing the additional raster leaves two rasters, so its original stays in
                // place.
                Assert.Equal(2, first.Rasters.Count);
            }
            finally
            {
                started.Host.Withdraw("Platform_DL");
            }
        }

        [Fact]
        public void CalculatedPlatformShowsItsRastersAndMeasuresCalculatedVariablesAndMultiprocessorPlatformShowsItsProcessorsRastersAndMappings()
        {
            // The calculated platform is on the started host without publishing, with exactly
            // these two rasters in this order.
            Assert.Equal(new[] { "Host 100 ms", "On source event" }, Names<IXaMeasurementRaster>(started.Host.Platforms.Item("Calculated").Rasters.GetEnumerator(), raster => raster.Name));
            IXaMeasurementSignals signals = started.Host.Signals;
            try
            {
                // The expected list also holds two signals of another platform that this block
                // does not add itself; both lists are sorted, so only membership is compared.
                signals.Add("Calculated(Host 100 ms)://Power");
                Assert.Equal(
                    new[] { "Calculated|Host 100 ms|Power", "MicroAutoBox|Periodic 10 ms|Engine/Speed", "MicroAutoBox|Periodic 10 ms|Engine/Throttle" },
                    Names<IXaMeasurementSignal>(signals.GetEnumerator(), signal => $"{signal.PlatformName}|{signal.RasterName}|{signal.VariableName}").OrderBy(text => text));
            }
            finally
            {
                // Clears the whole shared signal list, not only the signal added here.
                signals.RemoveAll();
            }

            // mp.xml publishes MultiBox, whose device id Platform_MP is withdrawn in the finally
            // block.
            started.Host.Publish("mp.xml");
            try
            {
                IXaMeasurementPlatform platform = started.Host.Platforms.Item("MultiBox");
                Assert.Equal(new[] { "Periodic 1 ms", "Triggered samples", "Slave 10 ms" }, Names<IXaMeasurementRaster>(platform.Rasters.GetEnumerator(), raster => raster.Name));

                // The first platform trigger's mappings are cast to the multiprocessor variant,
                // whose Add takes symbol, processor and variable.
                var mappings = (IXaMeasurementVariableMappingsMP)platform.PlatformTriggers.Item(0).VariableMappings;
                mappings.Add("X1", "Master", "Master/Speed");
                // Mapping a variable on the Slave processor, and pairing Master with a Slave
                // variable, are both refused, so only X1 remains.
                Assert.Throws<ArgumentException>(() => mappings.Add("X2", "Slave", "Slave/Torque"));
                Assert.Throws<ArgumentException>(() => mappings.Add("X3", "Master", "Slave/Torque"));
                Assert.Equal(1, mappings.Count);

                // MultiBox is also a data-logging platform; the definition names the processor
                // Master before the variable path Master/Speed.
                IXaDataLogger dataLogger = DataLoggingPlatforms.Item("MultiBox").DataLoggers.Add("MP logger");
                dataLogger.Signals.Add("MultiBox(Periodic 1 ms)://Master/Master/Speed");
                Assert.Equal(1, dataLogger.Signals.Count);
                dataLogger.Remove();
            }
            finally
            {
                started.Host.Withdraw("Platform_MP");
            }
        }

        [Fact]
        public void HostRenamesAPlatformChangesAProcessorsFileAndEditsACalculatedVariable()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The file is copied under the name the container expects, so the new host finds it in
            // its folder.
            File.Copy("calculated.cvx", Path.Combine(folder, CalculatedVariablesContainer.FileName));
            started.WhileStopped(() =>
            {
                // The host starts from the temp folder with three descriptions: platform.xml gives
                // Platform_1, mp.xml gives MultiBox, rasters.xml gives RasterBox (Platform_2).
                Program host = Program.Start(folder, "platform.xml", "mp.xml", "rasters.xml");
                try
                {
                    SignalManager signalManager = MeasurementSignalList.Instance.SignalManager;
                    var calculated = (CalculatedVariablesContainer)host.VariablesManagement.CalculatedVariables;
                    // Power is measured in two rasters, the calculated platform's own Host 100 ms
                    // and Periodic 10 ms, which Platform_1 also lists.
                    host.Signals.Add("Calculated(Host 100 ms)://Power");
                    host.Signals.Add("Calculated(Periodic 10 ms)://Power");
                    // The variable object of Power on the calculated device is the key for looking
                    // up its origin before and after the change.
                    var power = ((Device)host.Devices.QueryDeviceInterface(CalculatedVariablesContainer.PlatformId)).FindVariable("Power");
                    Assert.Equal("Platform_1", signalManager.FindSignalOrigin(power).RasterSourcePlatform.Name);
                    // Moving the raster source to RasterBox makes Platform_2 the source and
                    // removes the Power signal in Periodic 10 ms.
                    calculated.ChangeRasterSource("Power", "RasterBox");
                    Assert.Equal("Platform_2", signalManager.FindSignalOrigin(power).RasterSourcePlatform.Name);
                    Assert.DoesNotContain("Power in Periodic 10 ms", Names<IXaMeasurementSignal>(host.Signals.GetEnumerator(), signal => signal.VariableName + " in " + signal.RasterName));
                    // Removing the calculated variable removes all its remaining signals.
                    calculated.RemoveVariable("Power");
                    Assert.DoesNotContain("Power", Names<IXaMeasurementSignal>(host.Signals.GetEnumerator(), signal => signal.VariableName));

                    IXaDataLogger dataLogger = DataLoggingPlatforms.Item("MultiBox").DataLoggers.Add("MP logger");
                    dataLogger.Signals.Add("MultiBox(Periodic 1 ms)://Master/Master/Speed");
                    var speed = ((Device)host.Devices.QueryDeviceInterface("Platform_MP_Master")).FindVariable("Master/Speed");
                    // After the description file of the Master processor changes, the existing
                    // logger signal must refer to part Master 2.sdf yet still resolve to the same
                    // variable object read before the change.
                    host.VariablesManagement.ChangeVariableDescriptionFile("Platform_MP_Master", "Master 2.sdf");
                    // The origin is reached through the signal's internal object and its internal
                    // interface.
                    var origin = ((Manager.InternalInterfaces.ISignalInternal)((Common.Automation.Implementation.IInternalObjectProvider)dataLogger.Signals.Item(0)).InternalObject).Origin;
                    Assert.Equal(("Master 2.sdf", speed), (origin.VariableIdentifier.VariableDescriptionContainerPartName, origin.Variable));

                    // Renaming the device Platform_1 renames its measurement platform, which is
                    // then found under the new name.
                    host.Devices.Rename("Platform_1", "MicroAutoBox 2");
                    Assert.Equal("MicroAutoBox 2", host.Platforms.Item("MicroAutoBox 2").Name);
                }
                finally
                {
                    // Stops the own host even when an assertion has failed.
                    Program.Stop(host);
                }
            });
        }
    }
}
