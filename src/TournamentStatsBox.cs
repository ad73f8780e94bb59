/*
 * Shows a team's attack and defence as two stacked bars of four segments each. UpdateSegments
 * turns champion and team stats into segment fill targets, and Update eases each fill toward its
 * target every frame. Each segment's target includes the widths of the segments before it, so the
 * images overlap as one growing bar. Setup must run first, since it supplies the team the stats
 * come from.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class TournamentStatsBox : MonoBehaviour {
	public Text teamName;
	public Image[] attackSegments;
	public Image[] defenceSegments;

	/// <summary>
	/// Fill targets per segment, eased toward in Update at lerpValue times deltaTime per frame.
	/// </summary>
	float[] attackTargets = new float[4];
	float[] defenceTargets = new float[4];

	public float unitsPerStatValue;
	public float lerpValue;

	float xPosition;

	MatchTeam team;


	void OnEnable() {
		NotificationServer.instance.addObserver (gameObject, "UpdateTeamStatsUINotification", UpdateSegments);
	}

	void OnDisable() {
		NotificationServer.instance.removeObserver (gameObject, "UpdateTeamStatsUINotification");
	}

	public void Setup (MatchTeam team) {	
		this.team = team;		
		teamName.text = team.teamName.ToUpper();
		UpdateSegments ();
	}

	public void UpdateSegments() {
		// Uses the active champions when there are any, otherwise the whole roster.
		var champs = team.activeChampions ?? team.champions;

		if (TournamentMatch.current == null) {
			return;
		}

		var multi = team.StatMultiplier (TeamStat.Attack);
		xPosition = 0;

        // xPosition accumulates the first three widths; the fourth segment's width is not added.
        xPosition += LerpSegment(attackSegments[0], (champs.Sum(c => c.damage) + team.towerAttackDamageBonus) * multi, ref attackTargets[0]);
        xPosition += LerpSegment(attackSegments[1], champs.Sum(c => c.mobility * 0.50f) * multi, ref attackTargets[1]);
        xPosition += LerpSegment(attackSegments[2], champs.Sum(c => c.control * 0.50f) * multi, ref attackTargets[2]);
		LerpSegment (attackSegments[3], champs.Sum(c => c.attackContribution) * team.teamplayBonus * multi, ref attackTargets[3]);

        multi = team.StatMultiplier (TeamStat.Defence);
		xPosition = 0;

		xPosition += LerpSegment (defenceSegments [0], (champs.Sum (c => c.currToughness) + team.towerDefenceToughnessBonus) * multi, ref defenceTargets [0]);
        xPosition += LerpSegment (defenceSegments [1], champs.Sum (c => c.mobility * 0.50f) * multi, ref defenceTargets [1]);
        xPosition += LerpSegment (defenceSegments [2], champs.Sum (c => c.support) * multi, ref defenceTargets [2]);
		LerpSegment (defenceSegments[3], champs.Sum(c => c.defenceContribution) * team.teamplayBonus * multi, ref defenceTargets[3]);
	}

	/// <summary>
	/// Converts a stat to a fill fraction of this segment's width: unitsPerStatValue 2, width 400
	/// and stat 40 give 0.2. The target adds the running offset, so fills of 0.2 and 0.1 give
	/// targets 0.2 and 0.3.
	/// </summary>
	float LerpSegment (Image segment, float newWidth, ref float target) {
		newWidth *= unitsPerStatValue / segment.rectTransform.rect.width;
		target = newWidth + xPosition;
		return newWidth;
	}

	void Update() {
		for (int i = 0; i < 4; i++) {
			attackSegments [i].fillAmount = Mathf.Lerp (attackSegments [i].fillAmount, attackTargets [i], lerpValue * Time.deltaTime);
		}
		for (int i = 0; i < 4; i++) {
			defenceSegments [i].fillAmount = Mathf.Lerp (defenceSegments [i].fillAmount, defenceTargets [i], lerpValue * Time.deltaTime);
		}
	}
}
