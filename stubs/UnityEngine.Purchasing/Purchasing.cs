// Stand-in for Unity IAP (UnityEngine.Purchasing): billing. Nothing in the game calls it (LastLevelWindow only
// names the namespace), so this marker only makes the namespace exist and nothing is ever paid.
namespace UnityEngine.Purchasing
{
    internal static class NamespaceMarker { }
}
