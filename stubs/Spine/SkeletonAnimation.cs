// Stand-in for Spine's SkeletonAnimation: nothing is drawn; it holds the name of the animation playing.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName;
    }
}
