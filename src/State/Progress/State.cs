/*
 * Persists the player's current LevelId as attributes on this state's element.
 */
using System.Xml;
using EvbeRo.Events;
using EvbeRo.State.Common;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Progress
{
    internal class State : XmlNodeSerializable<State>
    {
        public LevelId LevelId;

        public State Load(XmlNode node)
        {
            // LevelId has no initialiser, so it must be assigned before Load or Save, both of
            // which call into it.
            LevelId = LevelId.Load(node);

            return this;
        }

        public void Save(XmlElement elem)
        {
            LevelId.Save(elem);
        }
    }
}
