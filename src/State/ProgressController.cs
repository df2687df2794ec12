using System;
using System.Xml;
using EvbeRo.State.Common;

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

        public string OutroScene => throw new NotImplementedException();

        public bool IsLevelsEnded()
        {
            throw new NotImplementedException();
        }
    }
}
