/*
 * Drives one floating stat-change marker. Either setup tints and shows a stat icon with a plus or
 * max label, or setupMoney swaps in a currency amount. killMe restores the default visibility
 * before destroying the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatFeedbackUI : MonoBehaviour
{
  public Animator animator;
  
  public SVGImporter.SVGImage svgImage;
  public RawImage glow;
  public RawImage secondaryGlow;
  public GameObject plusText;
  public GameObject maxText;
  public Text moneyText;

  private Text txt_plusText;

  public void setup(StatIcon theIcon, bool isMax = false)
  {
    svgImage.color = theIcon.color;
    glow.color = theIcon.color;
    secondaryGlow.color = theIcon.color;
    
    svgImage.vectorGraphics = theIcon.icon;
    // The isMax bool is only written once the animator is initialized; before that, the call is
    // skipped.
    if (animator.isInitialized) { 
      // when the instance is initialized, set the bool accordingly to the parameter isMax
      animator.SetBool("isMax", isMax);
    }
    
    maxText.SetActive(isMax);
    plusText.SetActive(!isMax);

    // Cached here so that showMinus can reuse it. showMinus also fetches it itself if it runs
    // before setup.
    txt_plusText = plusText.GetComponent<Text>();
  }

  public void setupMoney(int amount, Color color)
  {
    svgImage.gameObject.SetActive(false);
    plusText.SetActive(false);
    moneyText.gameObject.SetActive(true);

    glow.color = color;
    secondaryGlow.color = color;
    
    // "C0" formats as currency with no decimals in the current culture, so 1500 becomes "+"
    // followed by that culture's currency form of 1,500.
    moneyText.text = "+" + amount.ToString("C0");
  }

  public void showMinus(bool showMinus)
  {
    if (txt_plusText == null) {
      txt_plusText = plusText.GetComponent<Text>();
    }

    txt_plusText.text = "+";
    if ( showMinus )
      txt_plusText.text = "-";
  }


  public void killMe()
  {
    // Resets the state that setup and setupMoney changed, then hides and destroys the object.
    animator.SetBool("isMax", false);
    svgImage.gameObject.SetActive(true);
    plusText.SetActive(true);
    moneyText.gameObject.SetActive(false);
    gameObject.SetActive(false);
    Destroy(gameObject);
  }
    
}
