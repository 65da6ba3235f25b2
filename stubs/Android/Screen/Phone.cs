// Stand-in for the phone itself: starts the app's activity on the main loop and lets a user (or a test) read the screen and touch it.
using System;
using System.Diagnostics;
using System.Threading;

namespace Android.Screen
{
    public static class Phone
    {
        internal const int QuietMilliseconds = 200;
        internal static readonly TimeSpan Cap = TimeSpan.FromSeconds(60);
        static readonly object gate = new object();
        static Display display;

        static Phone()
        {
            HttpWatch.Start();
        }

        /// <summary>
        /// Starts the app as Android would (a new activity of that type on a new main loop, OnCreate then
        /// OnStart) and returns once it is idle. Calling it again restarts the app.
        /// </summary>
        public static void Start(Type activityType)
        {
            Display started;
            lock (gate)
            {
                display?.Close();
                display = started = new Display();
            }
            started.Open(activityType);
            started.WaitIdle();
        }

        /// <summary>
        /// Runs one screen command as a user types it, waits until the app is idle and returns the screen.
        /// </summary>
        public static string Do(string command)
        {
            Display current = Current;
            current.Loop.Invoke(() => current.Command(command ?? ""), Cap);
            current.WaitIdle();
            return Text;
        }

        /// <summary>
        /// Waits until the screen shows the text and returns the screen; throws with the screen on timeout.
        /// </summary>
        public static string WaitFor(string text, int seconds = 15)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                string screen = Text;
                if (screen.Contains(text))
                    return screen;
                if (watch.Elapsed.TotalSeconds >= seconds)
                    throw new TimeoutException("The screen did not show \"" + text + "\" in " + seconds + " s:" + Environment.NewLine + screen);
                Thread.Sleep(100);
            }
        }

        public static string Text
        {
            get
            {
                Display current = Current;
                string text = null;
                current.Loop.Invoke(() => text = current.Render(), Cap);
                return text;
            }
        }

        static Display Current
        {
            get
            {
                lock (gate)
                {
                    if (display == null)
                        throw new InvalidOperationException("The phone has not started an app (Phone.Start).");
                    return display;
                }
            }
        }
    }
}
