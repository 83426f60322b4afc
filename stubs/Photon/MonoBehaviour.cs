// Stand-in for Photon PUN's Photon.MonoBehaviour: a plain engine script.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
