// Stand-in for the phone's main thread: a loop that runs what is dispatched or posted to it, one at a
// time, as MAUI's dispatcher and as the thread's SynchronizationContext, as a phone's UI thread does.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Dispatching;

namespace Phone
{
    public class MainLooper : SynchronizationContext, IDispatcher, IDispatcherProvider
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private Thread _thread = Thread.CurrentThread;
        // Async void methods started on this thread that have not ended yet.
        private int _running;

        public bool IsDispatchRequired => Thread.CurrentThread != _thread;

        public IDispatcher GetForCurrentThread() => IsDispatchRequired ? null : this;

        public bool Dispatch(Action action)
        {
            _queue.Add(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

        public override void Post(SendOrPostCallback callback, object state) => Dispatch(() => callback(state));

        public override void OperationStarted() => Interlocked.Increment(ref _running);

        public override void OperationCompleted() => Interlocked.Decrement(ref _running);

        /// <summary>
        /// Runs the action on the calling thread, which is the main thread from now on, then all that it
        /// dispatches or awaits, until nothing is left. Answers false when nothing has happened for the
        /// given time while something still waits (an alert that no one answers, say).
        /// </summary>
        public bool Run(Action action, int quietMilliseconds = 2000)
        {
            var previous = Current;
            _thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            try
            {
                Dispatch(action);
                while (_queue.Count > 0 || _running > 0)
                {
                    if (!_queue.TryTake(out var next, quietMilliseconds))
                        return false;
                    try
                    {
                        next();
                    }
                    // What escapes an async void method ends up here; on a phone it would end the app.
                    catch (Exception e)
                    {
                        Console.WriteLine($"Stopped: {e.GetType().Name}: {e.Message}");
                    }
                }
                return true;
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
