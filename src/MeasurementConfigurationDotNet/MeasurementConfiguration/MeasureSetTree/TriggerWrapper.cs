/*
 * Wraps an ITrigger for the measure set tree. It picks an icon by trigger kind and uses itself as
 * its own Children, so each enumeration builds fresh wrappers for the clients the trigger drives.
 * Reset notifications from the wrapped trigger are re-raised as this wrapper's own, so the tree
 * enumerates the children again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media.Imaging;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Resources;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Control
{
    class TriggerWrapper : TreeItemWrapperBase<ITrigger>, IEnumerable, INotifyCollectionChanged
    {
        #region TreeView properties
        public override BitmapSource Image
        {
            get
            {
                BitmapSource image;
                // Platform and domain platform triggers share the hardware icon, and any trigger
                // that matches none of the listed kinds gets the host icon.
                switch (this.InternalInterface)
                {
                    case IPlatformTrigger phpTrigger:
                    case IDomainPlatformTrigger _:
                        image = GetBitmapSourceFromString("PNGHWTrigger");
                        break;
                    case IDurationTrigger durTrigger:
                        image = GetBitmapSourceFromString("PNGDurationTrigger");
                        break;
                    case ISampleCountTrigger sampTrigger:
                        image = GetBitmapSourceFromString("PNGSampleCountTrigger");
                        break;
                    default:
                        image = GetBitmapSourceFromString("PNGHostTrigger");
                        break;
                }
                return image;
            }
        }

        public override IEnumerable Children
        {
            get { return this; }
        }

        public override ITrigger InternalInterface
        {
            get { return base.InternalInterface; }
            // The wrapper subscribes only when the assigned trigger also implements
            // INotifyCollectionChanged.
            set
            {
                base.InternalInterface = value;
                var track = InternalInterface as INotifyCollectionChanged;
                if (track != null)
                {
                    track.CollectionChanged += OnCollectionChanged;
                }
            }
        }

        public void OnCollectionChanged(Object sender,
                                        NotifyCollectionChangedEventArgs e)
        {
            // Only Reset is forwarded, re-raised with this wrapper as the sender; other actions
            // are dropped.
            if (NotifyCollectionChangedAction.Reset == e.Action)
            {
                if (CollectionChanged != null)
                {
                    var reseteventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    CollectionChanged(this, reseteventArgs);
                }
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion
        #region IHaveNameProperty Members

        public override string DisplayName
        {
            get { return InternalInterface.Name; }
        }

        public override bool Enabled
        {
            get { return InternalInterface.Enabled; }
        }
        #endregion

        /// <summary>
        /// A trigger that is not an ITriggerEventsClientInformation has no children. If its clients
        /// include an IRasterGroup, the first one found is listed first and every IRaster client is
        /// skipped. Otherwise each ITriggeredRaster client is listed in client order, so rasters A
        /// and B alone give A then B.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            var childList = new List<TriggerEventsClientWrapper>();
            if (InternalInterface is ITriggerEventsClientInformation eventsClients)
            {
                var isRasterGroupTriggered = false;
                if (eventsClients.Clients.FirstOrDefault(client => client is IRasterGroup) is IRasterGroup rasterGroup)
                {
                    var clientWrapper = new TriggerEventsClientWrapper {InternalInterface = rasterGroup as ITriggerEventsClient};
                    childList.Add(clientWrapper);
                    isRasterGroupTriggered = true;
                }
                foreach (var client in eventsClients.Clients)
                {
                    if (isRasterGroupTriggered && client is IRaster)
                        continue;
                    if (!(client is ITriggeredRaster)) continue;
                    var clientWrapper = new TriggerEventsClientWrapper {InternalInterface = client};
                    childList.Add(clientWrapper);
                }
            }
            return childList.GetEnumerator();
        }
    }
}
