/*
 * In debug builds, rewrites a label every frame with narrative coverage percentages and each
 * roster athlete's wellbeing and distress. In any other build the object switches itself off when
 * enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugStatDisplay : MonoBehaviour {
    public Text displayLabel;

    void OnEnable()
    {
        displayLabel.text = string.Empty;

        if (!Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Waits until the team is ready, since the roster and its stats come from TeamController.
        if (Debug.isDebugBuild && TeamController.instance.isReady)
        {
            string debugString = string.Empty;

            float percentNarrativeEventsTriggered = NarrativeEventManager.instance.getPercentOfEventsSeen();

            // The fraction is scaled to a percent and formatted with N, so 0.4567 shows as 45.67
            // where the culture uses two decimals.
            debugString += string.Format("Narrative types seen: {0:N}%\n", percentNarrativeEventsTriggered * 100);
            debugString += string.Format("Narrative keys processed: {0:N}%\n", NarrativeController.instance.getNarrativeSectionKeysSeen() * 100);

            List<Athlete> roster = TeamController.instance.currentRoster();

            for (int i = 0; i < roster.Count; i++)
            {
                debugString += string.Format("{0} | ", roster[i].conjurerName);
                // Stats are shown with two decimals inside Unity rich-text colour tags, so the
                // label shows colours only with rich text enabled.
                debugString += string.Format("<color=#F83562>W:{0}</color> | ", roster[i].valueForStat("wellbeing").ToString("0.00"));
                debugString += string.Format("<color=#7A1493>D:{0}</color>  \n", roster[i].valueForStat("distress").ToString("0.00"));
            }

            displayLabel.text = debugString;
        }
    }
}
