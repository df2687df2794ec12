/*
 * Has no persisted fields: Load returns itself unchanged and Save writes nothing.
 */
using System.Xml;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Pause
{
    internal class State : XmlNodeSerializable<State>
    {
        public State Load(XmlNode node)
        {
            return this;
        }

        public void Save(XmlElement elem)
        {
        }
    }
}
