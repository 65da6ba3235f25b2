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
    }
}
