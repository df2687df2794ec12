// Stand-in for Unity's player loop (Unity is a host program and is not rebuilt). Engine is the one entry
// outside Unity's API: the host and the tests call Engine.RunFrame(s) to run frames, Engine.Focus/Pause/
// Quit to deliver the application messages, Engine.PressKey to press a key for the next frame, and
// Engine.Reset to start from an empty world. A frame runs Start for new behaviours, the trigger messages
// (Physics.cs), Update, the coroutines that are due, LateUpdate, the end-of-frame coroutines, then the
// destroys of the frame. Time, the coroutine yield types and AsyncOperation live here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<Action> _nextFrame = new List<Action>();

        /// <summary>Frame length used by RunFrame() when none is given.</summary>
        public const float DefaultDeltaTime = 1f / 30f;

        /// <summary>Called with a scene's name when SceneManager loads it, so that whoever plays the
        /// engine's part (host, test) builds that scene's objects.</summary>
        public static event Action<string> SceneLoading;

        internal static void RaiseSceneLoading(string scene) => SceneLoading?.Invoke(scene);

        internal static void Register(MonoBehaviour b) => _behaviours.Add(b);

        /// <summary>Destroys every object and starts again from an empty active scene at time zero.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All.ToArray()) go.DestroyNow();
            _behaviours.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _nextFrame.Clear();
            Input.downAt.Clear();
            SceneLoading = null;
            SceneManager.ResetScenes();
            Prefabs.ClearCache();
            Time.ResetClock();
        }

        public static void RunFrames(int count, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < count; i++) RunFrame(deltaTime);
        }

        /// <summary>Runs frames of deltaTime until the given unscaled seconds have passed.</summary>
        public static void RunFor(float seconds, float deltaTime = DefaultDeltaTime)
        {
            var end = Time.unscaledTime + seconds - deltaTime * 0.01f;
            while (Time.unscaledTime < end) RunFrame(deltaTime);
        }

        public static void RunFrame(float deltaTime = DefaultDeltaTime)
        {
            Time.Advance(deltaTime);
            var pending = _nextFrame.ToArray();
            _nextFrame.Clear();
            foreach (var action in pending) action();
            foreach (var b in Live()) EnsureStarted(b);
            Triggers.Step();
            foreach (var b in Live())
            {
                if (!b.isActiveAndEnabled) continue;
                EnsureStarted(b);
                b.Send("Update");
            }
            ResumeCoroutines(false);
            foreach (var b in Live())
                if (b.started && b.isActiveAndEnabled) b.Send("LateUpdate");
            ResumeCoroutines(true);
            FlushDestroys();
        }

        // Start, once, before a behaviour's first Update.
        static void EnsureStarted(MonoBehaviour b)
        {
            if (b.started || !b.isActiveAndEnabled) return;
            b.started = true;
            b.Send("Start");
        }

        static MonoBehaviour[] Live()
        {
            _behaviours.RemoveAll(b => b.destroyed);
            return _behaviours.ToArray();
        }

        // ---- application messages ----

        public static void Focus(bool hasFocus) => Broadcast("OnApplicationFocus", hasFocus);

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void Quit() => Broadcast("OnApplicationQuit");

        /// <summary>Presses a key for the next frame (the device's back button is KeyCode.Escape).</summary>
        public static void PressKey(KeyCode key) => Input.downAt[key] = Time.frameCount + 1;

        static void Broadcast(string message, params object[] args)
        {
            foreach (var b in Live())
                if (b.isActiveAndEnabled) b.Send(message, args);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        static void FlushDestroys()
        {
            while (_destroyQueue.Count > 0)
            {
                var batch = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (var o in batch) Object.DestroyImmediate(o);
            }
        }

        internal static void NextFrame(Action action) => _nextFrame.Add(action);

        // ---- coroutines ----

        /// <summary>A null owner makes a coroutine that no behaviour owns, such as a scene load.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            _coroutines.Remove(co);
        }

        internal static void StopCoroutinesOf(MonoBehaviour owner)
        {
            foreach (var co in _coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) StopCoroutine(co);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.done || co.startFrame == Time.frameCount && !endOfFrame) continue;
                if (co.waitEndOfFrame != endOfFrame) continue;
                if (co.IsWaiting()) continue;
                Step(co);
            }
        }

        // Runs the coroutine up to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            co.ClearWait();
            co.startFrame = Time.frameCount;
            while (!co.done)
            {
                if (!co.detached && !co.owner)
                {
                    StopCoroutine(co);
                    return;
                }
                var top = co.stack.Last();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (!more)
                {
                    co.stack.RemoveAt(co.stack.Count - 1);
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                var current = top.Current;
                switch (current)
                {
                    case IEnumerator nested:
                        co.stack.Add(nested);
                        continue;
                    case WaitForSeconds w:
                        co.resumeAt = Time.time + w.seconds;
                        break;
                    case WaitForEndOfFrame _:
                        co.waitEndOfFrame = true;
                        break;
                    case Coroutine other:
                        co.waitFor = other;
                        break;
                    case AsyncOperation op:
                        co.waitOp = op;
                        break;
                }
                return;
            }
        }

        // A coroutine that waits on a finished one resumes in the same frame, as in Unity.
        static void Finish(Coroutine co)
        {
            StopCoroutine(co);
            foreach (var waiting in _coroutines.Where(c => c.waitFor == co).ToArray()) Step(waiting);
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly List<IEnumerator> stack = new List<IEnumerator>();
        internal bool done;
        internal readonly bool detached;
        internal int startFrame;
        internal float resumeAt = float.MinValue;
        internal bool waitEndOfFrame;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            detached = owner is null;
            stack.Add(routine);
        }

        internal void ClearWait()
        {
            resumeAt = float.MinValue;
            waitEndOfFrame = false;
            waitFor = null;
            waitOp = null;
        }

        internal bool IsWaiting() =>
            Time.time < resumeAt || (waitFor != null && !waitFor.done) || (waitOp != null && !waitOp.isDone);
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        public WaitForSecondsRealtime(float time) => _until = Time.realtimeSinceStartup + time;
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
