// Stand-in for Unity's UnityEngine.Assertions (Unity is a host program and is not rebuilt): the game
// only names the namespace, so Assert holds nothing yet.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
