/*
 * Booster counts in the save: State maps each booster name to a BoosterState, and Load and Save
 * hand that dictionary to the node-dictionary helpers under the element name booster.
 */
using System.Collections.Generic;
using System.Xml;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Boosters
{
    public class BoosterState : XmlNodeSerializable<BoosterState>
    {
        public string Name;
        public int Count;

        public BoosterState(string name, int count)
        {
            Name = name;
            Count = count;
        }

        public BoosterState Load(XmlNode node)
        {
            // Only count is read here and written in Save; Name comes from the constructor, which
            // State.Load's factory calls with each entry's name and zero.
            Count = node.GetAttrValue("count", Count);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("count", Count);
        }
    }

    internal class State : XmlNodeSerializable<State>
    {
        /// <summary>
        /// Keyed by BoosterName as a string; saved as one "booster" element per entry.
        /// </summary>
        public Dictionary<string, BoosterState> BoosterStates = new Dictionary<string, BoosterState>();

        public State Load(XmlNode node)
        {
            BoosterStates = node.LoadNodeDict<BoosterState>("booster", name => new BoosterState(name, 0));

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.SaveNodeDict<BoosterState>("booster", BoosterStates);
        }
    }
}
