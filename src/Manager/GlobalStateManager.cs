/*
 * Connects the measurement configuration module to the global state manager service and turns that
 * service's state changes into local effects. Advise fetches the service, registers this object on
 * its notification and state connection points, and keeps the returned cookies, which Unadvise
 * later uses to deregister. StartMeasuring and StopMeasuring use the same service reference, so
 * Advise must have run first. StartMeasuring first locks project modification, then switches the
 * model execution style to measurement, and rolls back whichever step was refused. OnStateChange
 * resets triggers, recorders and acquisition settings when a project opens, and updates
 * IsMeasuring and raises IsMeasuringChangedEvent when the execution style changes.
 */
using System;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.GlobalStateManagerInternalLib5;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Messages;

using MessageHandlerAccess = torneTec.MeasurementConfiguration.Helpers.MessageHandlerAccess;

namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// Manages the global state machine notifications
    /// of interest for the measurement configuration module.
    /// </summary>
    internal class GlobalStateManager : IGlobalNotifyDataSink, IGlobalStateDataSinkEx
    {
        #region Singleton

        public GlobalStateManager()
        {
        }
        static GlobalStateManager globalStateManager = null;
        public static GlobalStateManager Instance
        {
            get
            {
                if (globalStateManager == null)
                {
                    globalStateManager = new GlobalStateManager();
                }
                return globalStateManager;
            }
        }

        #endregion

        internal event EventHandler IsMeasuringChangedEvent;

        private _GlobalStateManager2 globalStateManagerInterface;
        /// <summary>
        /// Between Advise and Unadvise these hold the cookies returned by the service's advise
        /// calls; otherwise they are -1.
        /// </summary>
        private int globalNotifyCCPointCookie = -1;
        private int globalStateCCPointCookie = -1;

        /// <summary>
        /// Set only in OnStateChange from execution style notifications, so it stays false until
        /// the first such notification arrives.
        /// </summary>
        public bool IsMeasuring { get; private set; }

        public void Advise()
        {
            globalStateManagerInterface = torneTec.Common.Types.Utilities.ServiceAccess.GetService<_GlobalStateManager>() as _GlobalStateManager2;
            IGlobalNotifyCCPoint notifyCP = globalStateManagerInterface as IGlobalNotifyCCPoint;
            IGlobalStateCCPoint stateCP = globalStateManagerInterface as IGlobalStateCCPoint;

            Guid notifySinkGuid = typeof(IGlobalNotifyDataSink).GUID;
            // Registers this object as IGlobalNotifyDataSink; the cookie written to the field is
            // what UnadviseNotification needs later.
            notifyCP.AdviseForNotification(ref notifySinkGuid, this, -1, 20000, out globalNotifyCCPointCookie);
            Guid stateSinkGuid = typeof(IGlobalStateDataSinkEx).GUID;
            // The two state IDs are OR-ed into one mask, so a single registration covers both
            // states that OnStateChange switches on.
            stateCP.AdviseForState(ref stateSinkGuid, this, (int)GSMGlobalState.GSM_GS_MODEL_EXECUTION_STYLE | (int)GSMGlobalState.GSM_GS_PROJECT_OPEN, 15000, out globalStateCCPointCookie);
        }

        public void Unadvise()
        {
            IGlobalNotifyCCPoint notifyCP = globalStateManagerInterface as IGlobalNotifyCCPoint;
            // If Advise never ran, the cast yields null and this block is skipped; the same holds
            // for the state connection point below.
            if (null != notifyCP)
            {
                notifyCP.UnadviseNotification(globalNotifyCCPointCookie);
                notifyCP = null;
                globalNotifyCCPointCookie = -1;
            }
            IGlobalStateCCPoint stateCP = globalStateManagerInterface as IGlobalStateCCPoint;
            if (null != stateCP)
            {
                stateCP.UnadviseState(globalStateCCPointCookie);
                stateCP = null;
                globalStateCCPointCookie = -1;
            }
            globalStateManagerInterface = null;
            // Clearing the static field makes the next Instance access create a fresh manager,
            // which has to be advised again.
            globalStateManager = null;
        }

        /// <summary>
        /// Tries to start measuring on the local platforms model.
        /// </summary>
        /// <returns>A successful or a failing transition.</returns>
        public GSMStateTransitionSuccess StartMeasuring()
        {
            // The starting message is submitted and displayed before any state change is
            // attempted, so it appears even when the start then fails.
            IMessage msg = MessageHandlerAccess.MessageHandler.SubmitMessage(new StartingMeasurement(), null);
            MessageHandlerAccess.MessageHandler.DisplayMessages(msg, null, Properties.Resources.stringDisplayModuleName);
            int successState = (int)GSMStateTransitionSuccess.GSM_ST_OK;
            // Step one forbids project modification. The out parameter overwrites successState,
            // and every later branch reads it.
            globalStateManagerInterface.SetGlobalStateEx((int)GSMGlobalState.GSM_GS_PROJECT_MODIFICATION,
                                                        (int)GSMGlobalStateProjMod.GSM_GSPM_DISALLOWED,
                                                        null, null, null, out successState);
            // A refused lock is undone by setting modification back to allowed through
            // SetGlobalState, which reports no result.
            if ((int)GSMStateTransitionSuccess.GSM_ST_OK != successState)
            {
                globalStateManagerInterface.SetGlobalState((int)GSMGlobalState.GSM_GS_PROJECT_MODIFICATION,
                                                           (int)GSMGlobalStateProjMod.GSM_GSPM_ALLOWED, null, null, null);
            }
            else
            {
                // Other models might be in the "idle" mode now, and
                // should get into measure mode, too, if possible
                int currentModelState;
                // The current style is read before the change so it can be written back if the
                // switch to measurement is refused.
                globalStateManagerInterface.GetGlobalState((int)GSMGlobalState.GSM_GS_MODEL_EXECUTION_STYLE, out currentModelState);
                globalStateManagerInterface.SetGlobalStateEx((int)GSMGlobalState.GSM_GS_MODEL_EXECUTION_STYLE,
                                                           (int)GSMGlobalModelExecutionStyle.GSM_GSMES_MEASUREMENT,
                                                           null, null, null, out successState);
                if ((int)GSMStateTransitionSuccess.GSM_ST_OK != successState)
                {
                    globalStateManagerInterface.SetGlobalState((int)GSMGlobalState.GSM_GS_MODEL_EXECUTION_STYLE,
                                                               currentModelState, null, null, null);
                }                
            }
            // successState holds the result of whichever step ran last, so a refusal in either
            // step notifies listeners of the failed start, provided the signal list has an events
            // invoker.
            if ((int)GSMStateTransitionSuccess.GSM_ST_OK != successState)
            {
                IMeasureDataManagementEventsInvoker eventsInvoker = MeasurementSignalList.Instance.EventsInvoker;
                if (null != eventsInvoker)
                {
                    eventsInvoker.InvokeMeasurementStartingFailed();
                }
            }
            return (GSMStateTransitionSuccess)successState;
        }

        /// <summary>
        /// Tries to stop measuring on all local models.
        /// </summary>
        /// <returns>A successful or a failing transition.</returns>
        public GSMStateTransitionSuccess StopMeasuring()
        {
            IMessage msg = MessageHandlerAccess.MessageHandler.SubmitMessage(new StoppingMeasurement(), null);
            MessageHandlerAccess.MessageHandler.DisplayMessages(msg, null, Properties.Resources.stringDisplayModuleName);
            // Stopping is a single request to set the execution style to idle, with no rollback
            // and no failure event.
            int successState = (int)GSMStateTransitionSuccess.GSM_ST_OK;
            globalStateManagerInterface.SetGlobalStateEx((int)GSMGlobalState.GSM_GS_MODEL_EXECUTION_STYLE,
                                                        (int)GSMGlobalModelExecutionStyle.GSM_GSMES_IDLE, null, null, null, out successState);
            return (GSMStateTransitionSuccess)successState;
        }

        #region IGlobalNotifyDataSink

        public void OnGlobalNotify(int notifyID, object param1, object param2, object param3)
        {
            Platforms platforms = (Platforms)MeasurementSignalList.Instance.Acquisition.Platforms;
        }

        #endregion

        #region IGlobalStateDataSinkEx


        /// <summary>
        /// This handler and OnPreStateChange report GSM_ST_OK for every call, so this sink accepts
        /// every transition it is asked about.
        /// </summary>
        public void OnPostStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState)
        {
            successState = (int)GSMStateTransitionSuccess.GSM_ST_OK;
        }

        public void OnPreStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState)
        {
            successState = (int)GSMStateTransitionSuccess.GSM_ST_OK;
        }

        public void OnStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState)
        {
            successState = (int)GSMStateTransitionSuccess.GSM_ST_OK;
            // Only the two states registered in Advise are handled; any other ID leaves
            // successState at OK and changes nothing.
            switch ((GSMGlobalState)stateID)
            {
                case GSMGlobalState.GSM_GS_PROJECT_OPEN:
                    {
                        // Only a transition to open resets the module; other values of this state
                        // leave everything untouched. Triggers, recorders and acquisition settings
                        // are cleared so that nothing from the previous project carries over.
                        if ((int)GSMGlobalStateProject.GSM_GSP_OPEN == newValue)
                        {
                            // Ensure to analyze the whole project again next time signal selection is opened
                            HostTriggers hostTriggers = MeasurementSignalList.Instance.HostTriggers as HostTriggers;
                            hostTriggers.Clear();
                            // Ensure to analyze the whole project again next time signal selection is opened
                            DurationTriggers durationTriggers = MeasurementSignalList.Instance.DurationTriggers as DurationTriggers;
                            durationTriggers.Clear();
                            // Ensure to analyze the whole project again next time signal selection is opened
                            SampleCountTriggers sampleCountTriggers = MeasurementSignalList.Instance.SampleCountTriggers as SampleCountTriggers;
                            sampleCountTriggers.Clear();
                            MeasurementSignalList.Instance.Recorders.Clear();
                            MeasurementSignalList.Instance.Acquisition.ResetSettings();
                        }
                    }
                    break;
                case GSMGlobalState.GSM_GS_MODEL_EXECUTION_STYLE:
                    {
                        // Any value other than measurement gives false. For example, a switch to
                        // GSM_GSMES_IDLE sets false, raises the event, skips the clearing below
                        // and still resets AskToRestart.
                        IsMeasuring = ((int)GSMGlobalModelExecutionStyle.GSM_GSMES_MEASUREMENT == newValue);
                        // The event is raised on every execution style notification, even when
                        // IsMeasuring keeps its previous value.
                        if (null != IsMeasuringChangedEvent)
                        {
                            IsMeasuringChangedEvent(this, new EventArgs());
                        }
                        // On entering measurement, the recorded occurrences of the platforms'
                        // available triggers and of the duration and sample count triggers are
                        // cleared, so the new run starts without old occurrences.
                        if (IsMeasuring)
                        {
                            // Retrieve most current statistical data
                            foreach (Platform platform in MeasurementSignalList.Instance.Acquisition.Platforms)
                            {
                                foreach (Trigger trigger in platform.AvailableTriggers)
                                {
                                    trigger.ClearTriggerOccurrences();
                                }
                            }

                            foreach (Trigger duTrigger in MeasurementSignalList.Instance.DurationTriggers)
                            {
                                duTrigger.ClearTriggerOccurrences();
                            }

                            foreach (Trigger scTrigger in MeasurementSignalList.Instance.SampleCountTriggers)
                            {
                                scTrigger.ClearTriggerOccurrences();
                            }    
                        }
                        // Re-read settings after enabling/disabling connections
                        ConnectionModificationNotifier.Instance.AskToRestart = false;
                    }
                    break;
            }
            
        }

        #endregion
    }
}
