namespace ralletia
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Threading;

    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// This captures the constructing thread's context. Construct on a thread whose
        /// SynchronizationContext.Current is not null, or the Send calls below have no target.
        /// </summary>
        private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IEnumerable<T> list):base(list)
        {
        }

        /// <summary>
        /// Runs a change of the list on the creator thread, so the list never changes while the
        /// view reads it; its notifications are then raised there too.
        /// </summary>
        private void ChangeOnCreatorThread(SendOrPostCallback change)
        {
            if (SynchronizationContext.Current == _synchronizationContext)
                change(null);
            else
                _synchronizationContext.Send(change, null);
        }

        protected override void InsertItem(int index, T item)
        {
            ChangeOnCreatorThread(_ => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            ChangeOnCreatorThread(_ => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            ChangeOnCreatorThread(_ => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            ChangeOnCreatorThread(_ => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            ChangeOnCreatorThread(_ => base.ClearItems());
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (SynchronizationContext.Current == _synchronizationContext)
            {
                // Execute the CollectionChanged event on the current thread
                RaiseCollectionChanged(e);
            }
            else
            {
                // Raises the CollectionChanged event on the creator thread
                _synchronizationContext.Send(RaiseCollectionChanged, e);
            }
        }

        private void RaiseCollectionChanged(object param)
        {
            // We are in the creator thread, call the base implementation directly
            base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (SynchronizationContext.Current == _synchronizationContext)
            {
                // Execute the PropertyChanged event on the current thread
                RaisePropertyChanged(e);
            }
            else
            {
                // Raises the PropertyChanged event on the creator thread
                _synchronizationContext.Send(RaisePropertyChanged, e);
            }
        }

        private void RaisePropertyChanged(object param)
        {
            // We are in the creator thread, call the base implementation directly
            base.OnPropertyChanged((PropertyChangedEventArgs)param);
        }
    }
}
