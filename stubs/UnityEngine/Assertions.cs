// Stand-in for Unity's UnityEngine.Assertions (Unity is a host program and is not rebuilt): the game only
// names the namespace (StageBar.cs, left out of the build), so this marker only makes the namespace exist.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker { }
}
