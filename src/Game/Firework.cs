/*
 * Plays an animation as a task, stays Running while the clip plays, and on ending raises the
 * happiness of every Mood in the scene before hiding itself.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    public class Firework : Interactable
    {
        public float happinessBonus;
        public Animation animation;

        public override bool OnStart(Servant servant)
        {
            animation.Play();
            return true;
        }

        public override TaskStatus OnUpdate(Servant servant)
        {
            return animation.IsPlaying(animation.clip.name) ? TaskStatus.Running : TaskStatus.Success;
        }

        /// <summary>
        /// The bonus is added whatever status the end is given, so a failed run still grants it.
        /// </summary>
        public override void OnEnd(Servant servant, TaskStatus status)
        {
            var moods = FindObjectsOfType<Mood>();
            foreach (var mood in moods)
            {
                mood.Happiness += happinessBonus;
            }

            gameObject.SetActive(false);
        }
    }
}
