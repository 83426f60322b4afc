// Stand-in for Photon PUN's PhotonMessageInfo: passed along with serialized views; nothing in it is read.
public struct PhotonMessageInfo
{
}
