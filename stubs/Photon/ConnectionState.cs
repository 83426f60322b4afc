// Stand-in for Photon PUN's ConnectionState.
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected
}
