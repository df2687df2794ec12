// Stand-in for Spine's Unity components (Spine.Unity): the skeleton data asset, the skeleton components
// (world and UI), whose skeleton and animation state are made from the asset's data on first use, and the
// bone follower's settings. Spine.Unity.AnimationTools is only named in usings.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData data;

        public SkeletonData GetSkeletonData(bool quiet) => data ??= new SkeletonData();
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton skel;
        AnimationState animationState;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;

        public Skeleton skeleton => skel ??= new Skeleton(skeletonDataAsset.GetSkeletonData(false));

        public AnimationState state => animationState ??= new AnimationState(new AnimationStateData(skeletonDataAsset.GetSkeletonData(false)));
    }

    public class SkeletonGraphic : Graphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        AnimationState animationState;

        public AnimationState AnimationState => animationState ??= new AnimationState(new AnimationStateData(skeletonDataAsset.GetSkeletonData(false)));
    }

    public class BoneFollower : MonoBehaviour
    {
        public bool followBoneRotation = true;
        public bool followZPosition = true;
    }
}

namespace Spine.Unity.AnimationTools
{
    internal static class NamespaceAnchor { }
}
