/*
 * Picks one option uniformly at random on each call, independently of earlier picks, either to
 * spawn from it or as the Determine result. An empty options array logs an error and returns null.
 */
using UnityEngine;

namespace EvbeRo.Game
{
    [CreateAssetMenu(fileName = "New RandomGuest", menuName = "Hotel/Random Guest", order = 1)]
    public class RandomGuest : GuestAssetBase
    {
        public GuestAssetBase[] options;

        public override GameObject SpawnGuest(Vector3 position)
        {
            if (options.Length == 0)
            {
                Debug.LogError(name + " random guest is empty!");
                return null;
            }
            else
                return options[Random.Range(0, options.Length)].SpawnGuest(position);
        }

        public override GuestAssetBase Determine()
        {
            if (options.Length == 0)
            {
                Debug.LogError(name + " random guest is empty!");
                return null;
            }
            else
                return options[Random.Range(0, options.Length)];
        }
    }
}
