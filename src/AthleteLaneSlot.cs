/*
 * Slot that is available only when empty and the athlete's lane equals this slot's lane.
 */
using UnityEngine;

public class AthleteLaneSlot : AthleteSlot
{
    public AthleteLane lane;

	public override bool isAvailable(Athlete athlete = null)
	{
		if(isOccupied())
		{
			return false;
		}

		if(athlete.getLane() == lane)
		{
			return true;
		}

		return false;
	}
}
