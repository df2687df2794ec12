/*
 * Persisted flag saying whether the first cut scene was watched, stored in a "watched" XML
 * attribute. Load returns this instance so the call can be chained.
 */
using System.Xml;
using EvbeRo.Utils;
using EvbeRo.Utils.XmlUtils;
using XmlUtils = EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.FirstCutScene
{
    class State : XmlUtils.XmlNodeSerializable<State>, XmlUtils.XmlNodeLoadable<State>, XmlUtils.XmlNodeSaveable<State>
    {
        public bool Watched = false;

        public State Load(XmlNode node)
        {
            Watched = node.GetAttrValue("watched", Watched);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("watched", Watched);
        }
    }
}
