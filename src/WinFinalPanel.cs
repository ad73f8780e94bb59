/*
 * Final victory panel that hides the continue button and shows localized title text, optionally
 * upper-cased. The continue handler opens the end-of-game screen with the tournament_victory key.
 * For right-to-left languages, the text is rebuilt after a short delay from its rendered lines in
 * reverse order.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class WinFinalPanel : MonoBehaviour {
  public GameObject continueButton;
  public bool forceUpperCase = false;
  public string key = "game title";

  public Text myText;

  public void panelWillMoveIn() {
    continueButton.SetActive(false);
    updateText();
  }

  public void showContinueButton() {
    continueButton.SetActive(true);
  }

  public void continueButtonWasPressed() {
    EndOfGamePanel.ShowEndOfTheGame("tournament_victory");
  }

  public void updateText() {
    // Does nothing until localization exists and a language has been chosen.
    if (LocalizationController.instance == null) {
      return;
    }

    if (!LocalizationController.instance.languageHasBeenSet) {
      return;
    }

    // Stops coroutines on this component before a new delayed rebuild may be scheduled.
    StopAllCoroutines();

    if (myText == null) {
      myText = GetComponent<UnityEngine.UI.Text>();
    }

    // The two leading spaces count toward myContent's length, which the line indices below are
    // measured against.
    string myContent = "  " + LocalizationController.stringForKey(key); 

    if (myContent == null) {
      myText.text = "NOT FOUND: " + key;
    } else {
      if (forceUpperCase) {
        myContent = myContent.ToUpper();
      }

      myText.text = myContent;
    }
      
    if (LocalizationController.layoutDirection() == LocalizedLanguageDirection.RightToLeft) {
      // Rebuild the text from its rendered lines in reverse order so that texts
      // with leading/tailing spaces keep the correct RTL order
      AnimationHelper.playAfterDelay(this, 0.1f, () => {
        MDebug.Log("GENERATOR1: " + myText.cachedTextGenerator.lineCount);
        // Walks the rendered lines from last to first. Each line runs from its start index to the
        // previous line's start.
        int lastIndex = myContent.Length;
        StringBuilder sb = new StringBuilder();
        // For example, with 18 characters and lines starting at 0 and 10, the result is chars
        // 10..17, a newline, then chars 0..9.
        for (int l = myText.cachedTextGenerator.lineCount - 1; l >= 0; l--) {
          int startIndex = myText.cachedTextGenerator.lines[l].startCharIdx;
          MDebug.Log("GENERATOR1: " + myContent.Substring(startIndex, lastIndex - startIndex));
          sb.Append(myContent.Substring(startIndex, lastIndex - startIndex));
          if (l > 0) {// this is so we don't put an extra \n at the end

            sb.Append("\n");
            
          }
          lastIndex = startIndex;
        }

        MDebug.Log("GENERATOR1: " + sb.ToString());
        // The two leading spaces are added again to the rebuilt text.
        myText.text = "  " + sb.ToString();
      });
    }
  }
}
