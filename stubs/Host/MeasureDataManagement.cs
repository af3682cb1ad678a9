// Stand-in for the host's measure data management (the recording server that records measured data to
// files). It is not rebuilt: a recorder service moves the recorder through the states as the server reports them
// (idle, waiting for the start trigger, acquiring, idle again) and tells the component's recorders when one starts
// and stops acquiring; no data is recorded, since no device measures here. The host's trigger rules are the names
// it holds in AvailableTriggerRules. The component's events (signals added and removing, recorders created and
// removing, a failed measurement start) reach the host here, which tells its listeners, as its automation clients.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.Host
{
    public class MeasureDataManagement : IMeasureDataManagementAccess, IMeasureDataManagementEventsInvoker
    {
        private readonly List<RecorderService> services = new List<RecorderService>();

        public event Action MeasurementStartingFailed;

        public event Action<object> MeasurementRecorderCreated;

        public event Action<object> MeasurementRecorderRemoving;

        public event Action<ISignal> MeasurementSignalAdded;

        public event Action<ISignal> MeasurementSignalRemoving;

        public void InvokeMeasurementStartingFailed() => MeasurementStartingFailed?.Invoke();

        public void InvokeMeasurementRecorderCreated(object recorder) => MeasurementRecorderCreated?.Invoke(recorder);

        public void InvokeMeasurementRecorderRemoving(object recorder) => MeasurementRecorderRemoving?.Invoke(recorder);

        public void InvokeMeasurementSignalAdded(ISignal signal) => MeasurementSignalAdded?.Invoke(signal);

        public void InvokeMeasurementSignalRemoving(ISignal signal) => MeasurementSignalRemoving?.Invoke(signal);

        public object RootAutomationInterface => null;

        public IEnumerable<string> AvailableTriggerRules { get; set; } = new string[0];

        public string LastCreatedFileForSaveDisplayedData => null;

        public string LastCreatedFileForSaveFlightRecorderData => null;

        public IRecorderService CreateRecorderService(IRecorder recorder)
        {
            var service = new RecorderService(recorder as IRecorderStateReceiver);
            services.Add(service);
            return service;
        }

        public void DeactivateTriggerRule(string ruleName)
        {
        }

        public string EditHostTriggerRule(string ruleName) => ruleName;

        public object GetDataEventBuffersForAutomation(object recorder) => null;

        public object GetTriggerRuleForAutomation(string ruleName) => AvailableTriggerRules.Contains(ruleName) ? new TriggerRule(ruleName) : null;

        public IRasterProvider GetRasterProviderRecorded(string fileName, string platformName, string variableName) => null;

        public void InvokeAllRecorderStartTriggers() => services.ForEach(service => service.InvokeStartTrigger());

        public void StartAllRecordersNow(bool overwrite) => services.ForEach(service => service.StartNow(overwrite));

        public void StartAllRecordersTriggered(bool overwrite) => services.ForEach(service => service.StartTriggered(overwrite));

        public void StopAllRecordersNow(bool overwrite) => services.ForEach(service => service.StopNow(overwrite));
    }

    public partial class RecorderService : IRecorderService
    {
        private readonly IRecorderStateReceiver recorder;
        private int nextClientId;

        public RecorderService(IRecorderStateReceiver recorder)
        {
            this.recorder = recorder;
        }

        public string[] LastRecordedFiles { get; private set; } = new string[0];

        public string[] LastExportedFiles => new string[0];

        public int CreateClientID() => ++nextClientId;

        public void ReleaseClientID(int clientId)
        {
        }

        public int Initialize() => SetState(RecorderState.Idle);

        public int Destroy() => SetState(RecorderState.Idle);

        public int StartNow(bool overwrite) => recorder?.State == RecorderState.Idle ? SetState(RecorderState.Acquiring) : 0;

        public int StartTriggered(bool overwrite) => recorder?.State == RecorderState.Idle ? SetState(RecorderState.Configured) : 0;

        public int StopNow(bool overwrite) => SetState(RecorderState.Idle);

        public int InvokeStartTrigger() => recorder?.State == RecorderState.Configured ? SetState(RecorderState.Acquiring) : 0;

        public void RasterAdded(IRaster raster)
        {
        }

        public void RasterRemoved(IRaster raster)
        {
        }

        private int SetState(RecorderState state)
        {
            if ((state == RecorderState.Acquiring || state == RecorderState.Ready) && recorder is IRecorder { IsActive: false } inactive)
            {
                // The server starts only active recorders; it reports the refusal on an error stack.
                return Common.MessageHandler.MessageModuleImplClass.CreateStack(
                    "Measure Data Management", Common.MessageHandler.Severity.SeverityError, $"Recorder '{inactive.Name}' is not active and cannot be started.");
            }

            RecorderState previous = recorder?.State ?? state;
            if (recorder != null)
            {
                recorder.State = state;
            }

            // The server tells the component's recorders when one starts and stops acquiring (the ribbon follows).
            var events = ServiceAccess.GetService<IRecordersEvents>() as IRecordersEventsInvoker;
            if (state == RecorderState.Acquiring && previous != state)
            {
                events?.RaiseRecorderStarted((IRecorder)recorder, 0.0);
            }
            else if (previous == RecorderState.Acquiring && state == RecorderState.Idle)
            {
                events?.RaiseRecorderStopped((IRecorder)recorder, 0.0, LastRecordedFiles.FirstOrDefault());
            }

            return 0;
        }
    }

    /// <summary>A host trigger rule as the automation hands it out: its name.</summary>
    public class TriggerRule : IXaTriggerRule
    {
        public TriggerRule(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
