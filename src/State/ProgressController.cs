using System.Collections.Generic;
using System.Xml;
using EvbeRo.Events;
using EvbeRo.State.Common;
using UnityEngine;

namespace EvbeRo.State
{
    public class ProgressController : StateController<ProgressController>
    {
        /// <summary>
        /// About the level just completed; each reader (the menu's one-time hint, the chest bar)
        /// has its own flag.
        /// </summary>
        public class JustCompleted
        {
            public bool ChestBar;
            public bool MenuTutorOnce;
        }

        Progress.State _state = new Progress.State();
        string _outroScene;
        float _levelStartTime;

        public JustCompleted levelJustCompleted = new JustCompleted();

        public ProgressController(GameState owner) : base(owner) { }

        /// <summary>
        /// A new player starts at the first level of the first chapter and location.
        /// </summary>
        public override void Init()
        {
            _state.LevelId = new LevelId();
        }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public LevelId LevelId => _state.LevelId;

        /// <summary>
        /// The outro of the level won last; null when it has none.
        /// </summary>
        public string OutroScene => _outroScene;

        /// <summary>
        /// True once the last configured level has been won.
        /// </summary>
        public bool IsLevelsEnded()
        {
            return LevelId.CompareTo(StateController<ConfsController>.Instance.GetLastLevel()) > 0;
        }

        /// <summary>
        /// The current level begins: it takes a life, starts its objectives and its analytics
        /// progression.
        /// </summary>
        public void StartLevel()
        {
            _levelStartTime = Time.realtimeSinceStartup;
            StateController<LivesController>.Instance.DropLive();
            StateController<AnalyticsController>.Instance.StartProgressionEvent(LevelId);
            var objectives = StateController<ObjectivesController>.Instance;
            objectives.BuildObjectives(StateController<ConfsController>.Instance.FindLevelInfo(LevelId));
            objectives.StartObjectives();
        }

        /// <summary>
        /// The current level ends. The boosters used are spent. A win gives back the life taken at
        /// the start, checks the chapter chest and moves on to the next level (next chapter and
        /// location when one runs out, past the last chapter's end when all are won); a loss keeps
        /// the life taken.
        /// </summary>
        public void EndLevel(bool win)
        {
            var boosters = StateController<BoostersController>.Instance;
            var lives = StateController<LivesController>.Instance;
            ObjectivesController.TimeObjective?.Stop();
            StateController<AnalyticsController>.Instance.EndProgressionEvent(LevelId, win,
                (int)(Time.realtimeSinceStartup - _levelStartTime), boosters.GetActivatedBoostersPerLevel(), new Dictionary<string, int>());
            boosters.DeactivateAllBoosters();
            levelJustCompleted.ChestBar = levelJustCompleted.MenuTutorOnce = win;

            if (!win)
            {
                if (!StateController<ImmortalityController>.Instance.IsImmortal)
                    lives.AdjustLivesAfterLostLevel();
                Owner.Save();
                return;
            }

            var confs = StateController<ConfsController>.Instance;
            lives.RestoreDroppedLive();
            _outroScene = confs.FindLevelInfo(LevelId).OutroScene;
            StateController<ChapterChestController>.Instance.CheckReward(LevelId);

            // Past the last level of all, the id stays in the last chapter, where the chest bar
            // still finds the chapter's reward.
            var next = new LevelId(LevelId.Location, LevelId.Chapter, LevelId.Level + 1, 0, 0);
            if (confs.FindLevelInfo(next) == null)
            {
                var chapter = new LevelId(next.Location, next.Chapter + 1, 0, 0, 0);
                if (confs.FindChapterInfo(chapter) == null)
                    chapter = new LevelId(next.Location + 1, 0, 0, 0, 0);
                if (confs.FindChapterInfo(chapter) != null)
                    next = chapter;
            }
            next.InnerLevel = next.TotalLevel = confs.GetLevelNumber(next);
            _state.LevelId = next;

            Owner.Save();
            EventManager.Fire(new Level_Pushed());
        }
    }
}
