using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delays tutorial narratives until a timer runs out and the UI is free to show them.
/// </summary>
public class TutorialNarrativeController : SingletonMono<TutorialNarrativeController>, IBootable
{
    /// <summary>
    /// Keys are fileId + sectionId joined as is, so different pairs that join to the same text
    /// count as one pending narrative.
    /// </summary>
    private List<string> pendingNarratives = new List<string>();

    // Called when we first start up our Controllers
    public void bootstrap(Action completion)
    {
        completion();
    }

    /// <summary>
    /// Returning false opts this controller out of the bootstrapDidComplete call.
    /// </summary>
    public bool shouldCallBootstrapDidComplete()
    {
        return false;
    }

    // Called when all of our Controllers are finished bootstrapping
    public void bootstrapDidComplete(Action completion)
    {
        completion();
    }

    // Called to call back to tutorial controller that a narrative event has finished, so that we can kick off the next tutorial event
    public void kickOffNarrativeInTime(float timeTillNarrative, string fileId, string sectionId, Action completion = null, bool showOverPanel = false)
    {
        // Make sure we aren't already waiting in a pending queue to display a narrative for this file & section (so that we don't hit pages multiple times with a lag)
        if (pendingNarratives.Contains(fileId + sectionId))
        {
            return;
        }
        
        // Add my section and file to the pending queue, to prevent the double up
        pendingNarratives.Add(fileId + sectionId);
        // Only reached right after the Add, so this branch does not run.
        if (!pendingNarratives.Contains(fileId + sectionId))
        {
            MDebug.LogError("[TutorialNarrativeController] Narrative for " + fileId + " " + sectionId + " isn't there!");
        }

        // Start our waiting, to then call the narrative
        StartCoroutine(waitTillNarrativeTime(timeTillNarrative, fileId, sectionId, completion, showOverPanel));
    }

    /// <summary>
    /// Stops every pending wait and drops its key, so those same narratives can be asked for again.
    /// </summary>
    public void killTutorialEvents()
    {
        StopAllCoroutines();
        pendingNarratives.Clear();
    }


    IEnumerator waitTillNarrativeTime(float timeToWait, string fileId, string sectionId, Action completion, bool canShowOnTopOfPanel)
    {
        yield return new WaitForSeconds(timeToWait);

        // Some narratives shouldn't wait till the end of the current panel to show (ie the Bank notification or Package summary animation), so check if the narrative can show over the current Panel
        if (canShowOnTopOfPanel == true)
        {
            // Shows at once, even over an open panel; both paths post StartStatTick after the
            // completion callback.
            NarrativeController.showNarrative(sectionId, fileId, delegate
			{
                if (completion != null)
                {
                    completion();
                }

                // Now start our stat tick
                NotificationServer.instance.postNotification("StartStatTick");
                return;
			});
        }
        else // Otherwise, Wait until current panel is done transition, and or not gone, to pop up the Narrative and continue the event
        {
            bool isCheckingForNarrativeShow = true;

            // Checked once per frame; the order matters, because a moving panel, a blocking panel
            // or a held athlete each defers the HomeBase check.
            while (isCheckingForNarrativeShow == true)
            {
                // If MenuController think we may be still moving towards HomeBase, wait until we're done
                // NOTE: - This may happen if we're coming straight from Main Menu, as that will not currently pop the UI stack
                if (MenuController.instance.panelIsMoving() == true)
                {
                    yield return null;
                    continue;
                }

                // If we are showing UI panels that we don't want to interupt, wait until those panels are gone
                if (MenuController.anyPanelIsShowing(new string[] { "SystemPanel", "teamChatPanel", "PayDaySummaryPanel" }) == true)
                {
                    yield return null;
                    continue;
                }

                // If RoomController have picked up athlete, then we want to set their position down before we show any narrative about athlete placement
                if (RoomController.instance.athleteWasPickedUp == true)
                {
                    // Lets the room controller drop the held athlete, then waits a frame so
                    // placement narratives see it seated.
                    RoomController.instance.canFinishPlacingAthlete = true;
                    yield return null;
                    continue;
                }

                // Once we reach the HomeBase panel change panels we can pop up our Narrative
                if (MenuController.panelIsShowing("HomeBase") == true)
                {
                    NarrativeController.showNarrative(sectionId, fileId, delegate
                    {
                        if (completion != null)
                        {
                            completion();
                        }

                        // Now start our stat tick
                        NotificationServer.instance.postNotification("StartStatTick");
                        return;
                    });
                    isCheckingForNarrativeShow = false;
                }
                else if (MenuController.panelIsShowing("MainMenuPanel") == true) // This probably won't ever happen, but if we end up back at the Main Menu, stop checking until next bootstrap
                {
                    // Ends without showing or calling completion, so the caller's chain stops
                    // here.
                    isCheckingForNarrativeShow = false;
                    continue;
                }
                else // If we don't think we're ready to show our Narrative, keep waiting
                {
                    yield return null;
                }
            }
        }
        // The key is removed once the narrative is shown, so the same narrative is not queued again
        // while this one still waits for a free panel.
        pendingNarratives.Remove(fileId + sectionId);
    }

}
