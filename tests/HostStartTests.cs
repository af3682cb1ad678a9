/*
 * Provides the started host that every test class in the "host" collection shares, and checks what
 * that host shows after starting. StartedHost creates a temporary experiment folder with the
 * calculated variables container, starts the host program on it and publishes the example
 * platform. xUnit builds it once for the collection and disposes it after the last test, which
 * stops whichever host is current. WhileStopped stops that host, runs a test's own sessions and
 * then replaces Host with a freshly started one. The tests here cover the published platform's
 * rasters, withdrawing and republishing it, and the global measurement start and stop, including a
 * failing start step.
 */
using System;
using System.IO;
using System.Linq;
using torneTec.ControlDeskSequenceController.Callbacks;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.Host;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.MeasurementConfiguration.Tests
{
    /// <summary>The component started by the host example, with the example's platform published.</summary>
    public sealed class StartedHost : IDisposable
    {
        public StartedHost()
        {
            // A random name under the temp folder gives each start its own experiment folder.
            string experimentFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(experimentFolder);
            // File.Copy throws if calculated.cvx is missing from the working directory, so the
            // host never starts without the container.
            File.Copy("calculated.cvx", Path.Combine(experimentFolder, CalculatedVariablesContainer.FileName)); // the experiment's calculated variables' rasters
            Host = Program.Start(experimentFolder);
            // Publishing after Start makes the platform and its rasters visible through
            // Host.Platforms.
            Host.Publish("platform.xml");
        }

        /// <summary>
        /// The setter is private so that only WhileStopped can swap in a newly started host.
        /// </summary>
        public Program Host { get; private set; }

        /// <summary>
        /// Dispose stops the host that is current at the time, including one started again by
        /// WhileStopped.
        /// </summary>
        public void Dispose() => Program.Stop(Host);

        /// <summary>Stops the host, runs the action (which may start and stop hosts of its own) and starts the host again.</summary>
        public void WhileStopped(Action action)
        {
            // The shared host is stopped first so the action can start hosts of its own.
            Program.Stop(Host);
            try
            {
                action();
            }
            finally
            {
                // This runs in finally, so the shared host comes back even when the action throws.
                // A new StartedHost is built only for its Host, which means a new temp folder and
                // a newly published platform.
                Host = new StartedHost().Host;
            }
        }
    }

    /// <summary>
    /// Ties the collection name "host" to StartedHost as a fixture shared by every class marked
    /// [Collection("host")].
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<StartedHost>
    {
    }

    [Collection("host")]
    public class HostStartTests
    {
        private readonly StartedHost started;

        public HostStartTests(StartedHost started)
        {
            this.started = started;
        }

        [Fact]
        public void StartedComponentShowsThePublishedPlatformWithItsRasters()
        {
            IXaMeasurementPlatform platform = started.Host.Platforms.Item("MicroAutoBox");

            // Program.Enumerate turns the non-generic enumerator into a sequence, and each raster
            // is formatted as name:period. The 10 ms raster, for example, yields "Periodic 10
            // ms:0.01".
            var rasters = Program.Enumerate(platform.Rasters.GetEnumerator()).Cast<IXaMeasurementRaster>()
                .Select(raster => $"{raster.Name}:{raster.SamplingPeriod}").ToList();
            Assert.Equal(new[] { "Periodic 10 ms:0.01", "Triggered duration:0.005", "Triggered samples:0.001" }, rasters);
        }

        [Fact]
        public void WithdrawnPlatformLeavesTheExperimentAndComesBackWhenPublishedAgain()
        {
            // The platform is withdrawn by its identifier "Platform_1" yet checked under its
            // display name.
            started.Host.Withdraw("Platform_1");
            Assert.False(started.Host.Platforms.Contains("MicroAutoBox"));

            // Publishing again puts the platform back with all three rasters, leaving the shared
            // host as later tests expect it.
            started.Host.Publish("platform.xml");
            Assert.Equal(3, started.Host.Platforms.Item("MicroAutoBox").Rasters.Count);
        }

        [Fact]
        public void GlobalMeasurementStartsAndStopsThroughTheSequences()
        {
            // The acquisition service reports whether a measurement is currently running.
            var acquisition = Common.Types.Utilities.ServiceAccess.GetService<Common.MeasurementConfiguration.IAcquisition>();

            Manager.MeasurementSignalList.Instance.StartMeasurement();
            Assert.True(acquisition.IsMeasuring);

            Manager.MeasurementSignalList.Instance.StopMeasurement();
            Assert.False(acquisition.IsMeasuring);

            // Another step of the start refuses: the host hears of the failed start, and the step's rollback ends the measurement.
            var start = (StartGlobalMeasurementSequence)started.Host.SequenceController.GetSequence(SequenceTypes.StartGlobalMeasurement);
            // failed counts MeasurementStartingFailed events, and refuse throws from the finalize
            // step to stand in for a device that refuses to start.
            int failures = 0;
            Action failed = () => failures++;
            CSCStepHandler refuse = context => throw new InvalidOperationException("The device refuses to start.");
            started.Host.MeasureDataManagement.MeasurementStartingFailed += failed;
            start.FinalizeGlobalMeasurementStart += refuse;
            // Both handlers are unsubscribed in finally so the shared host's start sequence does
            // not keep the refusing step.
            try
            {
                // No exception is expected here: the failure is reported through the event instead
                // of propagating out of StartMeasurement.
                Manager.MeasurementSignalList.Instance.StartMeasurement();
            }
            finally
            {
                start.FinalizeGlobalMeasurementStart -= refuse;
                started.Host.MeasureDataManagement.MeasurementStartingFailed -= failed;
            }

            // Exactly one failure notification is expected, and the measurement is off again after
            // the rollback.
            Assert.Equal(1, failures);
            Assert.False(acquisition.IsMeasuring);
        }
    }
}
