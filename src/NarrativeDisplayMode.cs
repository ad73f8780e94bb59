/*
 * Lists six display modes, with implicit values zero through five in declared order.
 */
using UnityEngine;

public enum NarrativeDisplayMode
{
    narrative,
    chat,
    inline,
    twitter,
    email,
    tournament,
}
