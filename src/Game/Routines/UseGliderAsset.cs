/*
 * Asset menu entry that creates guest routine orders of type UseGlider.
 */
using UnityEngine;

namespace EvbeRo.Game.Routines
{
    [CreateAssetMenu(fileName = "New UseGlider", menuName = "Hotel/Use Glider", order = 1)]
    public class UseGliderAsset : GuestRoutineOrder<UseGlider>
    {
    }
}
