// Stand-ins for Unity's animation types (Unity is a host program and is not rebuilt). An Animator keeps
// its parameters and triggers; its controller is editor data and is not loaded, so no state runs and
// no StateMachineBehaviour is called by it. A legacy Animation ends at once: its clips are blank
// placeholders of length 0. AnimationCurve evaluates its keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (var c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        T Get<T>(int id) => _parameters.TryGetValue(id, out var v) ? (T)v : default;

        public void SetTrigger(string name) => _parameters[StringToHash(name)] = true;
        public void ResetTrigger(string name) => _parameters[StringToHash(name)] = false;
        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public void SetInteger(string name, int value) => _parameters[StringToHash(name)] = value;
        public int GetInteger(int id) => Get<int>(id);
        public void SetFloat(string name, float value) => _parameters[StringToHash(name)] = value;

        // Without a controller there is no state to enter, as in Unity for an Animator that has none.
        public void Play(int stateNameHash, int layer, float normalizedTime) { }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationClip : Object
    {
        public float length => 0f;
    }

    public class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip _clip;
        [SerializeField] AnimationClip[] _clips = new AnimationClip[0];
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get => _clip; set => _clip = value; }

        public bool isPlaying => false;

        public bool IsPlaying(string name) => false;

        public bool Play() => _clip != null;

        public bool Play(string animation) => GetClip(animation) != null;

        public void Stop() { }

        public AnimationClip GetClip(string name) =>
            _clip != null && _clip.name == name ? _clip : Array.Find(_clips, c => c != null && c.name == name);

        public AnimationState this[string name]
        {
            get
            {
                if (GetClip(name) == null) return null;
                if (!_states.TryGetValue(name, out var state)) _states[name] = state = new AnimationState();
                return state;
            }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        /// <summary>Cubic Hermite between the keys around time; clamped to the first and last key.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                var a = keys[i - 1];
                var b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                    + (3f * s2 - 2f * s3) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
