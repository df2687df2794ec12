/*
 * Builds DOTween sequences for one objective's valkyrie: it arrives at a given position, its text
 * disappears, then it flies beside the target and pops out. ObjectivesAwesome chains these
 * sequences for all objectives. ShowTarget reveals the target and can be reached from the valkyrie
 * through ObjectiveWowValkyrie.
 */
using DG.Tweening;
using UnityEngine;
using EvbeRo.Utils;
using Sequence = DG.Tweening.Sequence;

namespace EvbeRo.UI.Stage
{
    public class ObjectiveWow : MonoBehaviour
    {
        public Transform target;
        public GameObject valkyrie;
        private const string incomeAnim = "ObjectiveIncome";
        private const string textDisappearAnim = "ObjectiveTextDisappear";
        private const string popAnim = "ObjectivePop";
        private const string idleAnim = "ObjectiveIdle";


        /// <summary>
        /// TextDisappear fills this and FlyToTarget uses it as its start delay, so TextDisappear
        /// must be built first or the delay stays zero.
        /// </summary>
        private float textDisappearLength;

        private void Awake()
        {
        }

        public Sequence IncomeSeq(Vector3 incomePosition)
        {
            var anim = valkyrie.GetComponent<Animation>();
            var seq = DOTween.Sequence();

            // Callbacks run when the sequence plays, not when it is built, so the valkyrie is
            // placed and shown at play time.
            seq.AppendCallback(() =>
            {
                gameObject.SetActive(true);
                valkyrie.transform.position = incomePosition;
                valkyrie.SetActive(true);
                anim.Play(incomeAnim);
            }).AppendCallback(() =>
            {
            });

            return seq;
        }

        public Sequence TextDisappear()
        {
            var anim = valkyrie.GetComponent<Animation>();
            var seq = DOTween.Sequence();
            seq.AppendCallback(() => { anim.Play(textDisappearAnim); });
            // The clip length is read now, while the sequence is built, so FlyToTarget called
            // afterwards can see it.
            textDisappearLength = anim.GetClip(textDisappearAnim).length;
            return seq;
        }

        public Sequence FlyToTarget()
        {
            var anim = valkyrie.GetComponent<Animation>();
            var seq = DOTween.Sequence();
            // The flight ends 239 units to the left of the target, at its height and depth.
            var pos = new Vector3(target.position.x - 239f, target.position.y, target.position.z);
            // The move takes 0.5 seconds after the delay. The pop clip then plays, and an interval
            // as long as that clip passes before the valkyrie is hidden.
            seq.Append(valkyrie.transform.DOMove(pos, 0.5f))
                .SetDelay(textDisappearLength)
                .AppendCallback(() =>
                {
                    anim.Play(popAnim);
                })
                .AppendInterval(anim.GetClip(popAnim).length)
                .AppendCallback(() => valkyrie.SetActive(false));
            return seq;
        }

        public void ShowTarget()
        {
            target.gameObject.SetActive(true);
        }
    }
}
