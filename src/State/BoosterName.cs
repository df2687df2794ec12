/*
 * Names the boosters, with None as the first value.
 */
namespace EvbeRo.State
{
    public enum BoosterName {
        None, SuperBellboy, SuperHostess, SuperCoon, DjinnTonic, Rocket
    };
}
