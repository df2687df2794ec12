/*
 * Tags a GameObject with a hint text; each instance registers with the hint controller in Awake,
 * announces its text when enabled and unregisters on destroy.
 */
using UnityEngine;

namespace EvbeRo.Game
{
    public class Hint : MonoBehaviour
    {
        public string hint;

        public static Hint AddTo(GameObject go, string hint)
        {
            var o = go.AddComponent<Hint>();
            o.hint = hint;
            // AddComponent already ran OnEnable while the text was still null, so the announcement
            // is made here instead.
            if (o.isActiveAndEnabled)
            {
                HintController.Instance.OnHintAdded.Invoke(hint);
            }
            return o;
        }

        public void Awake()
        {
            HintController.Instance.pingHints.Add(this);
        }

        public void OnEnable()
        {
            if (hint != null)
                HintController.Instance.OnHintAdded.Invoke(hint);
        }

        public void Show(Character character = null)
        {
            HintController.Show(hint, character);
        }

        public void OnDestroy()
        {
            if (HintController.Instance)
            {
                HintController.Instance.pingHints.Remove(this);
            }
        }
    }
}
