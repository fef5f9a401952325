/*
 * Wraps a collection that raises CollectionChanged and is also an IList<T>. Each list member is
 * forwarded to it unchanged, and each change is raised again as VectorChanged with the matching
 * CollectionChange kind and index. The wrapper only listens to the source's event, so changes made
 * through the wrapper and changes made directly on the wrapped collection both reach
 * VectorChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Windows.Foundation.Collections;

namespace ZalteTec.Models
{
    /// <summary>
    /// Shows a collection that reports its changes (an ObservableCollection) to XAML as an
    /// IObservableVector: every call goes to the wrapped collection, and its CollectionChanged is
    /// raised again as VectorChanged.
    /// </summary>
    public class ObservableVector<T> : IObservableVector<T>
    {
        private readonly IList<T> source;

        public ObservableVector(INotifyCollectionChanged source)
        {
            // The argument must also implement IList<T>, or this cast throws InvalidCastException.
            // The subscription on the next line keeps the wrapper reachable for as long as the
            // source is.
            this.source = (IList<T>)source;
            source.CollectionChanged += OnCollectionChanged;
        }

        public event VectorChangedEventHandler<T> VectorChanged;

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // With no subscriber, no event args are built.
            if (VectorChanged == null)
                return;
            VectorChangedEventArgs args = new VectorChangedEventArgs();
            switch (e.Action)
            {
                // For example, Insert(2, x) on the source raises Add with NewStartingIndex 2,
                // which is reported as ItemInserted at index 2.
                case NotifyCollectionChangedAction.Add:
                    args.CollectionChange = CollectionChange.ItemInserted;
                    args.Index = (uint)e.NewStartingIndex;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    args.CollectionChange = CollectionChange.ItemRemoved;
                    args.Index = (uint)e.OldStartingIndex;
                    break;
                case NotifyCollectionChangedAction.Replace:
                    args.CollectionChange = CollectionChange.ItemChanged;
                    args.Index = (uint)e.NewStartingIndex;
                    break;
                // Move and Reset both end here, so a moved item is reported as a full Reset rather
                // than as a remove and an insert.
                default:
                    args.CollectionChange = CollectionChange.Reset;
                    break;
            }
            VectorChanged(this, args);
        }

        public T this[int index]
        {
            get { return source[index]; }
            set { source[index] = value; }
        }

        public int Count
        {
            get { return source.Count; }
        }

        public bool IsReadOnly
        {
            get { return source.IsReadOnly; }
        }

        public void Add(T item)
        {
            source.Add(item);
        }

        public void Clear()
        {
            source.Clear();
        }

        public bool Contains(T item)
        {
            return source.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            source.CopyTo(array, arrayIndex);
        }

        public int IndexOf(T item)
        {
            return source.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            source.Insert(index, item);
        }

        public bool Remove(T item)
        {
            return source.Remove(item);
        }

        public void RemoveAt(int index)
        {
            source.RemoveAt(index);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return source.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return source.GetEnumerator();
        }
    }
}
