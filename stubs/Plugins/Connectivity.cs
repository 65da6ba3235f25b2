// Stand-in for Xam.Plugin.Connectivity: the connection is switched on the screen.
namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        public bool IsConnected { get; set; } = true;
    }
}
