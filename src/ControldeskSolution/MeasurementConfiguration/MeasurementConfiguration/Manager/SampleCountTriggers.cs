/*
 * Holds a raster's sample count triggers, keeps their names unique and generates free names. Each
 * trigger is created with this collection as its parent, so a trigger's own Remove comes back
 * through RemoveSampleCountTrigger. Every removal disposes the removed trigger through
 * ItemRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Collections;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Messages;

namespace torneTec.MeasurementConfiguration.Manager
{
    internal class SampleCountTriggers: MonitoredCollection<SampleCountTrigger>, ISampleCountTriggers, IContextMenuCreator
    {
        /// <summary>
        /// A duplicate name throws ArgumentOutOfRangeException, whose text comes from submitting a
        /// TriggerWithSameName message. An empty name is replaced by the next free generated name.
        /// Unlike AddUniqueSampleCountTrigger, this path marks the experiment modified.
        /// </summary>
        public SampleCountTrigger AddSampleCountTrigger(string name)
        {
            if (Contains(name))
            {
                throw new ArgumentOutOfRangeException(MessageHandlerAccess.MessageHandler.SubmitMessage(new TriggerWithSameName(name)).GetMessageText());
            }

            SampleCountTrigger newSampleCountTrigger = new SampleCountTrigger(this);
            newSampleCountTrigger.Name = name.Length == 0 ? GetNextFreeSampleCountTriggerName() : name;
            Add(newSampleCountTrigger);

            ProjectExperiment.Instance.SetExperimentModified();

            return newSampleCountTrigger;
        }

        public SampleCountTrigger AddUniqueSampleCountTrigger()
        {
            SampleCountTrigger newSampleCountTrigger = new SampleCountTrigger(this);
            newSampleCountTrigger.Name = GetNextFreeSampleCountTriggerName();
            Add(newSampleCountTrigger);
            return newSampleCountTrigger;
        }

        public void RemoveSampleCountTrigger(SampleCountTrigger trigger)
        {
            Remove(trigger);
        }

        /// <summary>
        /// Tries the suffixes 1, 2, 3 and so on after the resource prefix until a name is unused.
        /// With triggers named prefix 1 and prefix 3, index 1 is taken and prefix 2 is returned.
        /// The invariant culture keeps the digits plain.
        /// </summary>
        private string GetNextFreeSampleCountTriggerName()
        {
            string name;
            int index = 0;
            HashSet<string> triggerNames = new HashSet<string>(this.Cast<torneTec.Common.MeasurementConfiguration.ITrigger>().Select(t => t.Name));

            do
            {
                ++index;
                name = Properties.Resources.stringSampleCountTrigger + " " + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
            } while (triggerNames.Contains(name));

            return name;
        }

        #region ISampleCountTriggers Members

        IEnumerator<ISampleCountTrigger> IEnumerable<ISampleCountTrigger>.GetEnumerator()
        {
            foreach (torneTec.Common.MeasurementConfiguration.ISampleCountTrigger p in this)
                yield return p;
        }

        public virtual torneTec.Common.MeasurementConfiguration.ISampleCountTrigger Item(int item)
        {
            return this[item];
        }

        #endregion
        /// <summary>
        /// A linear scan that uses exact, case-sensitive string comparison.
        /// </summary>
        public bool Contains(string name)
        {
            return ((IEnumerable<ISampleCountTrigger>)this).Any(trigger => trigger.Name == name);
        }

        #region Base class overrides

        /// <summary>
        /// Every removal disposes the trigger, which raises its Disposing event.
        /// </summary>
        protected override void ItemRemoved(SampleCountTrigger sampleCountTrigger)
        {
            sampleCountTrigger.Dispose();
        }

        #endregion

        public void CreateContextMenu(torneTec.Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            SampleCountTriggersContextMenu.Create(items, this);
        }
    }
}
