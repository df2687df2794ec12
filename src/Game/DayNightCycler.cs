using System.Collections.Generic;
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Day and night of a level: the sprite swappers it samples register themselves here.
    /// </summary>
    public class DayNightCycler : MonobehSingleton<DayNightCycler>
    {
        public Material spriteSwapperMaterial;
        public LinkedList<SpriteSwapperBlock> spriteSwappers = new LinkedList<SpriteSwapperBlock>();
        [Range(0f, 1f)]
        public float swapAlpha;

        void Update()
        {
            foreach (var swapper in spriteSwappers)
                swapper.Sample(swapAlpha);
        }
    }
}
