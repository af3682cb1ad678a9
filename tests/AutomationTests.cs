/*
 * Exercises the automation-facing measurement collections against the one host that the "host"
 * collection fixture shares across test classes. The collections covered are duration,
 * sample-count and recorder collections, reached through casts of the signal list singleton's
 * properties, plus platform-trigger condition checks, the host's Variables menu, and domain
 * platform triggers behind a feature flag. Additions made by these tests stay in the shared
 * singleton, so counts are compared with the value read at the start of each test. The feature
 * flag is switched back off in a finally block so later tests find it off.
 */
using System;
using System.Linq;
using torneTec.ControlDesk.Infrastructure.FeatureFlags;
using torneTec.Host;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.ToolAutomation.ControlDeskNG;
using Xunit;

namespace torneTec.MeasurementConfiguration.Tests
{
    /// <summary>
    /// Joining the "host" collection makes xUnit pass the single StartedHost fixture to the
    /// constructor.
    /// </summary>
    [Collection("host")]
    public class AutomationTests
    {
        private readonly StartedHost started;

        public AutomationTests(StartedHost started)
        {
            this.started = started;
        }

        [Fact]
        public void TriggerCollectionsAddTriggersAndRejectADuplicateName()
        {
            // Each cast throws InvalidCastException if the singleton's object does not implement
            // the automation interface.
            var durationTriggers = (IXaMeasurementDurationTriggers)MeasurementSignalList.Instance.AutomationDurationTriggers;
            var sampleCountTriggers = (IXaMeasurementSampleCountTriggers)MeasurementSignalList.Instance.AutomationSampleCountTriggers;
            // Counts are read first because the shared host may already hold triggers. With one
            // existing duration trigger, for example, the count must end at 2.
            int durations = durationTriggers.Count;
            int sampleCounts = sampleCountTriggers.Count;

            durationTriggers.Add("Duration A").Duration = 2.5;
            sampleCountTriggers.Add("Samples A").SampleCount = 50;

            Assert.Equal(2.5, durationTriggers.Item("Duration A").Duration);
            Assert.Equal(50, sampleCountTriggers.Item("Samples A").SampleCount);
            // A duplicate name throws ArgumentOutOfRangeException, and the count checks below
            // confirm that the rejected add left no entry behind.
            Assert.Throws<ArgumentOutOfRangeException>(() => durationTriggers.Add("Duration A"));
            Assert.Throws<ArgumentOutOfRangeException>(() => sampleCountTriggers.Add("Samples A"));
            Assert.Equal(durations + 1, durationTriggers.Count);
            Assert.Equal(sampleCounts + 1, sampleCountTriggers.Count);
        }

        [Fact]
        public void PlatformTriggerConditionIsCheckedByTheConditionCompiler()
        {
            IXaMeasurementTrigger trigger = started.Host.Platforms.Item("MicroAutoBox").PlatformTriggers.Add("Trigger A");

            // Setting Condition runs the text through the condition compiler and throws
            // ArgumentException instead of storing it. "posedge(X1," is 11 characters long, so the
            // reported position 12 points just past its last character, where the missing argument
            // belongs.
            var syntaxError = Assert.Throws<ArgumentException>(() => trigger.Condition = "posedge(X1,");
            // This condition is syntactically valid, so the rejection comes from the symbol X1
            // having no define; the message names that symbol.
            var unmapped = Assert.Throws<ArgumentException>(() => trigger.Condition = "posedge(X1, 5) && X2 > 3");

            Assert.Contains("position 12", syntaxError.Message);
            Assert.Contains("X1", unmapped.Message);
        }

        [Fact]
        public void RecordersAddARecorderAndRejectADuplicateName()
        {
            var recorders = (IXaRecorders)MeasurementSignalList.Instance.AutomationRecorders;
            int count = recorders.Count;

            recorders.Add("Recorder A");

            Assert.Equal("Recorder A", recorders.Item("Recorder A").Name);
            Assert.Throws<ArgumentOutOfRangeException>(() => recorders.Add("Recorder A"));
            Assert.Equal(count + 1, recorders.Count);
        }

        [Fact]
        public void VariablesMenuOfTheHostOffersTheSignalListCommandsDisabledInTheRuntimeEdition()
        {
            // The menu is created for the "Variables" context and opened before its items are
            // read.
            Menu menu = started.Host.ContextMenus.CreateMenu("Variables");
            menu.Open();

            var buttons = menu.Items.AllButtons.ToList();
            // Assert.Equal compares the captions element by element, so the add command must come
            // before the remove command.
            Assert.Equal(new[] { "Add to measurement signal list caption", "Remove from measurement signal list caption" }, buttons.Select(button => button.Caption));
            // In the runtime edition both commands are present but disabled.
            Assert.All(buttons, button => Assert.False(button.IsEnabled));
            menu.Close();
        }

        [Fact]
        public void DomainPlatformTriggersAreOfferedOnlyWhileTheFeatureIsOn()
        {
            // While the feature flag is off, reading Component.PlatformTriggers throws
            // InvalidOperationException rather than returning an empty collection.
            Assert.Throws<InvalidOperationException>(() => started.Host.Component.PlatformTriggers);
            // The flag is enabled on the shared host and disabled again in the finally block even
            // if an assertion fails.
            started.Host.FeatureFlags.Enable<PlatformTriggerFeatureFlag>();
            try
            {
                IXaMeasurementPlatformTriggers triggers = started.Host.Component.PlatformTriggers;
                IXaMeasurementPlatformTrigger trigger = triggers.Add("Domain trigger A");
                // The condition names X1 before its define exists, and no exception is expected
                // here, unlike for the platform trigger above.
                trigger.Condition = "posedge(X1, 5)";
                ((IXaMeasurementPlatformTriggerDefines)trigger.Defines).Add("X1", "Engine/Speed");

                // Reading the trigger back by name returns the stored condition and exactly one
                // define.
                IXaMeasurementPlatformTrigger read = triggers.Item("Domain trigger A");
                Assert.Equal("posedge(X1, 5)", read.Condition);
                Assert.Equal(1, ((IXaMeasurementPlatformTriggerDefines)read.Defines).Count);
                // Removing the read-back trigger takes it out of the collection, which frees the
                // name again.
                read.Remove();
                Assert.False(triggers.Contains("Domain trigger A"));
            }
            finally
            {
                started.Host.FeatureFlags.Disable<PlatformTriggerFeatureFlag>();
            }
        }
    }
}
