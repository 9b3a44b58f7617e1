// Stand-in for Android's main looper: one thread that runs posted messages in order.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.StandIn
{
    /// <summary>
    /// The device's main (UI) thread. Messages run one at a time in due order; a message that
    /// throws is recorded in <see cref="Phone.Crashes"/> and the loop goes on.
    /// </summary>
    public sealed class MainLoop
    {
        private readonly object _gate = new object();
        private readonly List<(DateTime due, long seq, Action action)> _queue = new List<(DateTime, long, Action)>();
        private long _seq;
        private DateTime _lastRun = DateTime.UtcNow;
        private readonly Thread _thread;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        public void Post(Action action) => PostDelayed(action, TimeSpan.Zero);

        public void PostDelayed(Action action, TimeSpan delay)
        {
            lock (_gate)
            {
                // Due times use the wall clock (UtcNow), while Android's queue uses uptime, which
                // does not jump when the device clock is changed.
                _queue.Add((DateTime.UtcNow + delay, _seq++, action));
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>Runs the function on the main thread and returns its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsMainThread)
            {
                return function();
            }
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = function(); }
                    catch (Exception exception) { error = exception; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new InvalidOperationException(error.Message, error);
            }
            return result;
        }

        public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>
        /// Waits until nothing due has run for <paramref name="quiet"/>, or the timeout passes.
        /// Work running off the main thread (a download) counts through the messages it posts back.
        /// </summary>
        public void WaitIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                lock (_gate)
                {
                    var now = DateTime.UtcNow;
                    bool due = _queue.Exists(item => item.due <= now + quiet);
                    if (!due && now - _lastRun >= quiet)
                    {
                        return;
                    }
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>Waits until the condition, checked on the main thread, holds.</summary>
        public bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            do
            {
                if (Invoke(condition))
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            while (DateTime.UtcNow < end);
            return false;
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new MainLoopSynchronizationContext(this));
            while (true)
            {
                Action next;
                lock (_gate)
                {
                    while (true)
                    {
                        var now = DateTime.UtcNow;
                        int index = -1;
                        for (int i = 0; i < _queue.Count; i++)
                        {
                            if (_queue[i].due <= now && (index < 0 || _queue[i].due < _queue[index].due
                                || (_queue[i].due == _queue[index].due && _queue[i].seq < _queue[index].seq)))
                            {
                                index = i;
                            }
                        }
                        if (index >= 0)
                        {
                            next = _queue[index].action;
                            _queue.RemoveAt(index);
                            break;
                        }
                        var wait = TimeSpan.FromMilliseconds(200);
                        foreach (var item in _queue)
                        {
                            if (item.due - now < wait) wait = item.due - now;
                        }
                        Monitor.Wait(_gate, wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                    }
                }
                try
                {
                    next();
                }
                catch (Exception exception)
                {
                    Phone.ReportCrash(exception);
                }
                finally
                {
                    lock (_gate)
                    {
                        _lastRun = DateTime.UtcNow;
                    }
                }
            }
        }
    }

    /// <summary>Sends awaits that started on the main thread back to it.</summary>
    public sealed class MainLoopSynchronizationContext : SynchronizationContext
    {
        private readonly MainLoop _loop;

        public MainLoopSynchronizationContext(MainLoop loop)
        {
            _loop = loop;
        }

        public override void Post(SendOrPostCallback d, object state) => _loop.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => _loop.Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;
    }
}
