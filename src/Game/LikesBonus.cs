using System;
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Likes a stage gets. A struct, so applying bonuses to a copy leaves the asset's value alone.
    /// </summary>
    [Serializable]
    public struct LikesBonus
    {
        public int likes;

        public LikesBonus(int likes)
        {
            this.likes = likes;
        }

        public void Apply(LikesBonus bonus)
        {
            likes += bonus.likes;
        }

        public int Calculate()
        {
            return likes;
        }

        /// <summary>
        /// Gives the guest a LikesModifier, so this bonus is added to each of its later rewards.
        /// </summary>
        public void ApplyModifier(Guest guest)
        {
            guest.gameObject.AddComponent<LikesModifier>().bonus = this;
        }
    }

    public class LikesModifier : MonoBehaviour
    {
        public LikesBonus bonus;
    }
}
