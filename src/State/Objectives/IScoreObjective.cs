/*
 * Holds the player's score against the level goal and reports completion once the goal is reached.
 * Every score change, Reset included, fires a score-change event and an update event. It is always
 * active.
 */
using EvbeRo.Events;

namespace EvbeRo.State.Objectives
{
    public class IScoreObjective : ILevelObjective
    {
        int score;
        int targetScore;

        public IScoreObjective(LevelInfo info)
        {
            if (info == null)
                return;

            // With null info targetScore stays 0, so IsComplete is true from the start.
            targetScore = info.Scores.Goal;
        }

        public int TargetScore
        {
            get { return targetScore; }
        }

        /// <summary>
        /// Score earned by the player.
        /// </summary>
        public int Score
        {
            get { return score; }
            set
            {
                score = value;
                EventManager.Fire(new Objective_ScoreChange(Type, score));
                EventManager.Fire(new Objective_Update(Type));
            }
        }

        public override ObjectiveType Type
        {
            get { return ObjectiveType.Score; }
        }

        public override bool IsComplete
        {
            // Completes at or above the goal, e.g. goal 100 with score 100 is complete.
            get { return Score >= targetScore; }
        }

        public override void Reset()
        {
            // Goes through the property, so resetting also fires both events.
            Score = 0;
        }

        public override bool IsActive => true;
    }
}
