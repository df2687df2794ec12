/*
 * Pooled speech-bubble view that pins itself to a transform, shows text, can hold the game paused
 * while active, and shifts its frame sideways each frame to stay inside the controller's
 * MinX..MaxX. Play stores the pause flag before activating the object, so OnEnable reads the
 * current value. OnDisable releases the pause using the same flag.
 */
namespace EvbeRo.Game {
    using EvbeRo.UI;
    using State;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class BarkBubble : MonoBehaviour {
        public TMP_Text text;

        protected Animator animator;

        protected bool pause;

        Vector3[] frame = new Vector3[4];

        public RectTransform speechFrame;

        protected Vector3 speechFrameLocal;

        public void Awake() {
            animator = GetComponent<Animator>();
            // Cached once so each reuse from the pool starts from the designed frame offset, which
            // undoes shifts made during earlier use.
            speechFrameLocal = speechFrame.localPosition;
        }

        public void Play(Transform point, string text, bool pause = false) {
            GetComponent<CanvasPin>().pinnedTo = point;
            this.text.text = text;
            this.pause = pause;
            gameObject.SetActive(true);
        }

        public void Hide() {
            if (animator) {
                animator.SetTrigger("Disappear");
            } 
        }

        public void OnEnable() {
            speechFrame.localPosition = speechFrameLocal;
            if (pause) {
                StateController<PauseController>.Instance.PauseBy(this);
            }
        }

        public void OnDisable() {
            if (pause) {
                StateController<PauseController>.Instance.UnpauseBy(this);
            }
        }
        
        public bool allowOffscreen;
        
        // adjusts speech frame to remain on screen after loacalization
        public void LateUpdate() {
            // Corners 0 and 3 from GetWorldCorners are bottom-left and bottom-right. For example,
            // with MinX = -5 and the bottom-left corner at x = -6, the frame moves right by 1.
            if (!allowOffscreen) {
                speechFrame.GetWorldCorners(frame);
                if (frame[0].x < MonobehSingleton<BarkController>.Instance.MinX) {
                    speechFrame.position += new Vector3(
                        MonobehSingleton<BarkController>.Instance.MinX - frame[0].x,
                        0, 0);
                }

                if (frame[3].x > MonobehSingleton<BarkController>.Instance.MaxX) {
                    speechFrame.position += new Vector3(
                        MonobehSingleton<BarkController>.Instance.MaxX - frame[3].x,
                        0, 0);
                }
            }
        }
    }
}
