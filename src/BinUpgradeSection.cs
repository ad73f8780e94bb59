/*
 * Handles an athlete dropped into the bin. The figure is first seated here, then the team
 * controller decides whether the athlete may be fired. If it may, a confirm panel either fires the
 * athlete or returns the figure. If not, an error panel naming the athlete and lane returns the
 * figure when dismissed. Every outcome clears the selected athlete display and pops the UI.
 */
using System.Globalization;

public class BinUpgradeSection : UpgradeSection
{
	/// <summary>
	/// Seats an athlete in the bin and asks whether to fire them
	/// </summary>
	public override void seatAthlete(AthleteFigure athleteFigure, bool isResetting)
    {
        // A second drop of the athlete already in the bin is ignored, so no second panel opens.
        if(isAthleteInThisSection(athleteFigure.currentAthlete.stateID))
        {
            return;
        }

        // Captured before seating here, so the cancel path can put the figure back where it came
        // from.
        AthleteSlot athletePreviousSlot = athleteFigure.lastSlot;

        // Seat the athlete in the Upgrade Section
        base.seatAthlete(athleteFigure, false);

        // Get ahold of our Athlete
        Athlete myAthlete = athleteFigure.currentAthlete;
         
        if(TeamController.instance.canFireAthlete(myAthlete))
        {
            // Destroy Athlete
            System.Action fireCallback = () =>
            {
                     fireAthlete(myAthlete);
            };

            System.Action cancelCallback = () =>
            {
                returnAthlete(athleteFigure, athletePreviousSlot);
            };

            string message = LocalizationController.stringForKey("menu_fire_text");
            message = message.Replace("<1>", myAthlete.conjurerName);
            AreYouSurePanel.showOkCancel(message, fireCallback, cancelCallback);
        }
        else
        {
            System.Action callback = () =>
            {
                returnAthlete(athleteFigure, athletePreviousSlot);
            };

			// The lane is inserted as a plain English word into the localized message, and any
			// other lane leaves it empty.
			string athleteLane = string.Empty;
			if (myAthlete.lanePosition == AthleteLane.top)
			{
				athleteLane = "top";
			}
			else if (myAthlete.lanePosition == AthleteLane.mid)
			{
				athleteLane = "mid";
			}
			else if (myAthlete.lanePosition == AthleteLane.bottom)
			{
				athleteLane = "bottom";
			}
			else if (myAthlete.lanePosition == AthleteLane.support)
			{
				athleteLane = "support";
			}
			else if (myAthlete.lanePosition == AthleteLane.roam)
			{
				athleteLane = "roam";
			}

			// Title-casing follows the current culture, e.g. "dark mage" becomes "Dark Mage"; only
			// the can't-fire message uses it.
			TextInfo txtInfo = CultureInfo.CurrentCulture.TextInfo;
			string cantFireMessage = LocalizationController.stringForKey("menu_unable_to_fire");
            cantFireMessage = cantFireMessage.Replace("<1>", txtInfo.ToTitleCase(myAthlete.conjurerName)).Replace("<2>", athleteLane);
            AreYouSurePanel.showErrorPanel(cantFireMessage, callback);
        }
    }

    private void returnAthlete(AthleteFigure figure, AthleteSlot prevSlot)
    {
        if(figure == null)
        {
            MDebug.LogError("[BinUpgradeSection] We are trying to return an athlete that is null!");
            MenuController.popUI();
            return;
        }    
        
        if(prevSlot == null)
        {
            MDebug.LogError("[BinUpgradeSection] We are trying to return to a slot that is null");
            MenuController.popUI();
            return;
        }

        // Relinks the figure, then seats it in the previous slot, which moves it there and
        // reactivates that slot's monitor.
        figure.setSlot(prevSlot, false);
        prevSlot.assignAthlete(figure, false);

        // Every bin slot is freed afterwards, and each one posts its own FreeSlotTriggered
        // notification.
        for(int i = 0; i < athleteSlots.Count; i++) 
        {
            athleteSlots[i].freeSlot();
        }

        AthleteDisplayAnimator.ClearSelectedAthleteDisplay();
        MenuController.popUI();
    }

    private void fireAthlete(Athlete myAthlete)
    {
        TeamController.instance.fireAthlete(myAthlete);
        AthleteDisplayAnimator.ClearSelectedAthleteDisplay();
        MenuController.popUI();
    }
}
