// Stand-in for Plugin.Connectivity: the phone's network, which the phone switches on and off.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        public bool IsConnected { get; private set; } = true;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>Called by the phone when its network comes or goes.</summary>
        public void SetConnected(bool isConnected)
        {
            IsConnected = isConnected;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = isConnected });
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
