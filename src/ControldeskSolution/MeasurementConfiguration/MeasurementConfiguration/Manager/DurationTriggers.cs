/*
 * Holds duration triggers and keeps their names distinct when adding: AddDurationTrigger rejects a
 * name already in use, and an empty name is replaced by the first free generated name. Each new
 * trigger gets this collection as its Parent so it can remove itself later. Items that reach the
 * ItemRemoved override are disposed, which raises their Disposing event.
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
    internal class DurationTriggers: MonitoredCollection<DurationTrigger>, IDurationTriggers, IContextMenuCreator
    {
        /// <summary>
        /// A duplicate name submits a TriggerWithSameName message and throws
        /// ArgumentOutOfRangeException carrying that message's text. An empty name is replaced by a
        /// generated one before the trigger is added.
        /// </summary>
        public DurationTrigger AddDurationTrigger(string name)
        {
            if (Contains(name))
            {
                throw new ArgumentOutOfRangeException(MessageHandlerAccess.MessageHandler.SubmitMessage(new TriggerWithSameName(name)).GetMessageText());
            }

            DurationTrigger newDurationTrigger = new DurationTrigger(this);
            newDurationTrigger.Name = name.Length == 0 ? GetNextFreeDurationTriggerName() : name;
            Add(newDurationTrigger);

            ProjectExperiment.Instance.SetExperimentModified();

            return newDurationTrigger;
        }

        /// <summary>
        /// The generated name is free by construction, so no duplicate check is made; unlike
        /// AddDurationTrigger, it does not call SetExperimentModified itself.
        /// </summary>
        public DurationTrigger AddUniqueDurationTrigger()
        {
            DurationTrigger newDurationTrigger = new DurationTrigger(this);
            newDurationTrigger.Name = GetNextFreeDurationTriggerName();
            Add(newDurationTrigger);
            return newDurationTrigger;
        }

        /// <summary>
        /// With a null raster the trigger keeps Duration 1; otherwise the duration comes from the
        /// raster's sampling period, so 0.0005 gives 0.1.
        /// </summary>
        public DurationTrigger AddUniqueDurationTrigger(IRaster raster)
        {
            DurationTrigger newDurationTrigger = AddUniqueDurationTrigger();
            if (raster != null)
                newDurationTrigger.AdjustDurationBySamplingPeriod(raster.SamplingPeriod);
            return newDurationTrigger;
        }

        public void RemoveDurationTrigger(DurationTrigger trigger)
        {
            Remove(trigger);
        }

        /// <summary>
        /// Counts up from 1 and returns the first prefix-plus-number name not taken, compared
        /// case-sensitively; with numbers 1 and 3 taken it returns number 2. The number is
        /// formatted with the invariant culture.
        /// </summary>
        private string GetNextFreeDurationTriggerName()
        {
            string name;
            int index = 0;
            HashSet<string> triggerNames = new HashSet<string>(this.Cast<torneTec.Common.MeasurementConfiguration.ITrigger>().Select(t => t.Name));

            do
            {
                ++index;
                name = Properties.Resources.stringDurationTrigger + " " + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
            } while (triggerNames.Contains(name));

            return name;
        }

        #region IDurationTriggers Members

        IEnumerator<IDurationTrigger> IEnumerable<IDurationTrigger>.GetEnumerator()
        {
            foreach (torneTec.Common.MeasurementConfiguration.IDurationTrigger p in this)
                yield return p;
        }


        public virtual torneTec.Common.MeasurementConfiguration.IDurationTrigger Item(int item)
        {
            return this[item];
        }

        #endregion
        /// <summary>
        /// Exact, case-sensitive name comparison across all items.
        /// </summary>
        public bool Contains(string name)
        {
            return ((IEnumerable<IDurationTrigger>)this).Any(trigger => trigger.Name == name);
        }

        #region Base class overrides

        /// <summary>
        /// Disposal here raises the removed trigger's Disposing event.
        /// </summary>
        protected override void ItemRemoved(DurationTrigger durationTrigger)
        {

            durationTrigger.Dispose();
        }

        #endregion

        public void CreateContextMenu(torneTec.Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            DurationTriggersContextMenu.Create(items, this);
        }
    }
}
