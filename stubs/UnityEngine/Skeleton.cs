// SKELETON (issue 3 in progress): engine types declared so that every helper's build sees them; each
// owner moves them into real files.
using System;
namespace UnityEngine
{
    public class Animator : Behaviour { }
    public struct AnimatorStateInfo { }
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
    public class Sprite : Object { }
    public class Material : Object { }
    public class MaterialPropertyBlock { }
    public class Renderer : Component { }
    public class SpriteRenderer : Renderer { }
    public class SpriteMask : Renderer { }
    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
    public class Camera : Behaviour { }
    public class ParticleSystem : Component { }
    [Serializable] public class AnimationCurve { }
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class ExecuteInEditModeAttribute : Attribute { }
}
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour { }
    public class NavMeshPath { }
}
namespace UnityEngine.Assertions { public static class Assert { } }
