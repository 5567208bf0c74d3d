// Stand-in for Android (the phone's main looper): one UI thread running posted work in order, with its SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidHost
{
    public sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;
        private int _operations;
        private volatile bool _busy;
        private long _lastWork = Stopwatch.GetTimestamp();

        // Raised on the UI thread with what a work item threw (an app would crash; the screen reports it).
        public event Action<Exception> Crashed;
        // Raised on the UI thread each time the queue runs empty.
        public event Action Idle;

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        // Async void methods started on this thread (commands, event handlers) that have not finished.
        public int Operations => Volatile.Read(ref _operations);

        public bool IsQuiet(TimeSpan quiet) => _queue.Count == 0 && !_busy && Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastWork)) >= quiet;

        public override void Post(SendOrPostCallback d, object state) { if (!_queue.IsAddingCompleted) _queue.Add((d, state)); }
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return true; });
        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
        public override SynchronizationContext CreateCopy() => this;

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent) return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try { done.SetResult(func()); }
                catch (Exception ex) { done.SetException(ex); }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        public void Stop() => _queue.CompleteAdding();

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                _busy = true;
                try { callback(state); }
                catch (Exception ex) { Crashed?.Invoke(ex); }
                finally { Interlocked.Exchange(ref _lastWork, Stopwatch.GetTimestamp()); _busy = false; }
                try { if (_queue.Count == 0) Idle?.Invoke(); }
                catch (Exception ex) { Crashed?.Invoke(ex); }
            }
        }
    }
}
