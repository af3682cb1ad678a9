// Stand-in for the host's measure data management (the recording server that records measured data to
// files). It is not rebuilt: a recorder service keeps the recorder's state as the server would report it
// (configured, acquiring, stopped), and no data is recorded, since no device measures here.
using System.Collections.Generic;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.Host
{
    public class MeasureDataManagement : IMeasureDataManagementAccess
    {
        private readonly List<RecorderService> services = new List<RecorderService>();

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

        public object GetTriggerRuleForAutomation(string ruleName) => null;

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

        public int Initialize() => SetState(RecorderState.Configured);

        public int Destroy() => SetState(RecorderState.Idle);

        public int StartNow(bool overwrite) => SetState(RecorderState.Acquiring);

        public int StartTriggered(bool overwrite) => SetState(RecorderState.Ready);

        public int StopNow(bool overwrite) => SetState(RecorderState.Stopped);

        public int InvokeStartTrigger() => recorder?.State == RecorderState.Ready ? SetState(RecorderState.Acquiring) : 0;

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

            if (recorder != null)
            {
                recorder.State = state;
            }

            return 0;
        }
    }
}
