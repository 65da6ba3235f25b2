using System;
using System.Linq;
using Plugin.Connectivity;
using TorreNex.Helper;
using Xamarin.Forms;

namespace TorreNex.Services
{
    public class SyncTimer
    {
        private static SyncTimer _instance;

        public static SyncTimer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SyncTimer();
                }
                return _instance;
            }
        }

        private object _lockObject = new object();

        private SyncTimer()
        {

        }

        /// <summary>
        /// Every read and write takes the same lock, so all threads see one on/off state. It starts
        /// off until it is set.
        /// </summary>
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

        // Set while a check runs, so a prompt left unanswered is not shown again over itself.
        private bool _checking = false;

        public void StartTimer()
        {
            TimerActive = true;
            int start = ++_starts;
            Device.StartTimer(TimeSpan.FromSeconds(30), () => start == _starts && TimerFunc());
        }

        public void StopTimer()
        {
            TimerActive = false;
        }

        /// <summary>
        /// Checks for new data only while a user is logged in (Main is on the stack), online, and
        /// no other check or sync runs.
        /// </summary>
        private bool TimerFunc()
        {
            if (TimerActive && !_checking && !Runtime.SyncUpBusy && !Runtime.SyncDownBusy && CrossConnectivity.Current.IsConnected
                && App.nav.NavigationStack.OfType<Views.Main>().Any())
            {
                Check();
            }

            return TimerActive;
        }

        /// <summary>
        /// After a download the user is taken back to Main, whose counts are taken again: by its
        /// OnAppearing when pages are popped, here when Main is showing already.
        /// </summary>
        private async void Check()
        {
            _checking = true;
            if (await SyncData.SyncCheck())
            {
                Views.Main main = App.nav.NavigationStack.OfType<Views.Main>().First();
                if (App.nav.NavigationStack.Last() == main)
                {
                    ((ViewModels.Main)main.BindingContext).UpdateProjectCounts();
                }
                while (App.nav.NavigationStack.Last() != main)
                {
                    await App.nav.PopAsync(false);
                }
            }
            _checking = false;
        }
    }
}
