/*
 * Three shirt sizes, Small through Large, with implicit values 0, 1 and 2.
 */
using UnityEngine;
using UnityEngine.UI;

public enum ShirtSize
{
    Small,
    Medium,
    Large
}
