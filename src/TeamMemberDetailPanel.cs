/*
 * Fills the full athlete detail screen. showDetailPanel opens it with a context dictionary, and
 * setPanelContext must store the athlete before panelWillMoveIn reads it. panelWillMoveIn writes
 * the headline stats, sorts visible status tags into wellbeing and distress columns, and derives a
 * behaviour label from toxicity. It also fills the stat bars and draws each champion attribute as
 * segments showing its value at stepped levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using SVGImporter;

public class TeamMemberDetailPanel : MonoBehaviour
{
    public AthleteDetail detail;
    Athlete myAthlete;
    public Text headspace;
    public Text wellbeing;
    public Text distress;
    public Text wellbeingTags;
    public Text distressTags;
    public Text attitudeLabel;
    public Text attitude;

    public Text fame;
    public Text clout;
    public Text followers;
    public Text className;
    public Text championName;

    public BasicFillImageRectangle egoBar;
    public BasicFillImageRectangle formBar;
    public BasicFillImageRectangle teamplayBar;
    public BasicFillImageRectangle restBar;

    public BasicFillImageRectangle[] damageBarSegments;
    public BasicFillImageRectangle[] mobilityBarSegments;
    public BasicFillImageRectangle[] toughnessBarSegments;
    public BasicFillImageRectangle[] supportBarSegments;
    public BasicFillImageRectangle[] controlBarSegments;
    public BasicFillImageRectangle[] objectivesBarSegments;

    public RectTransform optimalEgoMarker;
    public RectTransform egoBarRect;
    public OptimalEgoMarker optEgoMarker;

    public SVGImage nameBar;
    public SVGImage roleIcon;
    public SVGImage behaviourBackground;

    public Color supportiveBehaviourColour;
    public Color toxicBehaviourColour;

    [Header("Tooltips")]
    public TooltipTrigger championRoleTooltip;
    public TooltipTrigger nameChampionRoleTooltip;

    /// <summary>
    /// Level step between bar segments: each segment j after the first shows the stat at level j *
    /// 6.
    /// </summary>
    int levelSegmentGap = 6;

    /// <summary>
    /// A plus is prefixed only for positive values before rounding. So 0.4 gives +0, -0.4 gives 0,
    /// and 2.5 gives +2 because RoundToInt rounds halves to even.
    /// </summary>
    public static string posNegStatString(float value)
    {
        return (value > 0 ? "+" : string.Empty) + Mathf.RoundToInt(value);
    }

    /// <summary>
    /// Averages one stat across several stat lists; Enumerable.Average throws on an empty list.
    /// </summary>
    static float averageStat(string statID, List<MappedList<AthleteStat>> allStats)
    {
        return allStats.Average(stats => stats.itemWithKey(statID).statValue);
    }

    static string averageStatString(string statID, List<MappedList<AthleteStat>> allStats)
    {
        return posNegStatString(averageStat(statID, allStats));
    }

    public static void showDetailPanel(Athlete athlete)
    {
        // A null athlete is logged but still passed on in the context.
        if (athlete == null)
        {
            MDebug.LogError("For some reason the athlete is null, can't show the details panel");
        }

        // The athlete key must match the one setPanelContext reads.
        var context = new Dictionary<string, object> { { "athlete", athlete } };

        MenuController.showUI("teamMemberDetailPanel", context);
    }

    public void setPanelContext(object context)
    {
        // A context that is not a dictionary leaves panelContext null, and the lookup then throws.
        var panelContext = context as Dictionary<string, object>;
        myAthlete = panelContext["athlete"] as Athlete;
    }

    public void panelWillMoveIn()
    {
        detail.setAthlete(myAthlete,false,false);

        float wellbeingValue = myAthlete.valueForStat("wellbeing");
        float distressVal = myAthlete.valueForStat("distress");
        float headspaceVal = myAthlete.valueForStat("headspace");
        float fameVal = myAthlete.valueForStat("fame");
        float cloutVal = myAthlete.valueForStat("clout");
        int followersVal = myAthlete.totalFollowers();

        wellbeing.text = posNegStatString(wellbeingValue);
        distress.text = posNegStatString(distressVal);
        headspace.text = posNegStatString(headspaceVal);

        fame.text = Mathf.RoundToInt(fameVal).ToString();
        clout.text = Mathf.RoundToInt(cloutVal).ToString();

        followers.text = followersVal.ToString();

        List<string> tags = myAthlete.statusTags;
        string wellbeingTagText = string.Empty;
        string distressTagText = string.Empty;

        // Only tags that are not hidden and have meta are shown. Each goes into the column its
        // meta names, one per line.
        for (int i = 0; i < tags.Count; i++)
        {
            if (!StatManager.instance.isStatusTagHidden(tags[i]) && StatManager.instance.getStatusTagMeta(tags[i]) != null)
            {
                // A localisation key is tag_ followed by the tag with spaces turned to
                // underscores, so a tag "a b" looks up tag_a_b.
                string localTag = "tag_" + tags[i].Replace(" ", "_");
                string localizedTag = LocalizationController.stringForKey(localTag);

                if (StatManager.instance.getStatusTagMeta(tags[i]).showInColumn == "wellbeing")
                {
                    wellbeingTagText += localizedTag.ToUpper() + " \n";
                }
                else if (StatManager.instance.getStatusTagMeta(tags[i]).showInColumn == "distress")
                {
                    distressTagText += localizedTag.ToUpper() + " \n";
                }
                else
                {
                    MDebug.LogError("[TeamMemberDetailPanel] The tag " + tags[i] + " is marked as not hidden, but it does not have a column for display.");
                }
            }
        }

        wellbeingTags.text = wellbeingTagText;
        distressTags.text = distressTagText;

        // Runs before toxicity is read, so the value below is the one it leaves.
        myAthlete.determineToxicity();
        float toxVal = myAthlete.valueForStat("toxicity");

        // The lane enum's integer value indexes the colour array, so the array needs an entry for
        // every lane.
        nameBar.color = AthleteRoster.instance.athleteLaneColors[(int)myAthlete.lanePosition];

        behaviourBackground.color = supportiveBehaviourColour;

        string behaviourString;
        string behaviourDescription = "label_behaviour";

        // Positive toxicity reads as supportive, and negative reads as toxic with the toxic
        // background. Zero switches to the neutral description with an empty word. The chosen word
        // replaces <1> in the localised format.
        if (toxVal > 0)
        {
            behaviourString = LocalizationController.stringForKey("label_behaviour_supportive");
        }
        else if (toxVal < 0)
        {
            behaviourString = LocalizationController.stringForKey("label_behaviour_toxic");
            behaviourBackground.color = toxicBehaviourColour;
        }
        else
        {
            behaviourString = string.Empty;
            behaviourDescription = "label_behaviour_neutral";
        }

        string format = LocalizationController.stringForKey(behaviourDescription);
        string attitudeString = format.Replace("<1>", behaviourString);

        attitudeLabel.text = attitudeString;
        attitude.text = posNegStatString(toxVal);
     
        egoBar.setFillValue(myAthlete.percentageValueForStat("ego"), 0);
        formBar.setFillValue(myAthlete.percentageValueForStat("form"), 0);
        teamplayBar.setFillValue(myAthlete.percentageValueForStat("teamplay"), 0);
        restBar.setFillValue(myAthlete.percentageValueForStat("rest"), 0);

        float optVal = myAthlete.percentageValueForStat("ego greenzone");
        optEgoMarker.setOptimalEgo(optVal,false);

        Champion selectedChampion = myAthlete.champion;

        className.text = myAthlete.championClass.ToString().ToUpper();

        championRoleTooltip.configureForChampion(selectedChampion);
        nameChampionRoleTooltip.configureForChampion(selectedChampion);

        // The detail's own tooltips are optional and are configured only when assigned.
        if (detail.laneStripeTooltip != null)
        {
            detail.laneStripeTooltip.configureForLane(myAthlete.lanePosition);
        }

        if(detail.championTooltip != null)
        {
            detail.championTooltip.configureForChampion(selectedChampion);
        }

        string name = string.Format("{0} : {1}",myAthlete.conjurerName.ToUpper(),selectedChampion.getName().ToUpper());
        championName.text = name;

        // Each attribute bar takes the champion's base value and the stat used for its level
        // scaling.
        doBarSegments(selectedChampion, damageBarSegments, selectedChampion.damage, ChampionStat.Damage);
        doBarSegments(selectedChampion, mobilityBarSegments, selectedChampion.mobility, ChampionStat.Mobility);
        doBarSegments(selectedChampion, toughnessBarSegments, selectedChampion.toughness, ChampionStat.MaxToughness);
        doBarSegments(selectedChampion, supportBarSegments, selectedChampion.support, ChampionStat.Support);
        doBarSegments(selectedChampion, controlBarSegments, selectedChampion.control, ChampionStat.Control);
        doBarSegments(selectedChampion, objectivesBarSegments, selectedChampion.objectives, ChampionStat.Objectives);

        // Classes other than these four leave the previous icon in place.
        switch(selectedChampion.championClass)
        {
            case ChampionClass.fighter: roleIcon.vectorGraphics = AthleteRoster.instance.fighterIcon; break;
            case ChampionClass.carry: roleIcon.vectorGraphics = AthleteRoster.instance.carryIcon; break;
            case ChampionClass.support: roleIcon.vectorGraphics = AthleteRoster.instance.supportIcon; break;
            case ChampionClass.tank: roleIcon.vectorGraphics = AthleteRoster.instance.tankIcon; break;
        }
    }

    /// <summary>
    /// For each segment j, the level is 1 when j = 0 and j * 6 otherwise. The base stat plus the
    /// scaling gain at that level is capped at 100 and drawn as a fraction. For example, four
    /// segments use levels 1, 6, 12 and 18, and base 40 with a gain of 15 fills 0.55.
    /// </summary>
    void doBarSegments(Champion myChampion, BasicFillImageRectangle[] barSegments, int stat, ChampionStat championStat)
    {
        for (int j = 0; j < barSegments.Length; j++)
        {
            int levelConstant;
            if (j == 0)
            {
                levelConstant = 1;
            }
            else
            {
                levelConstant = j * levelSegmentGap;
            }
            int statWithBonus = stat + myChampion.scaling.StatGainForLevel(championStat, levelConstant, true);
            if (statWithBonus > 100)
            {
                statWithBonus = 100;
            }
            barSegments[j].setFillValue(percentageValueForChampionStat(statWithBonus), 0);
        }
    }

    /// <summary>
    /// Maps a 0 to 100 stat to a 0 to 1 fill, so 75 gives 0.75.
    /// </summary>
    float percentageValueForChampionStat(int stat)
    {
        float bonusRatio = stat / 100f;

        return bonusRatio;
    }
}
