using System.Xml;
using EvbeRo.Utils.XmlUtils;
using UnityEngine;

namespace EvbeRo.State
{
    /// <summary>
    /// The game version that wrote the save. A save from another version is migrated to this one
    /// when it loads (no saved data has changed form between versions yet) and saved as it.
    /// </summary>
    public class VersionController : StateController<VersionController>
    {
        string _version = Application.version;

        public VersionController(GameState owner) : base(owner) { }

        /// <summary>
        /// A save without a version comes from before versions were recorded.
        /// </summary>
        public override void Load(XmlNode node)
        {
            _version = node.GetAttrValue("version", "0");
        }

        public override void Save(XmlElement elem)
        {
            elem.AddAttrValue("version", _version);
        }

        public string Version => _version;

        public void CheckMigrate()
        {
            if (_version == Application.version)
                return;
            Debug.LogFormat("VersionController.CheckMigrate() save version {0} migrated to {1}", _version, Application.version);
            _version = Application.version;
        }
    }
}
