/*
 * Event payload naming the TapTapTap type that finished; BuildObjective counts the Clean ones.
 */
using System;
using UnityEngine;

namespace EvbeRo.Game
{
    public struct TapTapTap_OnDone
    {
        public TapTapTapType Type;

        public TapTapTap_OnDone(TapTapTapType type)
        {
            Type = type;
        }
    }
}
