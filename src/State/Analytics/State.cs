/*
 * Analytics section of the save: a single push switch, read from and written to the enable_push
 * attribute.
 */
using System.Xml;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Analytics
{
    internal class State : XmlNodeSerializable<State>
    {
        /// <summary>
        /// Push is on for a new player.
        /// </summary>
        public bool EnablePush = true;

        public State Load(XmlNode node)
        {
            // The current value goes in as the default argument.
            EnablePush = node.GetAttrValue("enable_push", EnablePush);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("enable_push", EnablePush);
        }
    }
}
