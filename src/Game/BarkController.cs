/*
 * Scene singleton that hands out pooled speech bubbles and tracks the ones waiting for a tap.
 * Tap-to-hide bubbles go into a first-in, first-out queue. While that queue is non-empty, a
 * BoxCollider2D blocker is enabled so OnMouseDown receives clicks, and each click hides the oldest
 * bubble. MinX and MaxX are the world-space left and right edges of this object's RectTransform,
 * which bubbles read to stay inside.
 */
namespace EvbeRo.Game {
    using EvbeRo.UI;
    using System;
    using System.Collections;
    using State;
    using System.Collections.Generic;
    using UnityEngine;

    public class BarkController : MonobehSingleton<BarkController> {
        public Animator tapString;
        protected ObjectPool pool;
        protected BoxCollider2D blocker;
        public float MinX { get; protected set; }
        public float MaxX { get; protected set; }

        protected Queue<BarkBubble> tapQueue = new Queue<BarkBubble>();

        public void Start() {
            pool = GetComponent<ObjectPool>();
            blocker = GetComponent<BoxCollider2D>();
            blocker.enabled = tapQueue.Count > 0;

            Vector3[] corners = new Vector3[4];
            GetComponent<RectTransform>().GetWorldCorners(corners);
            MinX = corners[0].x;
            MaxX = corners[3].x;
        }

        public BarkBubble Play(Transform point, string text, bool pause = false, bool tapToHide = false) {
            var bubble = pool.Get().GetComponent<BarkBubble>();
            bubble.Play(point, text, pause);

            if (tapToHide) {
                tapQueue.Enqueue(bubble);
                blocker.enabled = tapQueue.Count > 0;
                tapString.gameObject.SetActive(tapQueue.Count > 0);
                tapString.SetInteger("TapQueue", tapQueue.Count);
            }

            return bubble;
        }

        public void OnMouseDown() {
            if (tapQueue.Count > 0) {
                var bubble = tapQueue.Dequeue();
                if (bubble) {
                    bubble.Hide();
                }

                blocker.enabled = tapQueue.Count > 0;
                tapString.SetInteger("TapQueue", tapQueue.Count);

                // The tap prompt is hidden through an animator trigger rather than by deactivating
                // it, and only once the queue is empty.
                if (tapString.gameObject.activeSelf && tapQueue.Count <= 0) {
                    tapString.SetTrigger("Hide");
                }
            }
        }
    }
}
