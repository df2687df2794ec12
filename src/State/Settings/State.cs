/*
 * Music and sound switches, on for a new player, stored as the music and sounds attributes.
 */
using System.Xml;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Settings
{
    internal class State : XmlNodeSerializable<State>
    {
        public bool MusicOn = true;
        public bool SoundsOn = true;

        public State Load(XmlNode node)
        {
            // Each read passes the current value as the default argument.
            MusicOn = node.GetAttrValue("music", MusicOn);
            SoundsOn = node.GetAttrValue("sounds", SoundsOn);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("music", MusicOn);
            elem.AddAttrValue("sounds", SoundsOn);
        }
    }
}
