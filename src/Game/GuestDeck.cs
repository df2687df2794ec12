/*
 * Deals guest assets from a shuffled deck built from options, refilling it only once it is empty,
 * so each option is dealt once per round. SpawnGuest and Determine draw from the same deck.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvbeRo.Game
{
    [CreateAssetMenu(fileName = "New GuestDeck", menuName = "Hotel/Guest Deck", order = 1)]
    public class GuestDeck : GuestAssetBase
    {
        public GuestAssetBase[] options;

        protected Queue<GuestAssetBase> _deck = new Queue<GuestAssetBase>();
        protected void Shuffle()
        {
            // Swaps each slot with a random slot, which reorders the options array itself; the
            // next round starts shuffling from that order.
            for (var i = 0; i < options.Length; i++)
            {
                var rnd = Random.Range(0, options.Length);
                var x = options[rnd];
                options[rnd] = options[i];
                options[i] = x;
            }

            _deck.Clear();
            for (var i = 0; i < options.Length; i++)
            {
                _deck.Enqueue(options[i]);
            }
        }

        public override GameObject SpawnGuest(Vector3 position)
        {
            if (_deck.Count <= 0) Shuffle();
            return _deck.Dequeue().SpawnGuest(position);
        }

        public override GuestAssetBase Determine()
        {
            if (_deck.Count <= 0) Shuffle();
            return _deck.Dequeue();
        }
    }
}
