/*
 * One tooltip box whose text and backing colour are set together and whose visibility follows a
 * single fade value.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class TooltipElement : MonoBehaviour
{
    [Header("UI Elements")]
    public Text header;
    public Text message;
    public SVGImage headerBacking;
    public CanvasGroup fadeGroup;
    public CanvasGroup messageFadeGroup;
    public AnimationCurve fadeCurve;

    protected void Awake()
    {
        hide();
    }

    public void hide()
    {
        updateFadeAlpha(0f);
    }

	public void configure(string header, string message, Color color)
	{
		this.header.text = header;
		this.message.text = message;
		headerBacking.color = color;
	}

	public float getCurrentFadeAlpha()
	{
		return messageFadeGroup.alpha;
	}

	public void updateFadeAlpha(float fadeAlpha)
	{
		// Endpoints skip the curve so 0 and 1 are exact; in between, the outer group follows
		// fadeCurve while the message group, which getCurrentFadeAlpha reads, keeps the raw value.
		if(fadeAlpha <= 0 || fadeAlpha >= 1) {
			fadeGroup.alpha = fadeAlpha;
        } else {
			fadeGroup.alpha = fadeCurve.Evaluate(fadeAlpha);
        }
        
		messageFadeGroup.alpha = fadeAlpha;
	}
}
