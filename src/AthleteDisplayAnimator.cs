/*
 * Plays the open, close, swap and headspace animations of one athlete card in response to
 * NotificationServer posts. OnEnable subscribes to five notifications and OnDisable removes the
 * same five. Two pieces of state describe the card: the animator's Expanded bool for the wellbeing
 * tab, and isFullyExpanded for the headspace tab, whose cross-fades target layer 1. Most handlers
 * compare the athlete in a post with atheleteDisplay.athlete(), so every card receives the same
 * post and each decides its own response.
 */
using UnityEngine;

public class AthleteDisplayAnimator : MonoBehaviour
{
    public Animator athleteDisplayCardAnimator;

    public AthleteDisplay atheleteDisplay;

    /// <summary>
    /// True while the headspace tab is open; expandHeadspaceTab sets it, and the close paths and
    /// teamMemberWasPressed clear it.
    /// </summary>
    private bool isFullyExpanded;

    private void OnEnable()
    {
        NotificationServer.instance.addObserver(base.gameObject, "AthleteDisplaySelected", delegate(object athlete)
        {
            closeAthleteTab(athlete);
        });
        NotificationServer.instance.addObserver(base.gameObject, "TrainingAthletePickedUp", delegate(object athlete)
        {
            athletePawnPickedUp(athlete);
        });
        NotificationServer.instance.addObserver(base.gameObject, "HideHomeBaseAthleteDetail", delegate(object athlete)
        {
            athletePawnSetDown(athlete);
        });
        NotificationServer.instance.addObserver(base.gameObject, "SwapAthleteNotification", delegate(object athlete)
        {
            checkIfAthleteShouldSwap(athlete);
        });
        NotificationServer.instance.addObserver(base.gameObject, "ShowFullTeam", delegate(object isSummaryToggled)
        {
            toggleFullSummary(isSummaryToggled);
        });
        isFullyExpanded = false;
    }

    private void OnDisable()
    {
        NotificationServer.instance.removeObserver(base.gameObject, "AthleteDisplaySelected");
        NotificationServer.instance.removeObserver(base.gameObject, "TrainingAthletePickedUp");
        NotificationServer.instance.removeObserver(base.gameObject, "SwapAthleteNotification");
        NotificationServer.instance.removeObserver(base.gameObject, "ShowFullTeam");
        NotificationServer.instance.removeObserver(base.gameObject, "HideHomeBaseAthleteDetail");
    }

    public void panelDidMoveOut()
    {
        closeAthleteTab();
    }

    /// <summary>
    /// A null payload bypasses closeAthleteTab's same-athlete check, so every enabled card
    /// collapses.
    /// </summary>
    public static void ClearSelectedAthleteDisplay()
    {
        NotificationServer.instance.postNotification("AthleteDisplaySelected", null);
    }

    public void setAnimationExpandedParameter()
    {
        athleteDisplayCardAnimator.SetBool("Expanded", true);
    }

    public void resetAnimationExpandedParameter()
    {
        athleteDisplayCardAnimator.SetBool("Expanded", false);
    }

    public void resetAnimationSwappingParameter()
    {
        athleteDisplayCardAnimator.SetBool("Swapping", false);
    }

    /// <summary>
    /// Only the card showing the swapped athlete plays the swap, and
    /// resetAnimationSwappingParameter clears the Swapping bool again.
    /// </summary>
    private void checkIfAthleteShouldSwap(object note)
    {
        if (note != null)
        {
            Athlete athlete = note as Athlete;
            if (atheleteDisplay.athlete() == athlete)
            {
                runSwapAnimation();
            }
        }
    }

    public void runSwapAnimation()
    {
        athleteDisplayCardAnimator.CrossFade("AthleteCard_Swap", 0.05f);
        athleteDisplayCardAnimator.SetBool("Swapping", true);
    }

    /// <summary>
    /// A note naming this card's own athlete means this card was just selected, so the method
    /// returns and the card stays open. With the headspace tab open, it retreats that tab on layer
    /// 1. Otherwise it acts only if Expanded is set, choosing the wellbeing retreat from the
    /// AthleteCard_Expanded clip and the reset clip from any other clip.
    /// </summary>
    private void closeAthleteTab(object note = null)
    {
        if (note != null)
        {
            Athlete athlete = note as Athlete;
            if (atheleteDisplay.athlete() == athlete)
            {
                return;
            }
        }
        if (isFullyExpanded)
        {
            athleteDisplayCardAnimator.CrossFade("AthleteCard_Retreat_Headspace", 0f, 1, 0.05f);
            isFullyExpanded = !isFullyExpanded;
            athleteDisplayCardAnimator.SetTrigger("Normal");
            resetAnimationExpandedParameter();
        }
        else
        {
            if (!athleteDisplayCardAnimator.GetBool("Expanded"))
            {
                return;
            }
            AnimatorClipInfo[] currentAnimatorClipInfo = athleteDisplayCardAnimator.GetCurrentAnimatorClipInfo(0);
            if (currentAnimatorClipInfo[0].clip.name == "AthleteCard_Expanded")
            {
                athleteDisplayCardAnimator.CrossFade("AthleteCard_Retreat_Wellbeing", 0.05f);
            }
            else
            {
                athleteDisplayCardAnimator.CrossFade("AthleteCard_Reset", 0.05f);
            }
            athleteDisplayCardAnimator.SetTrigger("Normal");
            resetAnimationExpandedParameter();
        }
    }

    /// <summary>
    /// From the reset clip it plays the expanding transition, and from any other clip it
    /// cross-fades to the expanded state; with no current clip it only sets the parameters.
    /// </summary>
    private void openAthleteTab()
    {
        if (!athleteDisplayCardAnimator.GetBool("Expanded"))
        {
            AnimatorClipInfo[] currentAnimatorClipInfo = athleteDisplayCardAnimator.GetCurrentAnimatorClipInfo(0);
            if (currentAnimatorClipInfo.Length > 0)
            {
                if (currentAnimatorClipInfo[0].clip.name == "AthleteCard_Reset")
                {
                    athleteDisplayCardAnimator.CrossFade("AthleteCard_Expand_Wellbeing", 0.05f);
                }
                else
                {
                    athleteDisplayCardAnimator.CrossFade("AthleteCard_Expanded", 0.05f);
                }
            }
            athleteDisplayCardAnimator.SetTrigger("Normal");
            setAnimationExpandedParameter();
        }
    }

    /// <summary>
    /// Picking up this card's athlete opens its tab, and picking up any other athlete closes it.
    /// </summary>
    private void athletePawnPickedUp(object note)
    {
        Athlete athlete = note as Athlete;
        if (atheleteDisplay.athlete() == athlete)
        {
            openAthleteTab();
        }
        else
        {
            closeAthleteTab();
        }
    }

    private void athletePawnSetDown(object note)
    {
        Athlete athlete = note as Athlete;
        // The tab is closed only if the headspace tab is not open, so a full-team view stays
        // expanded when a pawn is set down.
        if (atheleteDisplay.athlete() == athlete && !isFullyExpanded)
        {
            closeAthleteTab();
        }
    }

    private void toggleFullSummary(object note)
    {
        // The ShowFullTeam payload must be a bool: true opens the headspace tab and false closes
        // it.
        bool isSummaryToggled = (bool)note;
        if (isSummaryToggled)
        {
            expandHeadspaceTab();
        }
        else
        {
            closeHeadspaceTab();
        }
        MDebug.LogBlack(atheleteDisplay.athleteDisplayButton.onClick.ToString());
    }

    private void expandHeadspaceTab()
    {
        if (atheleteDisplay.athlete() == null)
        {
            return;
        }
        // If the wellbeing tab is already expanded, the headspace figure is requested at once;
        // otherwise the wellbeing tab expands too. The bars are then refreshed with the animated
        // duration.
        if (!isFullyExpanded)
        {
            athleteDisplayCardAnimator.CrossFade("AthleteCard_Expand_Headspace", 0f, 1, 0.05f);
            if (athleteDisplayCardAnimator.GetBool("Expanded"))
            {
                NotificationServer.instance.postNotification("DisplayAthleteFigureHeadSpace", atheleteDisplay.athlete());
            }
            else
            {
                athleteDisplayCardAnimator.CrossFade("AthleteCard_Expand_Wellbeing", 0.05f);
            }
            setAnimationExpandedParameter();
            atheleteDisplay.updateStatBars();
            isFullyExpanded = true;
        }
    }

    private void closeHeadspaceTab()
    {
        if (atheleteDisplay.athlete() == null)
        {
            return;
        }
        // Each retreat plays only for a tab that is open, and then both states are cleared.
        if (isFullyExpanded)
        {
            athleteDisplayCardAnimator.CrossFade("AthleteCard_Retreat_Headspace", 0f, 1, 0.05f);
        }
        if (athleteDisplayCardAnimator.GetBool("Expanded"))
        {
            athleteDisplayCardAnimator.CrossFade("AthleteCard_Retreat_Wellbeing", 0.05f);
            resetAnimationExpandedParameter();
        }
        athleteDisplayCardAnimator.SetTrigger("Normal");
        isFullyExpanded = false;
    }

    /// <summary>
    /// If the headspace tab was open, only the flag is cleared; otherwise this athlete's headspace
    /// figure is requested.
    /// </summary>
    public void teamMemberWasPressed()
    {
        atheleteDisplay.teamMemberWasPressed();
        NotificationServer.instance.postNotification("resetTeamSummaryToggle");
        if (!isFullyExpanded)
        {
            NotificationServer.instance.postNotification("DisplayAthleteFigureHeadSpace", atheleteDisplay.athlete());
        }
        else
        {
            isFullyExpanded = false;
        }
    }
}
