/*
 * Kinds of level objective, with None as the first value.
 */
using UnityEngine;

namespace EvbeRo.State
{
    public enum ObjectiveType
    {
        None,
        Score,
        Build,
        NoExpire,
        NoTrash,
        NoBanished,
        Guests,
        Time,
        Trash
    }
}
