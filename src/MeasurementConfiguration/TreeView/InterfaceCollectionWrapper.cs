/*
 * Mirrors a collection as an observable list of tree wrappers, one per item that is a
 * TInternalInterface; other items get no wrapper. The constructor builds the wrappers by
 * enumerating the collection, then follows its change events if it raises any. Added items are
 * inserted at the reported position, removed items drop their wrapper, and every other change
 * rebuilds the whole list.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;


namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// The tree items of a collection: one wrapper per item, kept in step with the collection when it reports changes.
    /// </summary>
    /// <typeparam name="TWrapper">The tree item that wraps one item.</typeparam>
    /// <typeparam name="TInternalInterface">The interface of the wrapped items.</typeparam>
    /// <typeparam name="TCollection">The wrapped collection.</typeparam>
    internal class InterfaceCollectionWrapper<TWrapper, TInternalInterface, TCollection> : ObservableCollection<TWrapper>
        where TWrapper : TreeItemWrapperBase<TInternalInterface>, new()
    {
        private readonly TCollection collection;

        public InterfaceCollectionWrapper(TCollection collection)
        {
            this.collection = collection;
            this.Fill();

            if (collection is INotifyCollectionChanged notifier)
            {
                notifier.CollectionChanged += this.OnCollectionChanged;
            }
        }

        private static TWrapper CreateWrapper(TInternalInterface item)
        {
            return new TWrapper { InternalInterface = item };
        }

        private void Fill()
        {
            if (this.collection is IEnumerable items)
            {
                foreach (TInternalInterface item in items.OfType<TInternalInterface>())
                {
                    this.Add(CreateWrapper(item));
                }
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // NewStartingIndex is -1 when the source gives no position, which makes each
                    // item fall through to Add. Otherwise the index advances after each insert, so
                    // items keep their order: two items starting at 2 land at 2 and 3.
                    int index = e.NewStartingIndex;
                    foreach (TInternalInterface item in e.NewItems.OfType<TInternalInterface>())
                    {
                        if (index >= 0 && index <= this.Count)
                        {
                            this.Insert(index++, CreateWrapper(item));
                        }
                        else
                        {
                            this.Add(CreateWrapper(item));
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        // Only the first wrapper whose wrapped object equals the removed item
                        // goes, so a duplicate item loses one wrapper per removal; an item with no
                        // wrapper is ignored.
                        var wrapper = this.FirstOrDefault(w => Equals(w.InternalInterfaceObject, item));
                        if (wrapper != null)
                        {
                            this.Remove(wrapper);
                        }
                    }
                    break;

                // Replace, Move and Reset create fresh wrappers for all items, so existing wrapper
                // objects are dropped.
                default:
                    this.Clear();
                    this.Fill();
                    break;
            }
        }
    }
}
