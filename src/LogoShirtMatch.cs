/*
 * Pairs a logo name with a shirt name; Serializable lets Unity store these pairs.
 */
using System;
using UnityEngine;

[Serializable]
public struct LogoShirtMatch
{
    public string logoName;
    public string shirtName;
}
