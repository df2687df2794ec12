// Stand-in for Spine's runtime data (Spine): skeleton data with its skins and animations (plain lists that
// code fills), a skeleton whose SetSkin checks the skin exists, and an animation state recording the entry
// set on each track. Nothing is drawn or animated, no event fires.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public List<Skin> Skins { get; } = new List<Skin>();

        public List<Animation> Animations { get; } = new List<Animation>();

        public Animation FindAnimation(string animationName) => Animations.Find(a => a.Name == animationName);
    }

    public class Skin
    {
        public Skin(string name) => Name = name;

        public string Name { get; }
    }

    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        public float Duration { get; }
    }

    public class Skeleton
    {
        readonly SkeletonData data;

        public Skeleton(SkeletonData data) => this.data = data;

        public void SetSkin(string skinName)
        {
            if (!data.Skins.Exists(s => s.Name == skinName)) throw new ArgumentException("Skin not found: " + skinName);
        }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) => SkeletonData = skeletonData;

        public SkeletonData SkeletonData { get; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public AnimationState(AnimationStateData data) => Data = data;

        public AnimationStateData Data { get; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = Data.SkeletonData.FindAnimation(animationName) ?? throw new ArgumentException("Animation not found: " + animationName);
            return tracks[trackIndex] = new TrackEntry { Animation = animation };
        }

        // Mixing out is not modelled: the track is emptied at once.
        public void SetEmptyAnimation(int trackIndex, float mixDuration) => tracks.Remove(trackIndex);

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var entry) ? entry : null;
    }
}
