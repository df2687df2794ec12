using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeRo.State
{
    /// <summary>
    /// The boosters' art, loaded from Resources "Configs/BoostersBase".
    /// </summary>
    public class BoosterAssetBase : ScriptableObject
    {
        [Serializable]
        public class Item
        {
            public BoosterName name;
            public Sprite big;
            public Sprite icon;
        }

        public List<Item> items = new List<Item>();

        /// <summary>
        /// Null when the booster has no entry.
        /// </summary>
        public Item Get(BoosterName booster) => items.Find(i => i.name == booster);
    }
}
