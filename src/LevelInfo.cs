using UnityEngine;

public enum ChampionStat {
  Damage,
  MaxToughness,
  CurrToughness,
  Mobility,
  Support,
  Control,
  Objectives,
  Teamplay,
  Tilt,
  Choke,
  AppliedDamageMultiplier,
  TargetSelectRoll
}

/// <summary>
/// Listed in lifecycle order: dead, respawned, travelling, waiting, engaged.
/// </summary>
public enum ChampionState
{
  dead,   // dead in the serverside
  respawned, //Out of spawnpool but not yet serverside
  travelling, // Serverside and travelling to destination
  waiting, // arrived at destination and rollin about
  engaged // playing in lane whooo
}

public enum AthleteLane
{
  top,
  mid,
  bottom,
  support,
  roam
}

public enum Gender
{
  nonbinary,
  female,
  male
}

public enum AAB
{
  afab,
  amab,
  intersex
}

public struct BubbleContents 
{
  public string text;
  public bool isFlavour;
}


public enum ChampionClass {
  fighter,
  carry,
  support,
  tank
}

public enum EthnicIdentity
{
  indigenous,
  white,
  asian,
  islander,
  black,
  middleEastern,
  jewish,
  muslim
}
