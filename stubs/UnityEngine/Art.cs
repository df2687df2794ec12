// Stand-ins for Unity's art and animation objects (Unity is a host program and is not rebuilt): art is a
// blank placeholder named by its path; a legacy Animation ends at once.
namespace UnityEngine
{
    public class Font : Object { }

    public class Animation : Behaviour
    {
        public bool isPlaying => false;

        public bool Play(string animation) => true;
    }
}
