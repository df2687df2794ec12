/*
 * Keeps a single OffTimer whose start_time and delta_time attributes sit directly on this state's
 * element.
 */
using EvbeRo.State;
using EvbeRo.State.Common;
using EvbeRo.State.Immortality;
using EvbeRo.Utils.XmlUtils;
using System.Xml;

namespace EvbeRo.State.Immortality
{
    internal class State : XmlNodeSerializable<State>
    {
        /// <summary>
        /// Zero returns a fresh timer, so this state owns its own instance.
        /// </summary>
        public OffTimer ImmortalTimer = OffTimer.Zero;

        public State Load(XmlNode node)
        {
            // Load fills the existing timer and returns that same object.
            ImmortalTimer = ImmortalTimer.Load(node);
            return this;
        }

        public void Save(XmlElement elem)
        {
            ImmortalTimer.Save(elem);
        }
    }
}
