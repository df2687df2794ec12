using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Marks a balloon item: GiveAwayStation ties it to the guest instead of handing it over.
    /// </summary>
    public class Balloon : MonoBehaviour
    {
    }
}
