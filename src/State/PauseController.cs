/*
 * Holds pause owners in a set and sets Time.timeScale from that set after every change. The saved
 * pause state is only loaded and saved; the pausing methods do not read it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace EvbeRo.State
{
    /// <summary>
    /// Game time (Time.timeScale) stands still while any owner holds a pause. Each owner counts
    /// once, however often it pauses.
    /// </summary>
    public class PauseController : StateController<PauseController>
    {
        Pause.State _state = new Pause.State();
        readonly HashSet<object> _owners = new HashSet<object>();

        public PauseController(GameState owner) : base(owner) { }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        public void PauseBy(object owner)
        {
            _owners.Add(owner);
            Apply();
        }

        public void UnpauseBy(object owner)
        {
            _owners.Remove(owner);
            // Removing an owner that never paused leaves the set as it was, but Apply still runs.
            Apply();
        }

        public void UnpauseAll()
        {
            _owners.Clear();
            Apply();
        }

        void Apply()
        {
            // A scale of 0 freezes scaled time and 1 is normal speed, so a scale set elsewhere is
            // overwritten on every change.
            Time.timeScale = _owners.Count > 0 ? 0f : 1f;
        }
    }
}
