/*
 * Shows one option of a narrative section on a button, hides the button when the section has no
 * option at its index, disables it when a cost in its text cannot be afforded, and reports presses
 * to parent components through optionWasChosen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class NarrativeOptionButton : MonoBehaviour
{
    public Text content;
    private NarrativeOption  myOption;
    private Button myButton;

    public bool setNarrative(NarrativeSection section, int optionIndex)
    {
        myOption = section.optionAt(optionIndex);
        if (myOption == null)
        {
            gameObject.SetActive(false);
            return false;
        }
        gameObject.SetActive(true);
        content.text = myOption.contentAsString();
        checkMoneyHack();
        return true;
    }

    private void checkMoneyHack()
    {
        if (myButton == null)
        {
            myButton = GetComponent<Button>();
        }
        // The cost is the first dollar amount after "(Cost:", matched ignoring case; "Buy (Cost:
        // $250)" yields 250, and text with no "$digits" yields 0.
        var costIndex = content.text.IndexOf("(Cost:", System.StringComparison.OrdinalIgnoreCase);
        if (costIndex >= 0)
        {            
            var cost = costFromString(content.text.Substring(costIndex));
            myButton.interactable = TeamController.instance.canAfford(cost);
        }
        else
        {
            myButton.interactable = true;
        }
    }

    public static int costFromString(string raw)
    {
        var pattern = @"\$(\d+)";
        Match match = Regex.Match(raw, pattern);
        if (match.Success)
        {
            return MathfExtensions.parseInt(match.Value.Substring(1));
        }
        return 0;
    }

    public void buttonWasPressed()
    {
        SendMessageUpwards("optionWasChosen",myOption);
    }

    public bool isOption(NarrativeOption theOption)
    {
        return theOption == myOption;
    }

    public NarrativeOption getOption()
    {
        return myOption;
    }
}
