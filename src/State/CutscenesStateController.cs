/*
 * Remembers the name of the last skipped cutscene and persists it through the state object's Load
 * and Save.
 */
using System.Xml;

namespace EvbeRo.State
{
    public class CutscenesStateController : StateController<CutscenesStateController>
    {
        private EvbeRo.State.Cutscenes.State _state = new EvbeRo.State.Cutscenes.State();

        public CutscenesStateController(GameState owner) : base(owner) {}

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public string LastSkipped
        {
            get { return _state.LastSkipped; }
            // Each assignment saves the whole game state at once, even when the value is
            // unchanged.
            set { _state.LastSkipped = value; Owner.Save(); }
        }
    }
}
