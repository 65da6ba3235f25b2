// Stand-in for Android's main looper: one thread that runs all UI work, with its SynchronizationContext and timers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Screen
{
    internal sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly HashSet<Timer> timers = new HashSet<Timer>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        int operations;
        int running;
        long lastWork;

        public MainLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public static MainLoop Instance { get; set; }

        public Thread Thread { get; }

        /// <summary>
        /// Runs on the loop after each piece of work.
        /// </summary>
        public Action AfterWork { get; set; }

        /// <summary>
        /// Takes what a piece of work threw (an app crash on a phone).
        /// </summary>
        public Action<Exception> OnError { get; set; }

        /// <summary>
        /// Async void methods started on the loop that have not finished.
        /// </summary>
        public int Operations => Volatile.Read(ref operations);

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (Action work in queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref running, 1);
                try
                {
                    work();
                    AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }
                Volatile.Write(ref lastWork, clock.ElapsedMilliseconds);
                Volatile.Write(ref running, 0);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                queue.Add(() => d(state));
            }
            catch (InvalidOperationException)
            {
                // The loop has stopped (the app was restarted): late work is dropped.
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state), Timeout.InfiniteTimeSpan);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
        }

        /// <summary>
        /// Runs the action on the loop and waits for it; what it throws is thrown here.
        /// </summary>
        public void Invoke(Action action, TimeSpan timeout)
        {
            if (Thread.CurrentThread == Thread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                }, null);
                if (!done.Wait(timeout))
                    throw new TimeoutException("The main loop did not answer in " + timeout.TotalSeconds + " s (blocked).");
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(error);
        }

        /// <summary>
        /// True when nothing is queued or running and nothing ran for the quiet period.
        /// </summary>
        public bool IsQuiet(int quietMilliseconds)
        {
            return queue.Count == 0 && Volatile.Read(ref running) == 0
                && clock.ElapsedMilliseconds - Volatile.Read(ref lastWork) >= quietMilliseconds;
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (timers)
                        timers.Remove(timer);
                    timer.Dispose();
                }
            }, null));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            lock (timers)
            {
                foreach (Timer timer in timers)
                    timer.Dispose();
                timers.Clear();
            }
            queue.CompleteAdding();
            if (Thread.CurrentThread != Thread)
                Thread.Join(TimeSpan.FromSeconds(10));
        }
    }
}
