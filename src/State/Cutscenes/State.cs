/*
 * Persists the LastSkipped string as the last_skipped attribute. The value defaults to empty when
 * the attribute is absent.
 */
using System.Xml;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Cutscenes
{
    internal class State : XmlNodeSerializable<State>
    {
        public string LastSkipped = "";

        public State Load(XmlNode node)
        {
            LastSkipped = node.GetAttrValue("last_skipped", "");

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("last_skipped", LastSkipped);
        }
    }
}
