/*
 * Enumerates tap-tap-tap kinds; Clean is the only declared value.
 */
namespace EvbeRo.Game
{
    public enum TapTapTapType { Clean }
}
