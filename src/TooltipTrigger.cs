/*
 * Shows a localized tooltip on hover from a heading key and a message key. The configure methods
 * build those keys from a champion, lane, skill-shot suffix or stats suffix, and pick a colour.
 * configureForStats also turns on placeholder substitution, which fills numbered tokens in the
 * message with the given values when the tooltip opens. A tooltip is shown only when both keys are
 * non-empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

  [Header("Loc Keys For Text")]
  public string headingKey;
  public string messageKey;

  [Header("Visual Configuration")]
  public Color color;

  private bool useReplacementStrings;
  private int replacementCount;
  private string[] replacementValues;

  public void OnPointerEnter(PointerEventData eventData)
  {
    if (canBeShown())
    {
      // Grab the heading and message text & handle any replacements if they exist
      string messageText = LocalizationController.stringForKey(messageKey);
      if (useReplacementStrings)
      {
        if (replacementValues == null)
        {
          MDebug.LogError("[TooltipTrigger] Tried to use a set of replacement values but the array was null!");
        }
        else
        {
          // Placeholders are 1-based, as "<1>", "<2>" and so on, and map to values[0], values[1].
          // For example, "Won <1> of <2>" with {"3","5"} becomes "Won 3 of 5".
          for (int ri = 1; ri <= replacementCount; ri++)
          {
            messageText = messageText.Replace("<" + ri + ">", replacementValues[ri - 1]);
          }
        }
      }

      Tooltips.instance.Show(
        header: LocalizationController.stringForKey(headingKey),
        desc: messageText,
        colour: color,
        associatedObject: this.gameObject
        );
    }
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    // Hides only when the keys allow showing, matching the condition on enter.
    if (canBeShown())
    {
      Tooltips.instance.Hide(this.gameObject);
    }
  }

  private void OnDisable()
  {
    // hide if someone destroys us
    if(Tooltips.instance != null)
    {
      Tooltips.instance.Hide(this.gameObject);
    }
  }

  private bool canBeShown()
  {
    // Both keys are needed, so a trigger with either key unset never shows or hides anything.
    return !string.IsNullOrEmpty(headingKey) && !string.IsNullOrEmpty(messageKey);
  }

  public void configureForChampion(Champion champion)
  {
    string championKey = champion.key;

    // Work out the keys for loc
    this.headingKey = string.Format("toolTipHeader_{0}", championKey);
    this.messageKey = string.Format("toolTipDescription_{0}", championKey);

    // Grab the colour
    color = ChampionManager.instance.getColorForTooltip(champion);
  }

  public void configureForLane(AthleteLane lane)
  {
    // Work out the keys for loc
    this.headingKey = string.Format("toolTipHeader_{0}", lane);
    // The lane enum is formatted by its name, so AthleteLane.mid gives "toolTipHeader_mid" and
    // "toolTipDescription_mid".
    this.messageKey = string.Format("toolTipDescription_{0}", lane);

    // Grab the colour
    color = ChampionManager.instance.getColorForTooltip(lane);
  }

  public void configureForSkillShot(string skillshotKeySuffix)
  {
    // Work out the keys for loc
    this.headingKey = string.Format("toolTipHeader_Tournament_SkillShot{0}", skillshotKeySuffix);
    this.messageKey = string.Format("toolTipDescription_Tournament_SkillShot{0}", skillshotKeySuffix);

    // Grab the colour
    color = ChampionManager.instance.defaultTooltipColor;
  }

  public void configureForStats(string statsTypeSuffix, string[] values)
  {
    // Work out the keys for loc
    this.replacementCount = values.Length;
    this.useReplacementStrings = true;
    this.replacementValues = values;
    this.headingKey = string.Format("toolTipHeader_Fixtures_{0}", statsTypeSuffix);
    this.messageKey = string.Format("toolTipDescription_FixturesStats_{0}", statsTypeSuffix);

    // Grab the colour
    color = ChampionManager.instance.defaultTooltipColor;
  }

}
