/*
 * Exposes the music and sound switches over the settings section it loads and saves; Sound checks
 * SoundsOn before logging any cue.
 */
using System.Xml;

namespace EvbeRo.State
{
    public class SettingsController : StateController<SettingsController>
    {
        Settings.State _state = new Settings.State();

        public SettingsController(GameState owner) : base(owner) { }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public bool MusicOn
        {
            get { return _state.MusicOn; }
            // Each set calls Owner.Save straight after storing the value.
            set { _state.MusicOn = value; Owner.Save(); }
        }

        public bool SoundsOn
        {
            get { return _state.SoundsOn; }
            set { _state.SoundsOn = value; Owner.Save(); }
        }
    }
}
