/*
 * Checks that measurement configuration state survives a host restart on the same folder. The
 * first three tests run inside the shared fixture's WhileStopped and open consecutive Sessions on
 * one fresh temporary folder: the first session changes triggers, recorders, signals or options,
 * and later sessions start a new host on that folder and assert what came back. All tests reach
 * the configuration through the MeasurementSignalList.Instance singleton. The last test uses
 * whatever host is current. It captures the console, checks the error stack for a refused recorder
 * start, and removes the recorder it added.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using torneTec.Common.Automation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Host;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

namespace torneTec.MeasurementConfiguration.Tests
{
    /// <summary>Save and load with the experiment, the options, and the legacy error stacks.</summary>
    [Collection("host")]
    public class PersistenceTests
    {
        private readonly StartedHost started;

        public PersistenceTests(StartedHost started)
        {
            this.started = started;
        }

        /// <summary>
        /// Builds only a path: nothing is created here, and each call gives a different random
        /// name, so one test's stored configuration can't leak into another test's sessions.
        /// </summary>
        private static string NewFolder() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// Walks the enumerator through Program.Enumerate, casts each item to T and projects it,
        /// keeping the enumeration order, so equality asserts on the result also check the
        /// collection's own order.
        /// </summary>
        private static string[] Names<T>(System.Collections.IEnumerator items, Func<T, string> name) => Program.Enumerate(items).Cast<T>().Select(name).ToArray();

        /// <summary>
        /// Expression-bodied, so it reads the singleton on every access; after a restart it returns
        /// the new host's recorder list, not one captured earlier.
        /// </summary>
        private static IXaRecorders Recorders => (IXaRecorders)MeasurementSignalList.Instance.AutomationRecorders;

        /// <summary>Starts the host on the folder with the example's platform, runs the action and stops the host.</summary>
        private static void Session(string folder, Action<Program> action)
        {
            Program host = Program.Start(folder, "platform.xml");
            try
            {
                action(host);
            }
            finally
            {
                // Stopping in finally means a failed assertion still shuts the host down, so the
                // next Session can start on the same folder and WhileStopped can restore the
                // shared host.
                Program.Stop(host);
            }
        }

        [Fact]
        public void ConfigurationStoredBehindTheLicenceCheckComesBackInAFreshStartOnTheSameFolder()
        {
            string folder = NewFolder();
            started.WhileStopped(() =>
            {
                Session(folder, host =>
                {
                    var durations = (IXaMeasurementDurationTriggers)MeasurementSignalList.Instance.AutomationDurationTriggers;
                    var sampleCounts = (IXaMeasurementSampleCountTriggers)MeasurementSignalList.Instance.AutomationSampleCountTriggers;
                    // Duration B is assigned the integer 4, which reads back as the double 4.0 in
                    // the second session.
                    durations.Add("Duration A").Duration = 2.5;
                    durations.Add("Duration B").Duration = 4;
                    sampleCounts.Add("Samples A").SampleCount = 50;
                    sampleCounts.Add("Samples B").SampleCount = 70;
                    IXaMeasurementPlatform platform = host.Platforms.Item("MicroAutoBox");
                    // Trigger A becomes the start trigger of "Triggered duration" and Trigger B
                    // the start trigger of "Triggered samples"; both get timeout 3 with the
                    // timeout enabled, and only their delays differ.
                    foreach (var (name, delay, raster) in new[] { ("Trigger A", 0.25, "Triggered duration"), ("Trigger B", 0.5, "Triggered samples") })
                    {
                        IXaMeasurementTrigger trigger = platform.PlatformTriggers.Add(name);
                        (trigger.Delay, trigger.Timeout, trigger.UseTimeout) = (delay, 3, true);
                        ((IXaMeasurementTriggeredRaster)platform.Rasters.Item(raster)).StartTrigger = trigger;
                    }

                    // Each recorder gets the description "Stored " plus its name, and start index
                    // 7 or 9; the second session checks the values for Recorder B.
                    foreach (var (name, index) in new[] { ("Recorder A", 7), ("Recorder B", 9) })
                    {
                        IXaMainRecorder recorder = Recorders.Add(name);
                        (recorder.Description, recorder.AutomaticNamingStartIndex) = ("Stored " + name, index);
                    }

                    ((IXaMeasurementTriggeredRaster)platform.Rasters.Item("Triggered duration")).StopTrigger = durations.Item("Duration B");
                    (Recorders.Item("Recorder A").BaseFileName, Recorders.Item("Recorder B").BaseFileName) = ("run.mf4", "run.csv");
                    (Recorders.Item("Recorder B").StopCondition.Type, Recorders.Item("Recorder B").StopCondition.Enabled) = (StopConditionType.SpecifiedTrigger, true);
                    // Speed goes both into the host's signals and into Recorder A, while Throttle
                    // is only added to the host, so the second session can tell the recorder's own
                    // signal list from the host's.
                    Recorders.Item("Recorder A").Signals.Insert(host.Signals.Add("MicroAutoBox(Periodic 10 ms)://Engine/Speed"));
                    host.Signals.Add("MicroAutoBox(Triggered samples)://Engine/Throttle");

                    // What the full edition's save calls; the product mode stays the runtime edition's.
                    MeasurementSignalList.Instance.Serializer.CreateSectionsTree();
                });

                // A new host on the same folder; every value below was set only in the first
                // session.
                Session(folder, host =>
                {
                    var durations = (IXaMeasurementDurationTriggers)MeasurementSignalList.Instance.AutomationDurationTriggers;
                    var sampleCounts = (IXaMeasurementSampleCountTriggers)MeasurementSignalList.Instance.AutomationSampleCountTriggers;
                    Assert.Equal((2.5, 4.0), (durations.Item("Duration A").Duration, durations.Item("Duration B").Duration));
                    Assert.Equal((50, 70), (sampleCounts.Item("Samples A").SampleCount, sampleCounts.Item("Samples B").SampleCount));
                    IXaMeasurementPlatform platform = host.Platforms.Item("MicroAutoBox");
                    IXaMeasurementTrigger triggerB = platform.PlatformTriggers.Item("Trigger B");
                    Assert.Equal((0.5, 3.0, true), (triggerB.Delay, triggerB.Timeout, triggerB.UseTimeout));
                    Assert.Equal("Trigger A", ((IXaMeasurementTrigger)((IXaMeasurementTriggeredRaster)platform.Rasters.Item("Triggered duration")).StartTrigger).Name);
                    Assert.Equal("Trigger B", ((IXaMeasurementTrigger)((IXaMeasurementTriggeredRaster)platform.Rasters.Item("Triggered samples")).StartTrigger).Name);
                    // Each signal becomes "raster|variable" and the list is sorted, so this assert
                    // checks the set of restored signals but not their order.
                    Assert.Equal(
                        new[] { "Periodic 10 ms|Engine/Speed", "Triggered samples|Engine/Throttle" },
                        Names<IXaMeasurementSignal>(host.Signals.GetEnumerator(), signal => signal.RasterName + "|" + signal.VariableName).OrderBy(name => name));
                    Assert.Equal(("Stored Recorder B", 9), (Recorders.Item("Recorder B").Description, Recorders.Item("Recorder B").AutomaticNamingStartIndex));
                    Assert.Equal("Duration B", ((IXaMeasurementDurationTrigger)((IXaMeasurementTriggeredRaster)platform.Rasters.Item("Triggered duration")).StopTrigger).Name);
                    Assert.Equal(("run.mf4", "run.csv"), (Recorders.Item("Recorder A").BaseFileName, Recorders.Item("Recorder B").BaseFileName));
                    Recorders.Item("Recorder B").StopCondition.Enabled = true;
                    Assert.Equal(StopConditionType.SpecifiedTrigger, Recorders.Item("Recorder B").StopCondition.Type);
                    Assert.Equal("MicroAutoBox(Periodic 10 ms)://Engine/Speed", Recorders.Item("Recorder A").Signals.Item(0).Definition);

                    // Unchanged default triggers are not stored (the replaced stop trigger is not restored), restored ones are not doubled.
                    Assert.Equal(new[] { "Trigger A", "Trigger B" }, Names<IXaMeasurementTrigger>(platform.PlatformTriggers.GetEnumerator(), trigger => trigger.Name));
                    Assert.Equal(new[] { "Duration A", "Duration B" }, Names<IXaMeasurementDurationTrigger>(durations.GetEnumerator(), trigger => trigger.Name));
                    // "Sample count trigger 1" and "Recorder 1" are present in a fresh start and
                    // are listed ahead of the stored items, each just once.
                    Assert.Equal(new[] { "Sample count trigger 1", "Samples A", "Samples B" }, Names<IXaMeasurementSampleCountTrigger>(sampleCounts.GetEnumerator(), trigger => trigger.Name));
                    Assert.Equal(new[] { "Recorder 1", "Recorder A", "Recorder B" }, Names<IXaMainRecorder>(Recorders.GetEnumerator(), recorder => recorder.Name));
                });
            });
        }

        [Fact]
        public void RuntimeEditionStoresTheRecordersOfANewExperiment()
        {
            string folder = NewFolder();
            started.WhileStopped(() =>
            {
                // The folder starts empty. The recorder added here, with description "Runtime" and
                // index 4, must come back in the next session.
                Session(folder, host => (Recorders.Add("Recorder A").Description, Recorders.Item("Recorder A").AutomaticNamingStartIndex) = ("Runtime", 4));

                // Both fields are changed here. The third session shows which of the two the
                // runtime edition writes back.
                Session(folder, host =>
                {
                    Assert.Equal(new[] { "Recorder 1", "Recorder A" }, Names<IXaMainRecorder>(Recorders.GetEnumerator(), recorder => recorder.Name));
                    Assert.Equal(("Runtime", 4), (Recorders.Item("Recorder A").Description, Recorders.Item("Recorder A").AutomaticNamingStartIndex));
                    (Recorders.Item("Recorder A").Description, Recorders.Item("Recorder A").AutomaticNamingStartIndex) = ("Changed", 6);
                });

                // With a stored tree, the runtime edition updates only the recorders' automatic naming start index.
                Session(folder, host => Assert.Equal(("Runtime", 6), (Recorders.Item("Recorder A").Description, Recorders.Item("Recorder A").AutomaticNamingStartIndex)));
            });
        }

        [Fact]
        public void OptionsChangedThroughThePageBindingsAreStoredAndReadBack()
        {
            string folder = NewFolder();
            // Relative to the test output directory: four levels up, then into the source tree, so
            // the test reads the page as it is in the sources.
            string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/MeasurementConfiguration/Manager/ConfigurationPropertyPage.xaml");
            // Collects only attribute values that are exactly "{Binding Name}" with one word as
            // the path, in document order; bindings with converters or other settings are not
            // matched.
            var bindings = XDocument.Load(page).Descendants().SelectMany(control => control.Attributes())
                .Select(attribute => Regex.Match(attribute.Value, @"^\{Binding (\w+)\}$")).Where(match => match.Success).Select(match => match.Groups[1].Value);
            // Pins the page's bindings to these six in this order, so adding, removing or moving a
            // simple binding on the page fails here until the list and the checks below are
            // updated.
            Assert.Equal(
                new[] { "MeasureContinuouslyBinding", "AddAllVisualizedMeasurementsBinding", "AutoRestartMeasuringBinding", "AskBeforeRestartMeasuringBinding", "DefaultAutoRepeatBehaviorBinding", "MaximumNumberOfDisplayedRastersBinding" },
                bindings);
            started.WhileStopped(() =>
            {
                Session(folder, host =>
                {
                    // The options dialog asks for the pages: PageRequested adds this one with its WPF control, which Mono can't create.
                    MeasurementConfigurationProperties options = MeasurementSignalList.Instance.GeneralProperties;
                    host.Options.Pages.Add(options, null);
                    (options.AutoRestartMeasuringBinding, options.DefaultAutoRepeatBehaviorBinding, options.MaximumNumberOfDisplayedRastersBinding) = (true, AutoRepeatBehaviorType.RepeatPreTrigger, 50);
                    host.Options.Close(true);
                    // Still 20, not the 50 set through the binding, which shows that OK alone does
                    // not apply the bindings.
                    Assert.Equal(20, options.MaximumNumberOfDisplayedRasters);

                    // The page's check boxes and combo boxes mark it modified (RaiseModifiedChanged, whose WPF event data Mono
                    // can't load: set as it sets it); then OK saves the bound values.
                    host.Options.Pages.Add(options, null);
                    typeof(MeasurementConfigurationProperties).GetProperty(nameof(options.IsModified)).SetValue(options, true);
                    host.Options.Close(true);
                    // The saved values are read from the registered service rather than from the
                    // page object; only the auto repeat behavior is taken from the options object.
                    var saved = Common.Types.Utilities.ServiceAccess.GetService<IMeasurementConfigurationProperties>();
                    Assert.Equal((true, AutoRepeatBehaviorType.RepeatPreTrigger, 50), (saved.AutoRestartMeasuring, options.DefaultAutoRepeatBehavior, saved.MaximumNumberOfDisplayedRasters));
                });

                Session(folder, host =>
                {
                    MeasurementConfigurationProperties options = MeasurementSignalList.Instance.GeneralProperties;
                    // A new host on the same folder reads the three options back from storage.
                    Assert.Equal((true, AutoRepeatBehaviorType.RepeatPreTrigger, 50), (options.AutoRestartMeasuring, options.DefaultAutoRepeatBehavior, options.MaximumNumberOfDisplayedRasters));
                    var raster = (IXaMeasurementTriggeredRaster)host.Platforms.Item("MicroAutoBox").Rasters.Item("Triggered samples");
                    // The stored default auto repeat behavior also reaches an existing triggered
                    // raster after the restart.
                    Assert.Equal(AutoRepeatBehaviorType.RepeatPreTrigger, raster.AutoRepeatBehavior);
                });
            });
        }

        [Fact]
        public void FailedRecorderStartShowsItsErrorStackAndThrowsWhileAutomated()
        {
            // Runs against the current host without its own session, so the finally block below
            // must undo the recorder and console changes for later tests.
            Recorders.Add("Recorder inactive");
            // Looks up the manager-side object behind the automation recorder just added, by
            // matching its name.
            Manager.Recording.Recorder recorder = MeasurementSignalList.Instance.Recorders.First<Manager.Recording.Recorder>(r => r.Name == "Recorder inactive");
            recorder.IsActive = false;
            TextWriter console = Console.Out;
            var shown = new StringWriter();
            try
            {
                Console.SetOut(shown);
                // Without the automation flag, a start on an inactive recorder reports failure by
                // returning false rather than throwing.
                Assert.False(recorder.StartNow());
                // Inside this scope the same refusal surfaces as a COMException carrying the
                // message; disposing the flag ends that mode before the finally block runs.
                using (new AutomationFlag())
                {
                    var refused = Assert.Throws<COMException>(() => { recorder.StartTriggered(); });
                    Assert.Contains("Recorder 'Recorder inactive' is not active", refused.Message);
                }
            }
            finally
            {
                // The console is restored before the asserts, so a failing assert still leaves
                // output going to the real console.
                Console.SetOut(console);
                Recorders.Item("Recorder inactive").Remove();
            }

            // The captured output carries the severity and the "Measure Data Management" source
            // ahead of the message, shown for the StartNow call and for the automated start.
            Assert.Contains("SeverityError: Measure Data Management: Recorder 'Recorder inactive' is not active", shown.ToString());
            // The reference kept from above is still checked after the automation recorder was
            // removed: neither start attempt left it acquiring.
            Assert.NotEqual(RecorderState.Acquiring, recorder.State);
        }
    }
}
