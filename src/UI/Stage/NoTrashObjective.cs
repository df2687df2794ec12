/*
 * Constraint that fails when OnOrderUpdate is called while the level's NoTrash flag is set. Init
 * stores the flag and shows or hides the object to match.
 */
using UnityEngine;
using EvbeRo.Game;
using EvbeRo.Game.Routines;
using EvbeRo.State;

namespace EvbeRo.UI.Stage
{
    public class NoTrashObjective : LevelConstraint
    {
        bool objectiveActive;

        public void OnOrderUpdate()
        {
            if (!objectiveActive) return;
            
            IsFailed = true;


        }
 


        public override void Init(LevelInfo levelInfo)
        {
            objectiveActive = levelInfo.NoTrash;
            

            gameObject.SetActive(levelInfo.NoTrash);
        }
    }
}
