/*
 * Keeps a lives count and an OffTimer, all written as attributes on one element next to the
 * timer's start_time and delta_time.
 */
using System.Xml;
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.State.Common;
using EvbeRo.State.Lives;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Lives
{
    internal class State : XmlNodeSerializable<State>
    {
        public OffTimer LiveTimer = OffTimer.Zero;
        /// <summary>
        /// -1 survives loading when the lives attribute is missing, because Load passes the current
        /// value as the default.
        /// </summary>
        public int Lives = -1;

        public State Load(XmlNode node)
        {
            LiveTimer = LiveTimer.Load(node);
            Lives = node.GetAttrValue("lives", Lives);

            return this;
        }

        public void Save(XmlElement elem)
        {
            LiveTimer.Save(elem);
            elem.AddAttrValue("lives", Lives);
        }
    }
}
