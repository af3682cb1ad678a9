// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Types.Collections.
// MonitoredCollection: an observable collection that reports every item that enters or leaves it
// to the ItemAdded / ItemRemoved hooks of its subclasses.
using System.Collections.ObjectModel;

namespace torneTec.Common.Types.Collections
{
    public class MonitoredCollection<T> : ObservableCollection<T>
    {
        protected virtual void ItemAdded(T item)
        {
        }

        protected virtual void ItemRemoved(T item)
        {
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            ItemAdded(item);
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            ItemRemoved(old);
            ItemAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            T old = this[index];
            base.RemoveItem(index);
            ItemRemoved(old);
        }

        protected override void ClearItems()
        {
            var old = new T[Count];
            CopyTo(old, 0);
            base.ClearItems();
            foreach (T item in old)
            {
                ItemRemoved(item);
            }
        }
    }
}
