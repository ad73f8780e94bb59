/*
 * Shows modal prompts. The static helpers pack the message, the button labels and the yes/no
 * callbacks into a string-keyed dictionary, then ask MenuController to show a panel by name.
 * setPanelContext reads those same keys back into the component. Button presses and the back
 * button run the stored callbacks, and moving the panel in or out lowers and then restores the
 * music mix. The panel never closes itself, so each callback decides where the menu goes next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class AreYouSurePanel : MonoBehaviour
{
    [SerializeField]
    public Text content;
    [SerializeField]
    public Text yesLabel;
    [SerializeField]
    public Text noLabel;

    /// <summary>
    /// Set by setPanelContext, and either one may be null; the one-button helpers always store null
    /// for the no callback.
    /// </summary>
    Action yesAction, noAction;

    /// <summary>
    /// Builds the same context as showOk and differs only in the panel name it shows. The empty no
    /// label and null no callback leave the back button with nothing to run.
    /// </summary>
    public static void showErrorPanel(string content, Action yesAction)
    {
        Dictionary<string, object> theContext = new Dictionary<string, object>();

        theContext["content"] = content;
        theContext["yesButton"] = LocalizationController.stringForKey("menu_ok");
        theContext["noButton"] = string.Empty;
        theContext["yes"] = yesAction;
        theContext["no"] = null;

        MenuController.showUI ("ErrorPanel", theContext);
    }

    public static void showOkCancel(string content, Action yesAction, Action noAction)
    {
        showAreYouSure(content, LocalizationController.stringForKey("menu_ok"), LocalizationController.stringForKey("menu_cancel"), yesAction, noAction);
    }

    public static void showAreYouSure(string content, string yesButton, string noButton, Action yesAction, Action noAction)
    {
        Dictionary<string, object> theContext = new Dictionary<string, object>();

        theContext["content"] = content;
        theContext["yesButton"] = yesButton;
        theContext["noButton"] = noButton;
        theContext["yes"] = yesAction;
        theContext["no"] = noAction;

        MenuController.showUI ("AreYouSurePanel", theContext);
    }

    public static void showOk(string content, Action yesAction)
    {
        Dictionary<string, object> theContext = new Dictionary<string, object>();

        theContext["content"] = content;
        theContext["yesButton"] = LocalizationController.stringForKey("menu_ok");
        theContext["noButton"] = string.Empty;
        theContext["yes"] = yesAction;
        theContext["no"] = null;

		MenuController.showUI ("okPanel", theContext);
    }

    /// <summary>
    /// The keys read here must match the ones the static helpers write, because the dictionary
    /// indexer throws on a missing key.
    /// </summary>
    public void setPanelContext(object theContext)
    {
        Dictionary<string, object> theMap = theContext as Dictionary<string, object>;

        content.text = theMap["content"] as string;
        yesLabel.text = theMap["yesButton"] as string;
        // The null check lets a panel that has no no-label still use this component.
        if(noLabel != null)
            noLabel.text = theMap["noButton"] as string;

        yesAction = theMap["yes"] as Action;
        noAction = theMap["no"] as Action;
    }

    public void panelWillMoveIn()
    {
        SoundController.instance.lowerMusicMix();
    }

    public void panelWillMoveOut()
    {
        SoundController.instance.setMusicMixToStandard();
    }

    /// <summary>
    /// Only runs the callback and leaves the panel open; the callbacks from AthleteDetail handle
    /// navigation through popUI, clearToHomeBase or another panel.
    /// </summary>
    public void yesButtonWasPressed()
    {
        if(yesAction != null)
            yesAction();
    }

    public void noButtonWasPressed()
    {
        if (noAction != null)
            noAction();
    }

    /// <summary>
    /// Back acts as the no button and still returns true when no callback is stored.
    /// </summary>
    public bool handleBackButton()
    {
        noButtonWasPressed();
        return true;
    }
}
