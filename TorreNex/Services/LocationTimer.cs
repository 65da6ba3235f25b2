using System;
using Xamarin.Forms;

namespace TorreNex.Services
{
    public class LocationTimer
    {
        private static LocationTimer _instance;

        public static LocationTimer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocationTimer();
                }
                return _instance;
            }
        }

        private object _lockObject = new object();

        private LocationTimer()
        {

        }

        private bool TimerActive
        {
            get
            {
                lock (_lockObject)
                {
                    return _timerActive;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _timerActive = value;
                }
            }
        }

        private bool _timerActive = false;

        // Counts the starts; a timer from an earlier start ends at its next tick, so a start while
        // one runs, or a stop and a start within one interval, leaves one timer running.
        private int _starts = 0;

        public void StartTimer()
        {
            TimerActive = true;
            int start = ++_starts;
            // The first refresh comes only after 30 seconds, not at start.
            Device.StartTimer(TimeSpan.FromSeconds(30), () => start == _starts && TimerFunc());
        }

        public void StopTimer()
        {
            TimerActive = false;
        }

        /// <summary>
        /// Xamarin.Forms calls this every 30 seconds while it returns true, and returning false
        /// ends the timer. A stop therefore takes effect at the next tick, without a refresh.
        /// </summary>
        private bool TimerFunc()
        {
            if (TimerActive)
            {
                GPSLocation.Instance.RefreshCurrentLocation();
            }

            return TimerActive;
        }
    }
}
