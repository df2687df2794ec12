/*
 * Constraint that fails on the first expired order of any kind; it is active and listening only
 * when the level sets NoExpire.
 */
using UnityEngine;
using EvbeRo.Game;
using EvbeRo.State;

namespace EvbeRo.UI.Stage
{
    public class NoExpiredObjective : LevelConstraint
    {
        public override void Init(LevelInfo levelInfo)
        {
            if (levelInfo.NoExpire)
            {
                gameObject.SetActive(true);
                CommonStarter<LevelController>.Instance.OnOrderExpired.AddListener(order => IsFailed = true);
            }else
            {
                gameObject.SetActive(false);
           }
        }
    }
}
