// Part of the phone stand-in: the app's main thread, a queue that runs posted work one item at a time, and the wait until the app is idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Handset
{
    sealed class MainThread : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        long _lastActivity;
        int _running;
        int _requestsInFlight;

        /// <summary>Raised with what a posted item threw: on a phone, the app would crash.</summary>
        public event Action<Exception> Crashed;

        public MainThread()
        {
            _subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref _running, 1);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                finally
                {
                    Interlocked.Exchange(ref _running, 0);
                    Touch();
                }
            }
        }

        void Touch() => Interlocked.Exchange(ref _lastActivity, _clock.ElapsedMilliseconds);

        /// <summary>Queues the action; once the phone is off, work posted to it is dropped.</summary>
        public void Enqueue(Action action)
        {
            Touch();
            try
            {
                _queue.Add(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits until nothing is queued or running here or waiting in the thread pool, no HTTP
        /// request is on its way, and nothing has happened for the settle time; gives up after the
        /// limit.
        /// </summary>
        public void WaitIdle(int settleMilliseconds = 200, int limitMilliseconds = 15000)
        {
            var limit = _clock.ElapsedMilliseconds + limitMilliseconds;
            while (_clock.ElapsedMilliseconds < limit)
            {
                if (ThreadPool.PendingWorkItemCount > 0)
                    Touch();
                var quiet = _queue.Count == 0 && Volatile.Read(ref _running) == 0 && Volatile.Read(ref _requestsInFlight) == 0
                    && _clock.ElapsedMilliseconds - Interlocked.Read(ref _lastActivity) >= settleMilliseconds;
                if (quiet)
                    return;
                Thread.Sleep(10);
            }
        }

        // HTTP requests are counted from the events HttpClient writes.
        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                lock (_subscriptions)
                    _subscriptions.Add(listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal)));
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref _requestsInFlight);
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref _requestsInFlight);
            Touch();
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }

        public void Dispose()
        {
            lock (_subscriptions)
                foreach (var subscription in _subscriptions)
                    subscription.Dispose();
            _queue.CompleteAdding();
        }
    }
}
