/*
 * Persists one purchase counter as the count attribute.
 */
using System.Xml;
using EvbeRo.Events;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Purchases
{
    internal class State : XmlNodeSerializable<State>
    {
        public int Count;

        public State Load(XmlNode node)
        {
            // A missing attribute keeps the current value, 0 on a fresh state.
            Count = node.GetAttrValue("count", Count);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("count", Count);
        }
    }
}
