// Stand-in for Spine's Spine.Unity.SkeletonAnimation component: keeps the animation name it is set to.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        // The animation playing on track 0; empty or null clears it.
        public string AnimationName { get; set; }
    }
}
