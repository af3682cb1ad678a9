/*
 * Models a trigger whose main setting is a positive Duration in seconds, defaulting to 1, on top
 * of the shared Trigger behaviour. Each instance belongs to a DurationTriggers collection: Remove
 * takes it out of that parent, and the collection's ItemRemoved override calls Dispose, which only
 * raises Disposing. A changed Duration marks the experiment and raster container as modified. A
 * Duration change seen by OnTriggerPropertyChanged also calls RestartCapture. Invoke records an
 * occurrence at a timestamp and raises the occurred event.
 */
using System;
using System.ComponentModel;

using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.Automation;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

#pragma warning disable 1591

namespace torneTec.MeasurementConfiguration.Manager
{
    internal class DurationTrigger: Trigger, IDurationTrigger, IContextMenuCreator, IDisposingProvider, IAutomationObjectProvider
    {
        #region Constant definitions

        /// <summary>
        /// Both the default and the upper bound: AdjustDurationBySamplingPeriod never picks more
        /// than this, and IsDefaultTrigger requires Duration to equal it exactly.
        /// </summary>
        private const double DurationDefault = 1;

        #endregion

        protected override string DefaultNamePrefix
        {
            get { return Resources.stringDurationTrigger; }
        }

        /// <summary>
        /// Counts as default only if the base check passes and Duration is still exactly 1.
        /// </summary>
        public override bool IsDefaultTrigger
        {
            get { return base.IsDefaultTrigger && Duration == DurationDefault; }
        }


        #region Private members

        private double duration = DurationDefault;

        #endregion
        #region Construction

        public DurationTrigger(DurationTriggers parent)
        {
            this.Parent = parent;
        }


        #endregion
        #region Notification

        /// <summary>
        /// Only a Duration change leads to RestartCapture, which receives the property name; other
        /// properties get just the base handling.
        /// </summary>
        protected override void OnTriggerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnTriggerPropertyChanged(sender, e);

            if(e.PropertyName == "Duration")
            {
                RestartCapture(e.PropertyName);
            }
        }

        #endregion
        #region Internal methods

        /// <summary>
        /// Picks the largest power of ten not above 1000 times the sampling period, capped at
        /// DurationDefault. Example: 0.0005 gives 0.5, log10 is -0.30, the floor is -1, so Duration
        /// becomes 0.1; 0.01 gives 10, which is capped to 1. A zero or negative period leaves
        /// Duration unchanged.
        /// </summary>
        public void AdjustDurationBySamplingPeriod(double samplingPeriod)
        {
            if(samplingPeriod > 0)
            {
                double logSamplingPeriod = Math.Pow(10, Math.Floor(Math.Log10(samplingPeriod * 1000)));
                this.Duration = Math.Min(logSamplingPeriod, DurationDefault);
            }
        }
        #endregion


        #region Base class overrides

        #region Browsable Triggerproperties

        /// <summary>
        /// Set by the constructor; Remove skips the parent call when it is null.
        /// </summary>
        [Browsable(false)]
        public DurationTriggers Parent { get; set; }

        #endregion

        /// <summary>
        /// Base removal runs first, then the parent drops this item from its collection.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            if (Parent != null)
            {
                Parent.RemoveDurationTrigger(this);
            }
        }

        /// <summary>
        /// Hidden from the property grid; the setter marks the raster container modified only when
        /// the value actually changes.
        /// </summary>
        [Browsable(false)]
        public override double Delay
        {
            get
            {
                return base.Delay;
            }

            set
            {
                if (value != base.Delay)
                {
                    SetRasterContainerModified();
                    base.Delay = value;
                }
            }
        }
        #endregion

        #region Public methodes



        /// <summary>
        /// Accepts only values above zero; 0, negative values and NaN throw ArgumentException. An
        /// unchanged value does nothing, and a new one notifies and marks both the experiment and
        /// the raster container as modified.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_DURATIONTRIGGER_DURATION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_DURATIONTRIGGER_DURATION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [Unit("s")]
        [HelpID(343932934)]
        [DependencyBinding("A37F4C71-E379-4fca-8C09-4BD425741CCF", true)]
        [SortOrder(-10)]
        [RangeCheck(0, double.MaxValue, false, true)]
        [DependencyInvokeBinding("ConfigurationEnabled", true)]
        public virtual double Duration
        {
            get { return duration; }
            set
            {
                if (0 < value)
                {
                    if (duration != value)
                    {
                        duration = value;
                        this.RaisePropertyChanged("Duration");
                        ProjectExperiment.Instance.SetExperimentModified();
                        this.SetRasterContainerModified();
                    }
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// Records the occurrence before raising the event, both with the same timestamp.
        /// </summary>
        public virtual void Invoke(double timestamp)
        {
            AddTriggerOccurrence(timestamp);
            RaiseTriggerOccurred(timestamp);
        }
        #endregion

        public void CreateContextMenu(torneTec.Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            DurationTriggerContextMenu.Create(items, this);
        }

        #region IDisposable Members

        public event EventHandler Disposing;

        /// <summary>
        /// Releases nothing itself; it only notifies any Disposing subscribers.
        /// </summary>
        public void Dispose()
        {
            if (Disposing != null)
            {
                Disposing(this, new EventArgs());
            }
        }
        #endregion


        /// <summary>
        /// Creates a new DurationTriggerAutomation wrapper on every read.
        /// </summary>
        object IAutomationObjectProvider.AutomationObject
        {
            get { return new DurationTriggerAutomation(this);  }
        }
    }
}
