using System;
using EvbeRo.Game;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
    /// <summary>
    /// The level's UI root: its camera and the order-bubble pools by servant role. The StageTimer
    /// is below it and its Animator shows and hides it.
    /// </summary>
    public class StageUI : MonoBehaviour
    {
        [Serializable]
        public class BubblePools : SerializableDictionary<Servant.Role, ObjectPool> { }

        public Camera UICamera;

        [SerializableDictionary]
        public BubblePools bubbles;
    }
}
