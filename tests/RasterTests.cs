/*
 * Tests rasters, triggered rasters and triggers on the shared host. The first two tests publish
 * rasters.xml through PublishRasterBox and withdraw its device Platform_2 in a finally block; the
 * third works on host triggers and on a trigger of the base platform without publishing. The
 * duration and sample-count trigger collections belong to MeasurementSignalList.Instance, so their
 * counts are taken before publishing and compared at the end, to check that nothing the test or
 * the publishing added is left behind.
 */
using System;
using System.Linq;
using torneTec.Common.Automation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.Infrastructure.FeatureFlags;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

namespace torneTec.MeasurementConfiguration.Tests
{
    /// <summary>Rasters, triggered rasters and triggers of a published platform with rasters of every kind (rasters.xml).</summary>
    [Collection("host")]
    public class RasterTests
    {
        /// <summary>
        /// Shared host fixture injected for the "host" collection.
        /// </summary>
        private readonly StartedHost started;

        public RasterTests(StartedHost started)
        {
            this.started = started;
        }

        /// <summary>
        /// Publishes rasters.xml and returns the platform by name; callers withdraw it by device id
        /// Platform_2.
        /// </summary>
        private IXaMeasurementPlatform PublishRasterBox()
        {
            started.Host.Publish("rasters.xml");
            return started.Host.Platforms.Item("RasterBox");
        }

        [Fact]
        public void RasterIsSetAsDefaultSupportsItsPlatformsVariablesAndHardwarePollingRasterIsEnabledAndDisabled()
        {
            IXaMeasurementPlatform platform = PublishRasterBox();
            try
            {
                var duration = (IXaMeasurementRaster)platform.Rasters.Item("Duration");
                duration.SetAsDefault();
                Assert.Equal("Duration", ((IXaMeasurementRaster)platform.Rasters.DefaultRaster).Name);
                // Item accepts an int and a short index, and both must return the same raster.
                Assert.Equal(((IXaMeasurementRaster)platform.Rasters.Item(1)).Name, ((IXaMeasurementRaster)platform.Rasters.Item((short)1)).Name);
                // A definition with an empty raster part is accepted; a variable of another
                // platform is not supported by this raster.
                Assert.True(duration.IsVariableSupported("RasterBox()://Speed"));
                Assert.False(duration.IsVariableSupported("MicroAutoBox()://Gear"));

                // Enabling a hardware polling raster adds it to Rasters and disabling it takes it
                // out again.
                Assert.Equal(2, platform.HardwarePollingRasters.Count);
                IXaMeasurementHardwarePollingRaster hardwarePolling = platform.HardwarePollingRasters.Item("HWP 10 ms");
                hardwarePolling.Enabled = true;
                Assert.True(platform.Rasters.Contains("HWP 10 ms"));
                hardwarePolling.Enabled = false;
                Assert.False(platform.Rasters.Contains("HWP 10 ms"));
            }
            finally
            {
                started.Host.Withdraw("Platform_2");
            }
        }

        [Fact]
        public void TriggeredRasterTakesStopTriggersOfItsKindAndFollowsCapture()
        {
            // Both collections are global, so these counts are compared with the counts at the end
            // of the test.
            var durationTriggers = (IXaMeasurementDurationTriggers)MeasurementSignalList.Instance.AutomationDurationTriggers;
            var sampleCountTriggers = (IXaMeasurementSampleCountTriggers)MeasurementSignalList.Instance.AutomationSampleCountTriggers;
            int durations = durationTriggers.Count;
            int sampleCounts = sampleCountTriggers.Count;
            IXaMeasurementPlatform platform = PublishRasterBox();
            try
            {
                var samples = (IXaMeasurementTriggeredRaster)platform.Rasters.Item("Samples");
                var duration = (IXaMeasurementTriggeredRaster)platform.Rasters.Item("Duration");

                // The default stop triggers are kept so they can be removed below.
                var defaultDurationTrigger = (IXaMeasurementDurationTrigger)duration.StopTrigger;
                var defaultSampleCountTrigger = (IXaMeasurementSampleCountTrigger)samples.StopTrigger;
                IXaMeasurementDurationTrigger durationTrigger = durationTriggers.Add("Duration 12");
                duration.StopTrigger = durationTrigger;
                // A duration trigger cannot stop a sample-count raster, so the samples raster gets
                // a sample-count trigger instead.
                Assert.Throws<ArgumentException>(() => samples.StopTrigger = durationTrigger);
                samples.StopTrigger = sampleCountTriggers.Add("Samples 12");
                Assert.Equal("Duration 12", ((IXaMeasurementDurationTrigger)duration.StopTrigger).Name);
                Assert.Equal("Samples 12", ((IXaMeasurementSampleCountTrigger)samples.StopTrigger).Name);
                // A platform trigger is accepted as stop trigger of the duration raster as well.
                duration.StopTrigger = platform.PlatformTriggers.Add("Stop 12");
                Assert.Equal("Stop 12", ((IXaMeasurementTrigger)duration.StopTrigger).Name);
                // Samples 12 stays assigned and is not removed here, yet the final count check
                // still expects the original number.
                defaultDurationTrigger.Remove();
                defaultSampleCountTrigger.Remove();
                durationTrigger.Remove();

                // An additional triggered raster gets a sample-count stop trigger, like its
                // original.
                IXaMeasurementAdditionalTriggeredRaster additional = samples.AddAdditionalRaster("Samples 12 more");
                Assert.IsAssignableFrom<IXaMeasurementSampleCountTrigger>(additional.StopTrigger);

                samples.AutoRepeatBehavior = AutoRepeatBehaviorType.EndBeforeTrigger;
                Assert.Equal(AutoRepeatBehaviorType.EndBeforeTrigger, samples.AutoRepeatBehavior);
                samples.Downsampling = 4;
                Assert.Equal(4, samples.Downsampling);
                // A downsampling of 0 is refused.
                Assert.Throws<ArgumentException>(() => samples.Downsampling = 0);

                // Capture goes Standby, Measuring, Standby across one start and stop.
                Assert.Equal(CaptureState.Standby, samples.CaptureState);
                samples.StartCapture();
                Assert.Equal(CaptureState.Measuring, samples.CaptureState);
                samples.StopCapture();
                Assert.Equal(CaptureState.Standby, samples.CaptureState);
            }
            finally
            {
                started.Host.Withdraw("Platform_2");
            }

            // With the platform-trigger feature on, the start triggers are domain triggers; the stop triggers go with the platform too.
            started.Host.FeatureFlags.Enable<PlatformTriggerFeatureFlag>();
            try
            {
                // Publishing and withdrawing under the flag must also leave the trigger counts
                // unchanged.
                PublishRasterBox();
                started.Host.Withdraw("Platform_2");
            }
            finally
            {
                // The flag is switched off again even when publishing fails.
                started.Host.FeatureFlags.Disable<PlatformTriggerFeatureFlag>();
            }

            Assert.Equal(durations, durationTriggers.Count);
            Assert.Equal(sampleCounts, sampleCountTriggers.Count);
        }

        [Fact]
        public void TriggersRefuseTakenNamesAndMappingsADuplicateSymbol()
        {
            // The concrete HostTriggers type provides AddHostTrigger, which gives each new trigger
            // a distinct name.
            var hostTriggers = (HostTriggers)MeasurementSignalList.Instance.HostTriggers;
            HostTrigger first = hostTriggers.AddHostTrigger();
            HostTrigger second = hostTriggers.AddHostTrigger();
            // Inside the AutomationFlag scope, taking a used name throws
            // ArgumentOutOfRangeException; the assertion after the block shows the name was not
            // changed.
            using (new AutomationFlag())
            {
                Assert.Throws<ArgumentOutOfRangeException>(() => second.Name = first.Name);
            }

            Assert.NotEqual(first.Name, second.Name);
            first.Remove();
            second.Remove();

            IXaMeasurementTrigger trigger = started.Host.Platforms.Item("MicroAutoBox").PlatformTriggers.Add("Trigger 12");
            var mappings = (IXaMeasurementVariableMappings)trigger.VariableMappings;
            // A second mapping with symbol X1 is refused and the first mapping to Engine/Speed is
            // kept.
            mappings.Add("X1", "Engine/Speed");
            Assert.Throws<ArgumentException>(() => mappings.Add("X1", "Gear"));
            Assert.Equal(1, mappings.Count);
            Assert.Equal("Engine/Speed", mappings.Item("X1").VariableName);
            mappings.Item("X1").Remove();
            Assert.False(mappings.Contains("X1"));
            trigger.Remove();
        }
    }
}
