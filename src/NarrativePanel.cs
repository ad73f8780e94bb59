/*
 * Shows a whole narrative section at once in one frame sized to fit its text and options. The
 * section and completion come either from a context dictionary or from setSection, and
 * updatePanelContents fills the content and option buttons on move-in and re-show. A chosen option
 * is followed through NarrativeController with the completion, or passed upward as handleOption
 * when handleOptions is off. The completion itself runs when the panel has moved out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NarrativePanel : MonoBehaviour
{
    public NarrativeContent contentHolder;
    public NarrativeOptionButton[] options;
    public RectTransform frameToAdjust;

    /// <summary>
    /// Set when at least one option button found an option; also false when there is no section.
    /// </summary>
    public bool hasValidOptions;

    public float totalHeightOffset = 85;

    public bool resizePanelAutomatically = true;
    public bool handleOptions = true;

    private NarrativeSection section;
    private Action completion;

    public void setPanelContext(object theContext)
    {
        var context = theContext as System.Collections.Generic.Dictionary<string, object>;
        section = context["narrative"] as NarrativeSection;
        completion = context["completion"] as Action;
    }

    public void setSection(NarrativeSection theSection, Action theAction = null)
    {
        section = theSection;
        completion = theAction;
    }

    //called from the _UIController
    public void panelWillReShow()
    {
        SoundController.instance.lowerMusicMix();
        updatePanelContents();
    }

    //called from the _UIController
    public void panelWillMoveIn ()
    {
        SoundController.instance.lowerMusicMix();
        updatePanelContents();
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_popup_normal");
    }

    public void updatePanelContents ()
    {
        hasValidOptions = false;
        if (section == null)
        {
            return;
        }
        contentHolder.setNarrative(section);
        // The content height is taken once the new narrative text is set.
        float preferredHeight = totalHeightOffset + contentHolder.GetComponent<LayoutElement>().preferredHeight;

        for (int i = 0; i < options.Length; i++)
        {
            if (options[i].setNarrative(section, i))
            {
                hasValidOptions = true;
                preferredHeight += options[i].GetComponent<LayoutElement>().preferredHeight;
            }
        }

        if (resizePanelAutomatically)
        {
            // Height is offset plus content plus each valid option, e.g. 85 + 200 + 2×50 = 385;
            // the frame is then recentred vertically by zeroing its local y.
            frameToAdjust.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, preferredHeight);
            Vector2 newPosition = frameToAdjust.localPosition;
            newPosition.y = 0;
            frameToAdjust.localPosition = newPosition;
        }
    }

    public void optionWasChosen(NarrativeOption theOption)
    {
        if (handleOptions)
        {
            NarrativeController.followLink(theOption, completion);
        }
        else
        {
            SendMessageUpwards("handleOption", theOption);
        }
    }

    //called from the manager itself, e.g. _UIManager for fullscreen panels, _PopupManager for modal panels
    public void panelDidMoveOut()
    {
        if (completion != null)
        {
            completion();
        }
    }
}
