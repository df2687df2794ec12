/*
 * Each frame, in edit mode too, sets the orthographic size to centralValue + offset and the Y
 * position to centralY + offset, so the bottom edge stays at centralY - centralValue whatever
 * offset is.
 */
namespace EvbeRo.Game {
    using UnityEngine;

    [ExecuteInEditMode]
    public class GroundedZoomer : MonoBehaviour {
        public float centralValue = 7.5f;
        public float offset;
        public float centralY;

        private new Camera camera;
        
        private void Start() {
            camera = GetComponent<Camera>();
        }

        private void Update() {
            camera.orthographicSize = centralValue + offset;
            transform.position = new Vector3(transform.position.x, centralY + offset, transform.position.z);
        }
    }
}
