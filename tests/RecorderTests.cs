/*
 * Tests recorders of the shared acquisition: their conditions, states across start and stop,
 * signals, storage file names, locks while recording, and export and import. The recorder
 * collection and the measure-data object come from MeasurementSignalList.Instance, so each test
 * removes the recorders it adds in a finally block and resets AvailableTriggerRules to an empty
 * array. Trigger rules are made available as names on the measure data and fetched as objects
 * through Rule; Remove stops each recorder before removing it.
 */
using System;
using System.IO;
using torneTec.Host;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

namespace torneTec.MeasurementConfiguration.Tests
{
    [Collection("host")]
    public class RecorderTests
    {
        /// <summary>
        /// Initialised for each test instance, but both fields refer to objects held by the shared
        /// singleton.
        /// </summary>
        private readonly IXaRecorders recorders = (IXaRecorders)MeasurementSignalList.Instance.AutomationRecorders;

        private readonly MeasureDataManagement measureData = (MeasureDataManagement)MeasurementSignalList.Instance.MeasureDataManagementAccess;

        private readonly StartedHost started;

        public RecorderTests(StartedHost started)
        {
            this.started = started;
        }

        [Fact]
        public void RecordersKeepTheirConditionsAndFollowAStartStopCycle()
        {
            // These are the rule names Rule can look up below.
            measureData.AvailableTriggerRules = new[] { "Rule A", "Rule B" };
            IXaMainRecorder first = recorders.Add("Cycle 1"), second = recorders.Add("Cycle 2");
            try
            {
                first.StartCondition.Enabled = true;
                first.StartCondition.Trigger = Rule("Rule A");
                first.StartCondition.TriggerDelay = 0.5;
                first.StopCondition.Type = StopConditionType.SpecifiedTrigger;
                first.StopCondition.Enabled = true;
                first.StopCondition.Trigger = Rule("Rule B");
                second.StopCondition.Enabled = true;
                second.StopCondition.TimeLimit = 20;

                Assert.Equal(("Rule A", 0.5), (first.StartCondition.Trigger.Name, first.StartCondition.TriggerDelay));
                Assert.Equal((StopConditionType.SpecifiedTrigger, "Rule B"), (first.StopCondition.Type, first.StopCondition.Trigger.Name));
                Assert.Equal((StopConditionType.StopCondition, 20.0), (second.StopCondition.Type, second.StopCondition.TimeLimit));

                // first, started with true and an enabled start condition, waits in rsConfigured;
                // second, started with false, records at once.
                first.Start(true, false);
                second.Start(false, false);
                Assert.Equal((RecordingState.rsConfigured, RecordingState.rsRecordingData), (first.State, second.State));
                first.InvokeTrigger();
                Assert.Equal(RecordingState.rsRecordingData, first.State);
                // Between this count and the check, two Stop calls and two condition changes
                // together raise the ribbon's update count by exactly two.
                int ribbonUpdates = started.Host.Ribbon.Updates;
                first.Stop();
                second.Stop();
                Assert.Equal((RecordingState.rsIdle, RecordingState.rsIdle), (first.State, second.State));
                // Setting the type after disabling the condition does not enable it again.
                second.StopCondition.Enabled = false;
                second.StopCondition.Type = StopConditionType.SpecifiedTrigger;
                Assert.False(second.StopCondition.Enabled);
                Assert.Equal(ribbonUpdates + 2, started.Host.Ribbon.Updates);
                // Started with false, first records at once although its start condition is still
                // enabled.
                first.Start(false, false);
                Assert.Equal(RecordingState.rsRecordingData, first.State);
            }
            finally
            {
                Remove(first, second);
                measureData.AvailableTriggerRules = new string[0];
            }
        }

        [Fact]
        public void RecorderSignalsAreAddedAndRemoved()
        {
            IXaMeasurementSignals signals = started.Host.Signals;
            IXaMainRecorder recorder = recorders.Add("Signals 1");
            try
            {
                // Signals enter the measurement list first; the recorder takes the signal objects,
                // while Contains and Remove accept the definition string.
                IXaMeasurementSignal speed = signals.Add("MicroAutoBox(Periodic 10 ms)://Engine/Speed");
                IXaMeasurementSignal gear = signals.Add("MicroAutoBox(Triggered samples)://Gear");
                recorder.Signals.Insert(speed);
                recorder.Signals.Insert(gear);
                Assert.True(recorder.Signals.Contains("MicroAutoBox(Triggered samples)://Gear"));
                // Item(0) is the signal inserted first.
                Assert.Equal("Engine/Speed", recorder.Signals.Item(0).VariableName);

                recorder.Start(false, false);
                // Removing a signal while the recorder is running is refused.
                Assert.Throws<InvalidOperationException>(() => recorder.Signals.Remove(0));
                recorder.Stop();
                recorder.Signals.Remove("MicroAutoBox(Periodic 10 ms)://Engine/Speed");
                Assert.Equal(1, recorder.Signals.Count);

                // A signal that leaves the measurement signal list leaves the recorder.
                gear.Remove();
                Assert.Equal(0, recorder.Signals.Count);
            }
            finally
            {
                // The recorder is stopped and removed first, then the shared signal list is
                // emptied.
                Remove(recorder);
                signals.RemoveAll();
            }
        }

        [Fact]
        public void StorageSettingsTakeTheFileTypesOfTheFileNames()
        {
            IXaMainRecorder recorder = recorders.Add("Storage 1");
            string folder = Path.GetTempPath().TrimEnd('/', '\\');
            try
            {
                recorder.BaseFileName = "run.mf4";
                Assert.Equal("run.mf4", recorder.BaseFileName);
                // A base name without extension gets .mf4 added: "next" reads back as "next.mf4".
                recorder.BaseFileName = "next";
                Assert.Equal("next.mf4", recorder.BaseFileName);

                // Both a .csv and a .mat export path are accepted and read back unchanged.
                foreach (string exportFile in new[] { "run.csv", "run.mat" })
                {
                    recorder.ExportFullPath = Path.Combine(folder, exportFile);
                    Assert.Equal(Path.Combine(folder, exportFile), recorder.ExportFullPath);
                }

                // A .txt extension is refused for the base file name and for the export path.
                Assert.Throws<ArgumentException>(() => recorder.BaseFileName = "run.txt");
                Assert.Throws<ArgumentException>(() => recorder.ExportFullPath = Path.Combine(folder, "run.txt"));
            }
            finally
            {
                recorder.Remove();
            }
        }

        [Fact]
        public void WhileARecorderRecordsItsConditionsAreLockedAndItCannotBeRemoved()
        {
            IXaMainRecorder recorder = recorders.Add("Locked 1");
            try
            {
                // Triggering is refused before the recorder has started.
                Assert.Throws<InvalidOperationException>(() => recorder.InvokeTrigger());
                recorder.StopCondition.Enabled = true;
                // After Start, changes to either condition are refused.
                recorder.Start(true, false);
                Assert.Throws<InvalidOperationException>(() => recorder.StartCondition.Enabled = true);
                Assert.Throws<InvalidOperationException>(() => recorder.StopCondition.TimeLimit = 5);
                Assert.Throws<InvalidOperationException>(() => recorder.StopCondition.Type = StopConditionType.SpecifiedTrigger);

                // Once triggered, the write-to-file flag cannot be changed, the recorder cannot be
                // removed, and it stays listed.
                recorder.InvokeTrigger();
                Assert.Throws<InvalidOperationException>(() => recorder.WriteToFileEnabled = false);
                Assert.Throws<InvalidOperationException>(() => recorder.Remove());
                Assert.True(recorders.Contains("Locked 1"));

                recorder.Stop();
                // After Stop the conditions are editable again.
                recorder.StopCondition.TimeLimit = 5;
                Assert.Equal(5, recorder.StopCondition.TimeLimit);
            }
            finally
            {
                Remove(recorder);
            }
        }

        [Fact]
        public void ImportTakesANewNameRefusesATakenOneAndLeavesNothingOfAFailedImport()
        {
            measureData.AvailableTriggerRules = new[] { "Rule A" };
            IXaMainRecorder recorder = recorders.Add("Export 1");
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            string broken = Path.ChangeExtension(file, ".broken.xml");
            IXaMainRecorder imported = null;
            try
            {
                recorder.StartCondition.Enabled = true;
                recorder.StartCondition.Trigger = Rule("Rule A");
                recorder.StopCondition.Enabled = true;
                recorder.StopCondition.TimeLimit = 30;
                recorder.Export(file, true);
                // The count is taken after export and before importing.
                int count = recorders.Count;

                // The import carries over the start trigger and the time limit under the new name.
                imported = recorders.Import(file, "Import 1");
                Assert.Equal(("Rule A", 30.0), (imported.StartCondition.Trigger.Name, imported.StopCondition.TimeLimit));
                Assert.Throws<ArgumentException>(() => recorders.Import(file, "Export 1"));
                // The copy changes the exported RecordingCycleCount value from 1 to 0; importing
                // it is refused, and the count shows that only the first import was kept (count +
                // 1).
                File.WriteAllText(broken, File.ReadAllText(file).Replace(
                    "<Value Key=\"RecordingCycleCount\" Type=\"Int32\">1<", "<Value Key=\"RecordingCycleCount\" Type=\"Int32\">0<"));
                Assert.Throws<ArgumentException>(() => recorders.Import(broken, "Import 2"));
                Assert.Equal(count + 1, recorders.Count);
            }
            finally
            {
                // imported is still null if the first import failed; Remove skips null entries.
                Remove(recorder, imported);
                measureData.AvailableTriggerRules = new string[0];
                File.Delete(file);
                File.Delete(broken);
            }
        }

        /// <summary>
        /// Looks up the trigger rule for automation by name and casts it for the condition
        /// properties.
        /// </summary>
        private IXaTriggerRule Rule(string name) => (IXaTriggerRule)measureData.GetTriggerRuleForAutomation(name);

        /// <summary>
        /// Each recorder is stopped before it is removed; null entries are skipped through ?. on
        /// both calls.
        /// </summary>
        private static void Remove(params IXaMainRecorder[] recorders)
        {
            foreach (IXaMainRecorder recorder in recorders)
            {
                recorder?.Stop();
                recorder?.Remove();
            }
        }
    }
}
