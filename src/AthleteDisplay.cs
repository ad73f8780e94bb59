/*
 * Drives one athlete card in the roster UI. setAthlete fills the card from an Athlete, setting the
 * portrait, name header colour, stat bars, ego marker, frame and lineup button. Given null, it
 * turns the card into an empty hire slot through showAddNewAthlete instead. Every stat bar goes
 * through updateBar, which skips unassigned bars, so card layouts can show only some of them. Bars
 * are set with a duration of 0 when an athlete is assigned, and with statBarLerpDuration when the
 * UpdateTeamTrainingStatsUINotification observer calls updateStatBars. Presses go to parent
 * objects through SendMessageUpwards and out through NotificationServer, and
 * AthleteDisplayAnimator listens for AthleteDisplaySelected.
 */
using SVGImporter;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AthleteDisplay : MonoBehaviour
{
    public AthletePortraitCardDisplay portraitCard;

    public SVGImporter.SVGImage questionMark;

    public SVGImporter.SVGImage nameHeader;

    public BasicFillImageRectangle restBar;

    public BasicFillImageRectangle formBar;

    public BasicFillImageRectangle egoBar;

    public BasicFillImageRectangle teamplayBar;

    public BasicFillImageRectangle cloutBar;

    public BasicFillImageRectangle fameBar;

    public BasicFillImageRectangle teamRespectBar;

    public BasicFillImageRectangle respectForTeamBar;

    public BasicFillImageRectangle laneSkillBar;

    public BasicFillImageRectangle wellbeingBar;

    public BasicFillImageRectangle distressBar;

    public RectTransform optimalEgoMarker;

    public RectTransform egoBarRect;

    public OptimalEgoMarker optEgoMarker;

    public Text headspaceLabel;

    public GameObject athleteEmptySlot;

    public GameObject athleteSlot;

    public GameObject hireNewButton;

    /// <summary>
    /// Objects shown whenever the hire button is hidden and hidden whenever it is shown;
    /// showHireButton sets each one opposite to hireNewButton.
    /// </summary>
    public GameObject[] notHireNewButtons;

    public GameObject promoteToLineupButton;

    public bool isHomeBase;

    public SVGButton athleteDisplayButton;

    public SVGImage frame;

    /// <summary>
    /// Null while the card is an empty hire slot, which makes updateStatBars and addToLineupPressed
    /// do nothing.
    /// </summary>
    protected Athlete myAthlete;

    public float statBarLerpDuration = 2f;

    /// <summary>
    /// Uses the lane enum's integer value as the index into the roster's colour array, so it needs
    /// myAthlete to be non-null and the array ordered like the enum.
    /// </summary>
    private Color laneColor
    {
        get
        {
            return AthleteRoster.instance.athleteLaneColors[(int)myAthlete.lanePosition];
        }
    }

    public void Awake()
    {
        NotificationServer.instance.addObserver(base.gameObject, "UpdateTeamTrainingStatsUINotification", new Action(updateStatBars));
    }

    private void showHireButton(bool doShow)
    {
        hireNewButton.SetActive(doShow);
        questionMark.gameObject.SetActive(doShow);
        // The card itself is not clickable while it offers hiring, so only the hire button reacts.
        athleteDisplayButton.interactable = !doShow;
        for (int i = 0; i < notHireNewButtons.Length; i++)
        {
            notHireNewButtons[i].SetActive(!doShow);
        }
    }

    /// <summary>
    /// The portrait shows the unknown material and the localized label for laneNameToDisplay, the
    /// question mark replaces the name header, and all bars and the ego marker are set to 0 at
    /// once.
    /// </summary>
    public void showAddNewAthlete(string laneNameToDisplay, bool isAlternate = false)
    {
        base.gameObject.SetActive(true);
        portraitCard.hideAthleteDisplay(laneNameToDisplay);
        questionMark.gameObject.SetActive(true);
        nameHeader.gameObject.SetActive(false);
        if (hireNewButton != null)
        {
            showHireButton(true);
        }
        emptyBars();
        if (optEgoMarker != null)
        {
            optEgoMarker.setOptimalEgo(0f, false);
        }
        myAthlete = null;
        if (promoteToLineupButton != null && isAlternate)
        {
            promoteToLineupButton.SetActive(false);
        }
    }

    private void setRestBar(float perc, float duration)
    {
        updateBar(restBar, perc, duration);
    }

    private void setFormBar(float perc, float duration)
    {
        updateBar(formBar, perc, duration);
    }

    private void setEgoBar(float perc, float duration)
    {
        updateBar(egoBar, perc, duration);
    }

    private void setTeamplayBar(float perc, float duration)
    {
        updateBar(teamplayBar, perc, duration);
    }

    private void setLaneSkillBar(float perc, float duration)
    {
        updateBar(laneSkillBar, perc, duration);
    }

    private void setCloutBar(float perc, float duration)
    {
        updateBar(cloutBar, perc, duration);
    }

    private void setFameBar(float perc, float duration)
    {
        updateBar(fameBar, perc, duration);
    }

    private void setTeamRespectBar(float perc, float duration)
    {
        updateBar(teamRespectBar, perc, duration);
    }

    private void setRespectForTeamBar(float perc, float duration)
    {
        updateBar(respectForTeamBar, perc, duration);
    }

    private void setWellbeingBar(float perc, float duration)
    {
        updateBar(wellbeingBar, perc, duration);
    }

    private void setDistressBar(float perc, float duration)
    {
        updateBar(distressBar, perc, duration);
    }

    /// <summary>
    /// Shared by all eleven per-stat setters; a null bar is skipped, so a layout may leave any of
    /// them unassigned.
    /// </summary>
    private void updateBar(BasicFillImageRectangle fillBar, float perc, float duration)
    {
        if (fillBar != null)
        {
            fillBar.setFillValue(perc, duration);
        }
    }

    public Athlete athlete()
    {
        return myAthlete;
    }

    public void setAthlete(Athlete newMember, string laneNameToDisplay = "", bool isAlternate = false)
    {
        myAthlete = newMember;
        if (myAthlete == null)
        {
            showAddNewAthlete(laneNameToDisplay, isAlternate);
            if (frame != null)
            {
                frame.vectorGraphics = AthleteRoster.instance.normalFrame;
            }
        }
        else
        {
            if (hireNewButton != null)
            {
                showHireButton(false);
            }
            // Both branches activate the card, so a deactivated slot becomes visible as soon as it
            // is assigned.
            base.gameObject.SetActive(true);
            portraitCard.setPortrait(myAthlete);
            questionMark.gameObject.SetActive(false);
            nameHeader.gameObject.SetActive(true);
            nameHeader.color = laneColor;
            if (isHomeBase)
            {
                setSpecificColorsBlack();
            }
            updateHeadSpaceLabel(newMember);
            // A duration of 0 sets the bars straight to the new athlete's values; the animated
            // duration is only used for later updates of the same athlete through updateStatBars.
            setBars(newMember, 0f);
            MDebug.LogDarkRed("setAthlete(): " + newMember.conjurerName);
            if (optEgoMarker != null)
            {
                // The optimal ego marker is placed from the ego greenzone stat, read through the
                // same percentage lookup the bars use.
                float value = myAthlete.percentageValueForStat("ego greenzone");
                optEgoMarker.setOptimalEgo(value, false);
            }
            if (promoteToLineupButton != null)
            {
                // Shown for alternates and hidden for lineup members, so only alternates offer
                // addToLineupPressed.
                promoteToLineupButton.SetActive(isAlternate);
            }
            if (frame != null)
            {
                bool isSuperstar = myAthlete.hasTag("superstar");
                if (isSuperstar)
                {
                    frame.vectorGraphics = AthleteRoster.instance.superstarFrame;
                }
                else
                {
                    frame.vectorGraphics = AthleteRoster.instance.normalFrame;
                }
            }
        }
    }

    /// <summary>
    /// On the home base, support-lane athletes get a black name label and role icon, and every
    /// other lane gets white; the chained assignment gives both the same colour.
    /// </summary>
    private void setSpecificColorsBlack()
    {
        if (myAthlete.lanePosition == AthleteLane.support)
        {
            portraitCard.roleIcon.color = (portraitCard.nameLabel.color = Color.black);
        }
        else
        {
            portraitCard.roleIcon.color = (portraitCard.nameLabel.color = Color.white);
        }
    }

    public void updateStatBars()
    {
        if (myAthlete != null)
        {
            setBars(myAthlete, statBarLerpDuration);
            updateHeadSpaceLabel(myAthlete);
        }
    }

    /// <summary>
    /// Bars are matched to stats by key; the team respect bar reads team standing, and the
    /// respect-for-team bar reads attitude towards team.
    /// </summary>
    private void setBars(Athlete athlete, float duration)
    {
        setRestBar(athlete.percentageValueForStat("rest"), duration);
        setFormBar(athlete.percentageValueForStat("form"), duration);
        setEgoBar(athlete.percentageValueForStat("ego"), duration);
        setTeamplayBar(athlete.percentageValueForStat("teamplay"), duration);
        setLaneSkillBar(athlete.percentageValueForStat("lane skill"), duration);
        setCloutBar(athlete.percentageValueForStat("clout"), duration);
        setFameBar(athlete.percentageValueForStat("fame"), duration);
        setTeamRespectBar(athlete.percentageValueForStat("team standing"), duration);
        setRespectForTeamBar(athlete.percentageValueForStat("attitude towards team"), duration);
        setWellbeingBar(athlete.percentageValueForStat("wellbeing"), duration);
        setDistressBar(athlete.percentageValueForStat("distress"), duration);
    }

    private void emptyBars()
    {
        setRestBar(0f, 0f);
        setFormBar(0f, 0f);
        setEgoBar(0f, 0f);
        setTeamplayBar(0f, 0f);
        setLaneSkillBar(0f, 0f);
        setCloutBar(0f, 0f);
        setFameBar(0f, 0f);
        setTeamRespectBar(0f, 0f);
        setRespectForTeamBar(0f, 0f);
        setWellbeingBar(0f, 0f);
        setDistressBar(0f, 0f);
    }

    private void updateHeadSpaceLabel(Athlete theAthlete)
    {
        if (headspaceLabel != null)
        {
            // Shows the raw headspace stat value rather than a percentage, formatted by
            // TeamSummaryPanel.posNegStatString; it needs the stats to contain a headspace entry.
            headspaceLabel.text = TeamSummaryPanel.posNegStatString(theAthlete.getStats().itemWithKey("headspace").statValue);
        }
    }

    public void chatNotificationWasPressed()
    {
        SendMessageUpwards("teamChatPressed", this);
    }

    /// <summary>
    /// Posting AthleteDisplaySelected with this athlete makes each enabled AthleteDisplayAnimator
    /// showing a different athlete close its tab, while this card's animator keeps its state.
    /// </summary>
    public void teamMemberWasPressed()
    {
        SendMessageUpwards("teamMemberSelected", this);
        NotificationServer.instance.postNotification("AthleteDisplaySelected", myAthlete);
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_slide_long");
    }

    public void addToLineupPressed()
    {
        if (myAthlete == null)
        {
            return;
        }
        TeamController.instance.playersTeam.moveAlternateIntoLineup(myAthlete);
        // Posts a null selection after the lineup change, which makes every enabled card animator
        // collapse.
        AthleteDisplayAnimator.ClearSelectedAthleteDisplay();
    }

    public void viewAthleteDetail()
    {
        TeamMemberDetailPanel.showDetailPanel(myAthlete);
        MenuController.instance.hidePanel("HomeBase");
    }
}
