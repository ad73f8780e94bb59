/*
 * Pairs a team stat mod with an end time, built from the mod's relative end time when none is
 * given.
 */
using System;

[Serializable]
public class AppliedTeamStatMod {
	public TeamStatMod	mod;
	public ActualEndTime	endTime;

	public AppliedTeamStatMod (TeamStatMod mod, ActualEndTime? endTime = null) {
		this.mod = mod;
		this.endTime = (endTime.HasValue) ? endTime.Value : new ActualEndTime(mod.endTime);
	}
}
