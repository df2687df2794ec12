/*
 * State controller that owns the first-cut-scene flag. Load and Save hand the XML node straight to
 * the State object, and Watched exposes the flag read-only. SetWatched sets the flag and asks the
 * owning GameState to save at once.
 */
using System.Xml;
using EvbeRo.State;
using EvbeRo.State.FirstCutScene;

namespace EvbeRo.State
{
    public class FirstCutSceneController : StateController<FirstCutSceneController>
    {
        FirstCutScene.State _state = new FirstCutScene.State();

        public bool Watched { get { return _state.Watched; } }
        
        public FirstCutSceneController(GameState owner) : base(owner)
        {
 
        }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void PostLoad()
        {
            if(_state.Watched == false)
            {
                _state.Watched = false;
            }
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public void SetWatched()
        {
            _state.Watched = true;
            Owner.Save();
        }
    }
}
