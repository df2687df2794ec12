using System;
using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// A goal's icon in windows and stage widgets.
    /// </summary>
    public class ObjectiveIcon : MonoBehaviour
    {
        public ObjectiveType type;

        public void ShowTrail()
        {
            throw new NotImplementedException();
        }
    }
}
