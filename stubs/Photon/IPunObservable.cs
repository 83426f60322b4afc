// Stand-in for Photon PUN's IPunObservable: a script whose state the master writes and the others read.
public interface IPunObservable
{
    void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info);
}
