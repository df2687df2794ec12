/*
 * Animator state that collects every Djinnable in the scene on entry and shuffles them. It then
 * hands them one by one to DjinnController, spaced time seconds apart, and sets the Hide trigger
 * once all have been launched.
 */
using System;
using UnityEngine;

namespace EvbeRo.Game
{
    public class DjinnState : StateMachineBehaviour
    {
        public float time = 0;
        Djinnable[] targets;
        int launched;
        float t;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            targets = FindObjectsOfType<Djinnable>();
            // Each slot swaps with a random later slot, so the launch order differs on each entry.
            for (int i = 0; i < targets.Length - 1; i++)
            {
                int index = UnityEngine.Random.Range(i + 1, targets.Length);
                var target = targets[index];
                targets[index] = targets[i];
                targets[i] = target;
            }
            launched = 0;
            t = 0;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            t += Time.deltaTime;
            // With time 0.5, target 0 goes on the first update, target 1 once t passes 0.5, and so
            // on. A time of 0 launches all targets at once.
            while (launched < targets.Length && launched * time < t)
            {
                MonobehSingleton<DjinnController>.Instance.DjinnIt(targets[launched]);
                launched++;
            }
            if (launched >= targets.Length)
            {
                animator.SetTrigger("Hide");
            }
        }
    }
}
