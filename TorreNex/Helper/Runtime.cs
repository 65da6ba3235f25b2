/*
 * Process-wide mutable state: sync busy flags, the last error text, an appended sync log, and the
 * target photo size used when resizing.
 */
using TorreNex.Models;
using Xamarin.Forms;

namespace TorreNex.Helper
{
    public static class Runtime
    {
        public static bool SyncUpBusy = false;
        public static bool SyncDownBusy = false;
        public static string LastErrorMessage = "";
        public static string SyncLog = "";
        public static int PHOTO_ASPECT_WIDTH = 800;
        public static int PHOTO_ASPECT_HEIGHT = 600;
    }
}
