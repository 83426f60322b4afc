// Stand-in for Photon PUN's DisconnectCause: why a connection failed or ended.
public enum DisconnectCause
{
    ExceptionOnConnect,
    DisconnectByServerLogic,
    DisconnectByServerTimeout,
    DisconnectByClientTimeout,
    Exception
}
