using System;
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.Ribbon;
using torneTec.MeasurementConfiguration.Manager;

namespace torneTec.MeasurementConfiguration.Ribbon
{
    /// <summary>
    /// Class that updates the ribbon state.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    internal class RibbonStateUpdater : IDisposable
    {
        #region Private member

        /// <summary>
        /// The ribbon state
        /// </summary>
        private readonly IRibbonState ribbonState;

        /// <summary>
        /// The recorders events
        /// </summary>
        private IRecordersEvents recordersEvents;
        
        /// <summary>
        /// The signal list
        /// </summary>
        private MeasurementSignalList measurementSignalList;

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonStateUpdater"/> class.
        /// </summary>
        /// <param name="measurementSignalList">The signal list.</param>
        /// <param name="recordersEvents">The recorders events.</param>
        /// <param name="ribbonState">The ribbon state.</param>
        public RibbonStateUpdater(MeasurementSignalList measurementSignalList, IRecordersEvents recordersEvents, IRibbonState ribbonState)
        {
            this.measurementSignalList = measurementSignalList;
            this.recordersEvents = recordersEvents;
            this.ribbonState = ribbonState;

            // Handlers are attached only after all fields are set, so an event raised right away
            // finds ribbonState assigned. Null arguments fail here with a NullReferenceException.
            this.measurementSignalList.SignalAdded += this.MeasurementSignalListSignalAdded;
            this.measurementSignalList.SignalRemoved += this.MeasurementSignalListSignalRemoved;

            this.recordersEvents.RecorderStarted += this.RecordersEvents_RecorderStarted;
            this.recordersEvents.RecorderStopped += this.RecordersEvents_RecorderStopped;
        }


        #endregion

        #region Event MeasurementSignalList
        /// <summary>
        /// The signal and the temporary flag are ignored, because any change to the list triggers a
        /// full ribbon refresh.
        /// </summary>
        private void MeasurementSignalListSignalAdded(ISignal sender, bool temporary)
        {
            this.ribbonState.Update();
        }

        private void MeasurementSignalListSignalRemoved(ISignal sender)
        {
            this.ribbonState.Update();
        }

        #endregion

        #region Event RecordersEvents

        /// <summary>
        /// Handles the RecorderStopped event of the recordersEvents control.
        /// </summary>
        /// <param name="recorder">The recorder.</param>
        /// <param name="stopTime">The stop time.</param>
        /// <param name="path">The path.</param>
        private void RecordersEvents_RecorderStopped(IRecorder recorder, double stopTime, string path)
        {
            // The recorder, stop time and path are unused, and the ribbon is fully refreshed on
            // each stop.
            this.ribbonState.Update();
        }

        /// <summary>
        /// Handles the RecorderStarted event of the recordersEvents control.
        /// </summary>
        /// <param name="recorder">The recorder.</param>
        /// <param name="startTime">The start time.</param>
        private void RecordersEvents_RecorderStarted(IRecorder recorder, double startTime)
        {
            this.ribbonState.Update();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// unregister eventhandler.
        /// </summary>
        public void Dispose()
        {
            // Detaching is what lets this updater be collected, since the subscribed event sources
            // hold references to its handlers until then.
            this.recordersEvents.RecorderStarted -= this.RecordersEvents_RecorderStarted;
            this.recordersEvents.RecorderStopped -= this.RecordersEvents_RecorderStopped;
            this.measurementSignalList.SignalAdded -= this.MeasurementSignalListSignalAdded;
            this.measurementSignalList.SignalRemoved -= this.MeasurementSignalListSignalRemoved;
            // Fields are cleared only after all handlers are detached, because the -= lines need
            // them. After this a second Dispose call would dereference null, so Dispose must run
            // only once.
            this.measurementSignalList = null;
            this.recordersEvents = null;
        }

        #endregion
    }
}
