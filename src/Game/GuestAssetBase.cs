/*
 * Base for guest assets that spawn a guest and resolve to a concrete asset.
 */
using UnityEngine;

namespace EvbeRo.Game
{
    public abstract class GuestAssetBase : ScriptableObject
    {
        public abstract GameObject SpawnGuest(Vector3 position);
        public abstract GuestAssetBase Determine();
    }
}
