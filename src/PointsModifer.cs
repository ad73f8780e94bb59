/*
 * Serializable pairing of a stat id with an integer modifier defaulting to one.
 */
using System;

[Serializable]
public class PointsModifer {

	public string statId;
	public int modifier = 1;
}
