/*
 * Models a stop trigger that counts samples of its raster, 1000 by default, and stays tied to the
 * SampleCountTriggers collection that owns it. A real change of SampleCount or Delay marks the
 * raster container modified. A SampleCount change also marks the experiment modified and, through
 * the property-changed handler, restarts capture. Removing the trigger runs the base removal and
 * then takes it out of its parent, whose removal hook disposes it, so Disposing fires last.
 * Context menus and automation objects come from helper classes built around this instance.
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
    /// <summary>
    /// Stop trigger that fires after a number of samples of its raster.
    /// </summary>
    internal class SampleCountTrigger: Trigger, ISampleCountTrigger, IContextMenuCreator, IDisposingProvider, IAutomationObjectProvider
    {
        #region Constant definitions

        // About the number of samples that the default duration of a duration trigger covers.
        private const int SampleCountDefault = 1000;

        #endregion

        protected override string DefaultNamePrefix
        {
            get { return Resources.stringSampleCountTrigger; }
        }

        /// <summary>
        /// A trigger counts as default only if the base trigger is default and the count is still
        /// 1000; setting SampleCount to 500 makes it non-default even when every other setting is
        /// unchanged.
        /// </summary>
        public override bool IsDefaultTrigger
        {
            get { return base.IsDefaultTrigger && SampleCount == SampleCountDefault; }
        }

        #region Private members

        private int sampleCount = SampleCountDefault;

        #endregion
        #region Construction

        public SampleCountTrigger(SampleCountTriggers parent)
        {
            this.Parent = parent;
        }

        #endregion
        #region Notification

        /// <summary>
        /// Base handling runs first, and only a SampleCount change restarts capture, with the
        /// property name passed along.
        /// </summary>
        protected override void OnTriggerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnTriggerPropertyChanged(sender, e);

            if (e.PropertyName == "SampleCount")
            {
                RestartCapture(e.PropertyName);
            }
        }

        #endregion
        #region Base class overrides

        [Browsable(false)]
        public SampleCountTriggers Parent { get; set; }

        /// <summary>
        /// The base removal runs before the parent drops the trigger, and the parent's ItemRemoved
        /// then disposes it; without a parent, only the base removal happens.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            if (Parent != null)
            {
                Parent.RemoveSampleCountTrigger(this);
            }
        }

        [Browsable(false)]
        public override double Delay
        {
            get
            {
                return base.Delay;
            }

            // Assigning the current delay does nothing; on a real change, the container is marked
            // modified before the base stores the value.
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

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_SAMPLECOUNTTRIGGER_SAMPLECOUNT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_SAMPLECOUNTTRIGGER_SAMPLECOUNT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [DependencyBinding("A37F4C71-E379-4fca-8C09-4BD425741CCF", true)]
        [SortOrder(-10)]
        [RangeCheck(1, int.MaxValue, true, true)]
        [DependencyInvokeBinding("ConfigurationEnabled", true)]
        public virtual int SampleCount
        {
            get { return sampleCount; }
            // Values below 1 throw ArgumentException, matching the RangeCheck of 1 to
            // int.MaxValue, so 0 or -5 throw; setting 1000 while it is already 1000 raises no
            // notifications.
            set
            {
                if (0 < value)
                {
                    if (sampleCount != value)
                    {
                        sampleCount = value;
                        this.RaisePropertyChanged("SampleCount");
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
        #endregion

        public void CreateContextMenu(torneTec.Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            SampleCountTriggerContextMenu.Create(items, this);
        }

        #region IDisposable Members

        public event EventHandler Disposing;

        /// <summary>
        /// Disposal only notifies the Disposing listeners; it is reached through the parent
        /// collection's ItemRemoved.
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
        /// Each read builds a new automation wrapper around this trigger, so two reads give two
        /// distinct objects.
        /// </summary>
        object IAutomationObjectProvider.AutomationObject
        {
            get { return new SampleCountTriggerAutomation(this); }
        }
    }
}
