/*
 * A guest asset that spawns a copy of one prefab at the given position with no rotation, names the
 * copy after the asset, and resolves Determine to itself.
 */
using UnityEngine;
using Spine;

namespace EvbeRo.Game
{
    [CreateAssetMenu(fileName = "New Guest", menuName = "Hotel/CustomGuest", order = 1)]
    public class CustomGuestAsset : GuestAssetBase
    {
        public GameObject guestPrefab;

        public override GameObject SpawnGuest(Vector3 position)
        {
            var guest = GameObject.Instantiate(guestPrefab, position, Quaternion.identity);
            guest.name = name;
            return guest;
        }

        public override GuestAssetBase Determine()
        {
            return this;
        }
    }
}
