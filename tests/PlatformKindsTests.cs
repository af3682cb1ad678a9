using System;
using System.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.Host;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

namespace torneTec.MeasurementConfiguration.Tests
{
    /// <summary>Data-logging, calculated-variables and multiprocessor platforms, described by own files.</summary>
    [Collection("host")]
    public class PlatformKindsTests
    {
        private readonly StartedHost started;

        public PlatformKindsTests(StartedHost started)
        {
            this.started = started;
        }

        private static IXaDataLoggerPlatforms DataLoggingPlatforms =>
            (IXaDataLoggerPlatforms)((IToolAutomationObjectsProvider)ServiceAccess.GetService<IAcquisition>()).AutomationDataLoggingPlatforms;

        private static string[] Names<T>(System.Collections.IEnumerator items, Func<T, string> name) =>
            Program.Enumerate(items).Cast<T>().Select(name).ToArray();

        [Fact]
        public void DataLoggersOfADataLoggingPlatformAreAddedRenamedAndRemoved()
        {
            started.Host.Publish("datalogger.xml");
            try
            {
                Assert.Equal(new[] { "LoggerBox" }, Names<IXaDataLoggerPlatform>(DataLoggingPlatforms.GetEnumerator(), platform => platform.Name));
                IXaDataLoggers dataLoggers = DataLoggingPlatforms.Item("LoggerBox").DataLoggers;

                IXaDataLogger first = dataLoggers.Add("Logger 1");
                IXaDataLogger second = dataLoggers.Add("Logger 2");
                first.Name = "Logger A";
                second.Name = "Logger B";

                Assert.Equal(new[] { "Logger A", "Logger B" }, Names<IXaDataLogger>(dataLoggers.GetEnumerator(), logger => logger.Name));
                Assert.Equal(new[] { "Periodic 1 ms", "Sampled 10 ms" }, Names<IXaDataLoggerRaster>(first.Rasters.GetEnumerator(), raster => raster.Name));
                second.Remove();
                Assert.Equal(1, dataLoggers.Count);
            }
            finally
            {
                started.Host.Withdraw("Platform_DL");
            }
        }

        [Fact]
        public void DataLoggerRulesRefuseTakenNamesAndActivationWithoutSignals()
        {
            Assert.False(DataLoggingPlatforms.Contains("MicroAutoBox"));
            started.Host.Publish("datalogger.xml");
            try
            {
                IXaDataLoggers dataLoggers = DataLoggingPlatforms.Item("LoggerBox").DataLoggers;
                IXaDataLogger first = dataLoggers.Add("Logger 1");
                IXaDataLogger second = dataLoggers.Add("Logger 2");

                Assert.Throws<ArgumentException>(() => second.Name = "Logger 1");
                Assert.Throws<ArgumentException>(() => second.Name = string.Empty);
                Assert.Throws<InvalidOperationException>(() => first.Activate());
                Assert.False(first.IsActive);

                var raster = (IXaDataLoggerRaster)first.Rasters.Item("Sampled 10 ms");
                IXaDataLoggerAdditionalRaster additional = raster.AddAdditionalRaster("Sampled 10 ms (2)");
                Assert.Equal("Sampled 10 ms", additional.OriginalRaster.Name);
                additional.Remove();
                Assert.Equal(2, first.Rasters.Count);
            }
            finally
            {
                started.Host.Withdraw("Platform_DL");
            }
        }

        [Fact]
        public void CalculatedPlatformShowsTheExperimentsCalculatedRastersAndMultiprocessorPlatformItsProcessorsRasters()
        {
            Assert.Equal(new[] { "Host 100 ms", "On source event" }, Names<IXaMeasurementRaster>(started.Host.Platforms.Item("Calculated").Rasters.GetEnumerator(), raster => raster.Name));

            started.Host.Publish("mp.xml");
            try
            {
                IXaMeasurementPlatform platform = started.Host.Platforms.Item("MultiBox");
                Assert.Equal(new[] { "Periodic 1 ms", "Triggered samples", "Slave 10 ms" }, Names<IXaMeasurementRaster>(platform.Rasters.GetEnumerator(), raster => raster.Name));

                var mappings = (IXaMeasurementVariableMappingsMP)platform.PlatformTriggers.Item(0).VariableMappings;
                mappings.Add("X1", "Master", "Master/Speed");
                Assert.Throws<ArgumentException>(() => mappings.Add("X2", "Slave", "Slave/Torque"));
                Assert.Throws<ArgumentException>(() => mappings.Add("X3", "Master", "Slave/Torque"));
                Assert.Equal(1, mappings.Count);
            }
            finally
            {
                started.Host.Withdraw("Platform_MP");
            }
        }
    }
}
