/*
 * Status icon attached to an athlete's feedback display. It can cross-fade to another icon, counts
 * idle animation loops so temporary icons expire, and shows a localized tooltip on hover. It hides
 * that tooltip again when the pointer leaves or when the object is disabled or destroyed. The
 * animator states are started by name through CrossFade.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StatusIconFeedbackUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
  public int idleLoopsForDuration = 6;

  [SerializeField] public Animator animator;
  [SerializeField] public SVGImporter.SVGImage svgImage;
  /// <summary>
  /// Set by crossFadeStatusIndicator and consumed and cleared by crossFadeStatusIndicatorSVGSwap,
  /// so the swap needs a preceding crossfade call.
  /// </summary>
  private StatusIcon crossFadeIcon; // Saves the status icon that will be swapped in during the status icon crossfade

  public RawImage glow;

  private bool limitedLifetime;
  private int loopCount;

  public Athlete associatedAthlete;

  public string iconKey;

  private string tooltipHeaderKey;
  private string tooltipMessageKey;

  public void setup(StatusIcon theIcon, bool isTempIcon = true, Athlete theAssociatedAthlete = null, string tooltipHeaderKey = null, string tooltipMessageKey = null)
  {
    // The SVG tint is only replaced when the icon asks for it, but the glow always takes the icon
    // colour.
    if (theIcon.replaceColor)
      svgImage.color = theIcon.color;

    glow.color = theIcon.color;
    svgImage.vectorGraphics = theIcon.icon;
    limitedLifetime = isTempIcon;
    associatedAthlete = theAssociatedAthlete;
    iconKey = theIcon.key;

    this.tooltipHeaderKey = tooltipHeaderKey;
    this.tooltipMessageKey = tooltipMessageKey;

    // The pop-in animation plays only when an athlete is given.
    if ( associatedAthlete != null)
    {
      animator.CrossFade("StatusIconPopIn", 0.05f);

    }
  }

  public void OnPointerEnter(PointerEventData eventData)
  {
    // Uses whatever keys the last setup stored, which may be null if none were passed.
    Tooltips.instance.Show(
      header: LocalizationController.stringForKey(tooltipHeaderKey),
      desc: LocalizationController.stringForKey(tooltipMessageKey),
      colour: Color.yellow,
      associatedObject: this.gameObject
    );
  }

  public void OnPointerExit(PointerEventData pointerData)
  {
    Tooltips.instance.Hide(this.gameObject);
  }

  private void OnDisable()
  {
    // hide if someone destroys us
    if (Tooltips.instance != null)
    {
      Tooltips.instance.Hide(this.gameObject);
    }
  }

  private void OnDestroy()
  {
    // hide if someone destroys us
    if (Tooltips.instance != null)
    {
      Tooltips.instance.Hide(this.gameObject);
    }
  }

  public void crossFadeStatusIndicator(StatusIcon theIcon)
  {
    animator.CrossFade("StatusIconCrossFade", 0.05f);
    crossFadeIcon = theIcon;
  }

  public void crossFadeStatusIndicatorSVGSwap()
  {
    svgImage.color = crossFadeIcon.color;
    glow.color = crossFadeIcon.color;
    svgImage.vectorGraphics = crossFadeIcon.icon;
    crossFadeIcon = null;
  }

  public void shrinkAndKill()
  {
    animator.CrossFade("StatusIconShrinkAndKill", 0.05f);
    // The icon leaves the manager's list at once, while the shrink animation is still playing.
    FeedbackManager.instance.removeStatusIconFromList(this);
  }

  /// <summary>
  /// Counts one idle loop per call and does nothing for permanent icons. With the default of 6,
  /// shrinkAndKill fires on the seventh call, when loopCount reaches 7.
  /// </summary>
  public void iterateLoop()
  {
    if (!limitedLifetime)
      return;

    loopCount++;
    if (loopCount > idleLoopsForDuration)
    {
      shrinkAndKill();
    }
  }

  
  public void killMe()
  {
    gameObject.SetActive(false);
    loopCount = 0;
    Destroy(gameObject);
  }
}
