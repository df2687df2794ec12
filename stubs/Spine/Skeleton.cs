// SKELETON (issue 3 in progress)
namespace Spine { public class TrackEntry { } }
namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour { }
    public class SkeletonGraphic : UnityEngine.UI.Graphic { }
}
namespace Spine.Unity.AnimationTools { }
