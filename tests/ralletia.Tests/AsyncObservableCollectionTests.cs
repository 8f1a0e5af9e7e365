using System.Collections.Specialized;
using System.Threading;
using ralletia;
using Xunit;

namespace ralletia.Tests
{
    public class AsyncObservableCollectionTests
    {
        /// <summary>
        /// Runs what is sent to it inline, with itself as the current context, and notes how many
        /// items the watched list held when the first call was sent.
        /// </summary>
        private class RecordingContext : SynchronizationContext
        {
            public System.Collections.ICollection Watched;
            public int? CountWhenSent;

            public override void Send(SendOrPostCallback d, object state)
            {
                if (CountWhenSent == null && Watched != null)
                    CountWhenSent = Watched.Count;
                SynchronizationContext old = Current;
                SetSynchronizationContext(this);
                try { d(state); }
                finally { SetSynchronizationContext(old); }
            }
        }

        [Fact]
        public void AddFromWorkerThreadChangesAndRaisesThroughCreatorContext()
        {
            SynchronizationContext old = SynchronizationContext.Current;
            var creatorContext = new RecordingContext();
            SynchronizationContext.SetSynchronizationContext(creatorContext);
            try
            {
                var alarms = new AsyncObservableCollection<AlarmMessage>();
                creatorContext.Watched = alarms;
                SynchronizationContext raisedIn = null;
                NotifyCollectionChangedAction? action = null;
                alarms.CollectionChanged += (s, e) => { raisedIn = SynchronizationContext.Current; action = e.Action; };

                var worker = new Thread(() => alarms.Add(new AlarmMessage { Message = "Shutdown..." }));
                worker.Start();
                worker.Join();

                // The worker's Add reaches the creator context before the list has changed.
                Assert.Equal(0, creatorContext.CountWhenSent);
                Assert.Same(creatorContext, raisedIn);
                Assert.Equal(NotifyCollectionChangedAction.Add, action);
                Assert.Single(alarms);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }
    }
}
