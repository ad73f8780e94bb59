/*
 * Three timer states; Off is 0, so a default value reads as Off.
 */
using UnityEngine;
using UnityEngine.UI;

public enum SkillTimerState
{
    Off,
    Normal,
    Perfect,
}
