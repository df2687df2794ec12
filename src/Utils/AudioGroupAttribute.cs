using System;

namespace EvbeRo.Utils
{
    /// <summary>
    /// The sound group an AudioEvent belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AudioGroupAttribute : Attribute
    {
        public enum Group { Common, Regrata, Cruize, Stage }

        public Group group;

        public AudioGroupAttribute(Group group)
        {
            this.group = group;
        }
    }
}
