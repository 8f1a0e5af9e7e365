using System.Collections.Specialized;
using System.Threading;
using ralletia;
using Xunit;

namespace ralletia.Tests
{
    public class AsyncObservableCollectionTests
    {
        /// <summary>Runs what is sent to it inline, with itself as the current context.</summary>
        private class RecordingContext : SynchronizationContext
        {
            public override void Send(SendOrPostCallback d, object state)
            {
                SynchronizationContext old = Current;
                SetSynchronizationContext(this);
                try { d(state); }
                finally { SetSynchronizationContext(old); }
            }
        }

        [Fact]
        public void AddFromWorkerThreadRaisesCollectionChangedThroughCreatorContext()
        {
            SynchronizationContext old = SynchronizationContext.Current;
            var creatorContext = new RecordingContext();
            SynchronizationContext.SetSynchronizationContext(creatorContext);
            try
            {
                var alarms = new AsyncObservableCollection<AlarmMessage>();
                SynchronizationContext raisedIn = null;
                NotifyCollectionChangedAction? action = null;
                alarms.CollectionChanged += (s, e) => { raisedIn = SynchronizationContext.Current; action = e.Action; };

                var worker = new Thread(() => alarms.Add(new AlarmMessage { Message = "Shutdown..." }));
                worker.Start();
                worker.Join();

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
