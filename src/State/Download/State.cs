/*
 * Of these fields only LastDevice takes part in XML. Save always writes the current device
 * identifier rather than the field, so a different loaded value lasts only in memory until the
 * next save.
 */
using System.Xml;
using EvbeRo.Utils.XmlUtils;

using UnityEngine;

namespace EvbeRo.State.Download
{
    internal class State : XmlNodeSerializable<State>
    {
        /// <summary>
        /// LastSaveVersion, UserCode, LastDefsCrc32 and LastDefsClient are never loaded or saved
        /// here.
        /// </summary>
        public string LastSaveVersion = string.Empty;
        public string UserCode        = string.Empty;
        public uint LastDefsCrc32;
        public int  LastDefsClient;
        public string LastDevice    = SystemInfo.deviceUniqueIdentifier;

        public State Load(XmlNode node)
        {
            LastDevice = node.GetAttrValue("last_device", LastDevice);
            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("last_device", SystemInfo.deviceUniqueIdentifier);
        }
    }
}
