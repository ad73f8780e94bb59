/*
 * Draws three segmented bars (attack, defence and strategy) from a team's summed champion stats at
 * a chosen level, and fills in their tooltips. Setup computes each segment's target fill as a
 * fraction of its Image. The running xPosition adds each segment's width to the targets that
 * follow, so the segments sit end to end. The last segment of each bar holds the sum scaled by
 * team.teamplayBonus. Update then eases every fillAmount toward its target each frame. Targets
 * start at zero, so the bars stay empty until Setup runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FixtureTeamStatsBox : MonoBehaviour
{
	public Text teamName;

	public Image[] attackSegments;
	public Image[] defenceSegments;
	public Image[] strategySegments;

	/// <summary>
	/// The UI width of one stat point. LerpSegment divides it by the segment's rect width to turn
	/// stat points into a fill fraction.
	/// </summary>
	public float unitsPerStatValue;
	/// <summary>
	/// Multiplied by Time.deltaTime to give the per-frame easing factor in Update.
	/// </summary>
	public float lerpValue;

	/// <summary>
	/// The target arrays are sized 4, 5 and 3, matching the loop counts in Update, so each segment
	/// array needs at least that many Images.
	/// </summary>
	private float[] attackTargets = new float[4];
	private float[] defenceTargets = new float[5];
	private float[] strategyTargets = new float[3];

	/// <summary>
	/// The running fill offset within the current bar, reset to zero before each bar.
	/// </summary>
	private float xPosition;

	/// <summary>
	/// Cached by Setup and read by every stat property below.
	/// </summary>
	private Champion[] champions;

	public int level;

	private TooltipTrigger attackTooltip;
	private TooltipTrigger defenceTooltip;

	/// <summary>
	/// colorScheme is indexed by segment position, and index 3 also colours the name, so the five
	/// defence segments need at least five colours. With damage 10, mobility 6, control 4 and a
	/// bonus of 1.2, the attack segments get 10, 3 and 2 stat points, and the last gets (10 + 3 +
	/// 2) * 1.2 = 18.
	/// </summary>
	public void Setup(Team team, int level, Color[] colorScheme)
	{
		teamName.text = team.teamName.ToUpper();
		this.level = level;
		champions = team.getAthletesInUse().Select((Athlete athlete) => athlete.champion).ToArray();
		MDebug.Log("champions: " + string.Join(", ", champions.Select((Champion champion) => champion.getName()).ToArray()));
		xPosition = 0f;
		xPosition += LerpSegment(attackSegments[0], teamdamage, ref attackTargets[0]);
		xPosition += LerpSegment(attackSegments[1], teammobility * 0.5f, ref attackTargets[1]);
		xPosition += LerpSegment(attackSegments[2], teamcontrol * 0.5f, ref attackTargets[2]);
		// The total segment's return value is not added to xPosition because no segment follows it
		// in this bar. LerpSegment still offsets its target by the three widths before it.
		LerpSegment(attackSegments[3], (teamdamage + teammobility * 0.5f + teamcontrol * 0.5f) * team.teamplayBonus, ref attackTargets[3]);
		setSegmentColor(attackSegments, colorScheme);
		xPosition = 0f;
		xPosition += LerpSegment(defenceSegments[0], teamtoughness, ref defenceTargets[0]);
		xPosition += LerpSegment(defenceSegments[1], teammobility * 0.5f, ref defenceTargets[1]);
		xPosition += LerpSegment(defenceSegments[2], teamsupport, ref defenceTargets[2]);
		xPosition += LerpSegment(defenceSegments[3], teamcontrol * 0.5f, ref defenceTargets[3]);
		LerpSegment(defenceSegments[4], (teamtoughness + teammobility * 0.5f + teamsupport + teamcontrol * 0.5f) * team.teamplayBonus, ref defenceTargets[4]);
		setSegmentColor(defenceSegments, colorScheme);
		xPosition = 0f;
		xPosition += LerpSegment(strategySegments[0], teamobjectives, ref strategyTargets[0]);
		xPosition += LerpSegment(strategySegments[1], teammobility * 0.5f, ref strategyTargets[1]);
		LerpSegment(strategySegments[2], (teamobjectives + teammobility * 0.5f) * team.teamplayBonus, ref strategyTargets[2]);
		setSegmentColor(strategySegments, colorScheme);
		teamName.color = colorScheme[3];
		// The lookup is cached after it first succeeds. GetComponentInParent searches the segment
		// itself and then its parents, and a missing tooltip logs an error on every Setup.
		if (attackTooltip == null)
		{
			attackTooltip = attackSegments[0].gameObject.GetComponentInParent<TooltipTrigger>();
		}
		if (attackTooltip != null)
		{
			// The tooltip figures use the unhalved stats. The last entry rounds the bonus-scaled
			// sum, so (10 + 6 + 4) * 1.2 shows 24.
			string[] attackStats = new string[4]
			{
				teamdamage.ToString(),
				teammobility.ToString(),
				teamcontrol.ToString(),
				Mathf.RoundToInt((teamdamage + teammobility + teamcontrol) * team.teamplayBonus).ToString()
			};
			attackTooltip.configureForStats("Attack", attackStats);
		}
		else
		{
			MDebug.LogError("[FixtureTeamStatsBox] Unable to find tooltip component for attack stats");
		}
		if (defenceTooltip == null)
		{
			defenceTooltip = defenceSegments[0].gameObject.GetComponentInParent<TooltipTrigger>();
		}
		if (defenceTooltip != null)
		{
			// The total here sums four stats, control included, while only three have their own
			// entry.
			string[] defenceStats = new string[4]
			{
				teamtoughness.ToString(),
				teammobility.ToString(),
				teamsupport.ToString(),
				Mathf.RoundToInt((teamtoughness + teammobility + teamsupport + teamcontrol) * team.teamplayBonus).ToString()
			};
			defenceTooltip.configureForStats("Defence", defenceStats);
		}
		else
		{
			MDebug.LogError("[FixtureTeamStatsBox] Unable to find tooltip component for defence stats");
		}
	}

	private void setSegmentColor(Image[] segments, Color[] colorScheme)
	{
		for (int i = 0; i < segments.Length; i++)
		{
			segments[i].color = colorScheme[i];
		}
	}

	private float teamdamage
	{
		get
		{
			// Each champion's base stat plus its level gain is summed over the team, and an empty
			// team gives 0. The other five properties follow the same pattern.
			return champions.Sum((Champion c) => c.damage + c.scaling.StatGainForLevel(ChampionStat.Damage, level, true));
		}
	}

	private float teammobility
	{
		get
		{
			return champions.Sum((Champion c) => c.mobility + c.scaling.StatGainForLevel(ChampionStat.Mobility, level, true));
		}
	}

	private float teamcontrol
	{
		get
		{
			return champions.Sum((Champion c) => c.control + c.scaling.StatGainForLevel(ChampionStat.Control, level, true));
		}
	}

	private float teamtoughness
	{
		get
		{
			return champions.Sum((Champion c) => c.toughness + c.scaling.StatGainForLevel(ChampionStat.MaxToughness, level, true));
		}
	}

	private float teamsupport
	{
		get
		{
			return champions.Sum((Champion c) => c.support + c.scaling.StatGainForLevel(ChampionStat.Support, level, true));
		}
	}

	private float teamobjectives
	{
		get
		{
			return champions.Sum((Champion c) => c.objectives + c.scaling.StatGainForLevel(ChampionStat.Objectives, level, true));
		}
	}

	/// <summary>
	/// With unitsPerStatValue 5 and a 200-wide segment, 10 points gives 10 * 5 / 200 = 0.25. With
	/// xPosition at 0.1 the target becomes 0.35, and 0.25 is returned for the caller to add to the
	/// offset.
	/// </summary>
	private float LerpSegment(Image segment, float newWidth, ref float target)
	{
		newWidth *= unitsPerStatValue / segment.rectTransform.rect.width;
		target = newWidth + xPosition;
		return newWidth;
	}

	/// <summary>
	/// Mathf.Lerp clamps t to 0..1. With lerpValue 5 at 60 fps, each frame closes about 8% of the
	/// remaining gap, and a long frame snaps straight to the target.
	/// </summary>
	private void Update()
	{
		for (int i = 0; i < 4; i++)
		{
			attackSegments[i].fillAmount = Mathf.Lerp(attackSegments[i].fillAmount, attackTargets[i], lerpValue * Time.deltaTime);
		}
		for (int j = 0; j < 5; j++)
		{
			defenceSegments[j].fillAmount = Mathf.Lerp(defenceSegments[j].fillAmount, defenceTargets[j], lerpValue * Time.deltaTime);
		}
		for (int k = 0; k < 3; k++)
		{
			strategySegments[k].fillAmount = Mathf.Lerp(strategySegments[k].fillAmount, strategyTargets[k], lerpValue * Time.deltaTime);
		}
	}
}
