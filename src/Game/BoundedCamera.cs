using System;
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Camera whose view is kept inside the allowed bounds.
    /// </summary>
    public class BoundedCamera : MonobehSingleton<BoundedCamera>
    {
        public Bounds ActualBounds
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The wanted view clamped to the allowed bounds and the camera's aspect.
        /// </summary>
        public Bounds Sample(Bounds wanted)
        {
            throw new NotImplementedException();
        }

        public void SetCamera(Bounds bounds)
        {
            throw new NotImplementedException();
        }
    }
}
