using EvbeRo.Game;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// Keeps a stage UI element over a world transform, mapped through the main camera's viewport
    /// to the stage UI camera.
    /// </summary>
    public class CanvasPin : MonoBehaviour
    {
        public Transform pinnedTo;

        void LateUpdate()
        {
            if (pinnedTo)
            {
                UpdatePosition();
            }
        }

        public void UpdatePosition()
        {
            var pos = Camera.main.WorldToViewportPoint(pinnedTo.position);
            transform.position = LevelController.Instance.stageUI.UICamera.ViewportToWorldPoint(pos);
        }
    }
}
