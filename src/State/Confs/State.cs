/*
 * Confs stays null until Init loads the holder from assets.
 */
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Confs
{
    internal class State
    {
        public ConfsHolder Confs;

        public void Init()
        {
            Confs = ConfsHolder.CreateFromAssets();
        }
    }
}
