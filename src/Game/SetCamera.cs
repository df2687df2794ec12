/*
 * Behavior-tree action that moves the bounded camera from its current bounds to a target box over
 * time seconds, shaped by curve. The target is first passed through the camera's Sample. Each
 * update lerps center and size by the curve value and applies them, and OnEnd commits the final
 * bounds as ActualBounds.
 */
namespace EvbeRo.Game {
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;
    using EvbeRo.UI.Stage;
    using UnityEngine;

    [TaskCategory("Cutscene")]
    public class SetCamera : Action {
        public Vector3 center;
        public Vector3 size = new Vector3(10f, 6f, 0f);
        public AnimationCurve curve;
        public float time = 1;

        public static SetCamera SelectedTask;

        [System.Serializable]
        public struct DrawerProxy {
            [System.NonSerialized]
            public SetCamera parent;
        }

        public DrawerProxy ping;

        private Bounds start;
        private Bounds finish;
        private Bounds b;

        private BoundedCamera cam;

        private float t;
        private bool done;

        public override void OnStart() {
            cam = MonobehSingleton<BoundedCamera>.Instance;
            start = cam.ActualBounds;
            finish = cam.Sample(new Bounds(center, size));

            t = 0;
            done = false;
        }

        public override TaskStatus OnUpdate() {
            // A time of 0 jumps straight to v = 1. The curve is sampled before t advances, so the
            // first frame uses curve(0). LerpUnclamped lets curve values outside 0..1 overshoot.
            float v = time == 0 ? 1 : curve.Evaluate(t / time);
            t += Time.deltaTime;
            if (t >= time) {
                b = finish;
                done = true;
            }
            else {
                b.center = Vector3.LerpUnclamped(start.center, finish.center, v);
                b.size = Vector3.LerpUnclamped(start.size, finish.size, v);
                cam.SetCamera(b);
            }

            return done ? TaskStatus.Success : TaskStatus.Running;
        }

        public override void OnEnd() {
            if (cam) cam.ActualBounds = b;
        }
    }
}
