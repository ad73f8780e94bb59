/*
 * Opens nextPanel on tap, but ignores taps within closeDelay seconds of the panel moving in.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleClickthroughPanel : MonoBehaviour
{
    public string nextPanel = string.Empty;
    public float closeDelay = 0.7f;

    /// <summary>
    /// Starting at MaxValue makes delta negative before panelDidMoveIn runs, so those taps are
    /// ignored.
    /// </summary>
    float openTime = float.MaxValue;

    public void panelDidMoveIn()
    {
        openTime = Time.timeSinceLevelLoad;
    }

    public void panelDidTap()
    {
        float delta = Time.timeSinceLevelLoad - openTime;

        MDebug.LogGreen("PANEL TAPPED !" + delta);

        if (delta < closeDelay)
        {
            return;
        }
        MDebug.LogGreen("PANEL TAPPED 2!");
        MenuController.showUI(nextPanel);
    }
}
