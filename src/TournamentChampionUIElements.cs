/*
 * Drives one champion's card in the tournament view. setAthlete fills in the portrait, shirt, lane
 * background, role icon and frame, then hides the card until a "CameraAtTournament" notification
 * starts a staggered scale-up. The skill-shot methods move one Animator through its looping,
 * perfect-hold and activation states. Two flags, activated and isInteractable, decide when resets,
 * fill updates and clicks take effect. Base portrait sizes are captured once, so later athletes'
 * art is sized relative to those values.
 */
using System;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

public class TournamentChampionUIElements : MonoBehaviour
{
	public SVGAsset top;

	public SVGAsset mid;

	public SVGAsset bottom;

	public SVGAsset support;

	public SVGAsset roam;

	[SerializeField]
	private SVGImage roleIcon;

	public SVGImage faceImage1;

	public SVGImage faceImage2;

	public SVGImage shirtImage;

	public SVGImage bgImage;

	public SVGImage frame;

	public AnimationCurve xCurve;

	public AnimationCurve yCurve;

	public Image skillShotFillBar;

	public SVGButton SkillShotButton;

	public Animator skillShotAnimator;

	public Text skillShotText;

	public ParticleSystem PerfectHoldSpikes;

	public BasicFillImageRectangle tournamentXPBar;

	public HighlightIcon highlightIcons;


	[Header("Start Scale animation")]
	public float duration = 2f;

	public float delay = 0.1f;

	private float startDelay;

	private ChampionInstance championInstance;

	public TooltipTrigger skillShotTooltip;

	private bool isInteractable;

	private bool activated;

	private float loopSpeed;

	private float holdSpeed;

	[SerializeField]
	[HideInInspector]
	private Vector2 baseAvatarImageSize;

	[SerializeField]
	[HideInInspector]
	private Vector2 baseShirtImageSize;

	[SerializeField]
	[HideInInspector]
	private Vector2 baseAvatarImageSizeDelta;

	[SerializeField]
	[HideInInspector]
	private Vector2 baseShirtImageSizeDelta;

	[SerializeField]
	[HideInInspector]
	private Vector2 baseAvatarSVGSize;

	[SerializeField]
	[HideInInspector]
	private Vector2 baseShirtSVGSize;

	[SerializeField]
	[HideInInspector]
	private bool initialised;

	/// <summary>
	/// Indexes the roster's lane graphics by the lane enum's integer value, so championInstance
	/// must already be set when this is read.
	/// </summary>
	private SVGAsset laneColorGraphic => AthleteRoster.instance.athleteCardLaneColorGraphics[(int)championInstance.athlete.lanePosition];

	public void setAthlete(Athlete athlete, ChampionInstance championInstance, int positionIndex)
	{
		initialisePortraitSizing();
		faceImage2.vectorGraphics = (faceImage1.vectorGraphics = athlete.avatarSVG);
		shirtImage.vectorGraphics = AthleteRoster.instance.getShirt(athlete.shirtName, athlete.shirtSize).portraitImage;
		// The rect height equals the anchor span plus sizeDelta, so this gives a height of base
		// height times the SVG height ratio. Example: base rect 200, base sizeDelta 0, base SVG
		// 100, new SVG 120 gives 1.2*200-200+0 = 40, so the rect becomes 240. Width is kept.
		faceImage1.rectTransform.sizeDelta = (faceImage2.rectTransform.sizeDelta = new Vector2(faceImage1.rectTransform.sizeDelta.x, athlete.avatarSVG.bounds.size.y / baseAvatarSVGSize.y * baseAvatarImageSize.y - baseAvatarImageSize.y + baseAvatarImageSizeDelta.y));
		// Same height scaling for the shirt, using the base shirt sizes.
		shirtImage.rectTransform.sizeDelta = new Vector2(shirtImage.rectTransform.sizeDelta.x, athlete.shirtSVG.bounds.size.y / baseShirtSVGSize.y * baseShirtImageSize.y - baseShirtImageSize.y + baseShirtImageSizeDelta.y);
		// Animator speed is inversely proportional to the configured timer length: a length of 4
		// gives 0.5, a length of 2 gives 1.
		loopSpeed = 2f / EnvironmentController.floatForKey("skill shot timer length");
		// A smaller perfect tolerance gives a faster hold animation.
		holdSpeed = 0.183f / EnvironmentController.floatForKey("skill shot perfect tolerance");
		this.championInstance = championInstance;
		if (bgImage)
		{
			bgImage.vectorGraphics = laneColorGraphic;
		}
		else
		{
			MDebug.LogWarning("Athlete display has no background set", this);
		}
		// A class not listed here keeps the role icon and tooltip from the previous athlete.
		switch (championInstance.champion.championClass)
		{
		case ChampionClass.fighter:
			roleIcon.vectorGraphics = AthleteRoster.instance.fighterIcon;
			skillShotTooltip.configureForSkillShot("Charge");
			break;
		case ChampionClass.carry:
			roleIcon.vectorGraphics = AthleteRoster.instance.carryIcon;
			skillShotTooltip.configureForSkillShot("Nuke");
			break;
		case ChampionClass.support:
			roleIcon.vectorGraphics = AthleteRoster.instance.supportIcon;
			skillShotTooltip.configureForSkillShot("Energise");
			break;
		case ChampionClass.tank:
			roleIcon.vectorGraphics = AthleteRoster.instance.tankIcon;
			skillShotTooltip.configureForSkillShot("Shield");
			break;
		}
		if (frame != null)
		{
			bool isSuperstar = athlete.hasTag("superstar");

			if (isSuperstar)
			{
				frame.vectorGraphics = AthleteRoster.instance.superstarFrame;
			}
			else
			{
				frame.vectorGraphics = AthleteRoster.instance.normalFrame;
			}
		}
		// Cleared first because resetSkillShotAnimator does nothing while activated is true.
		activated = false;
		resetSkillShotAnimator();
		// Takes effect only because the reset just set isInteractable to false; it tweens the bar
		// to empty.
		UpdateSkillShotFill(0f);
		// A zero scale keeps the card hidden until runScaleUpAnimation runs.
		base.transform.localScale = Vector2.zero;
		// Staggers the cards by slot: slot 3 with delay 0.1 waits 0.3 seconds.
		startDelay = positionIndex * delay;
		// The earlier registration for this object is removed first, so each setAthlete call
		// re-registers with its own delay.
		NotificationServer.instance.removeObserver(base.gameObject, "CameraAtTournament");
		NotificationServer.instance.addObserver(base.gameObject, "CameraAtTournament", delegate
		{
			AnimationHelper.playAfterDelay(this, startDelay, runScaleUpAnimation);
		});
	}

	private void runScaleUpAnimation()
	{
		// The card settles at 95% size. The curves may overshoot because lerpNoClamp does not
		// clamp.
		float thisTransformScale = 0.95f;
		AnimationHelper.lerpMe(this, duration, delegate(float alpha)
		{
			float xScale = AnimationHelper.lerpNoClamp(0f, 1f, xCurve.Evaluate(alpha));
			float yScale = AnimationHelper.lerpNoClamp(0f, 1f, yCurve.Evaluate(alpha));
			base.transform.localScale = new Vector2(thisTransformScale * xScale, thisTransformScale * yScale);
		}, delegate
		{
			// On completion, snaps exactly to the final scale.
			base.transform.localScale = thisTransformScale * Vector2.one;
		});
	}

	public void UpdateSkillShotFill(float value)
	{
		// Ignored while the skill-shot timer is live. Otherwise tweens from the current fill to
		// value over 0.25 seconds.
		if (!isInteractable)
		{
			float currentFill = skillShotFillBar.fillAmount;
			AnimationHelper.lerpMe(this, 0.25f, delegate(float lerpValue)
			{
				skillShotFillBar.fillAmount = Mathf.Lerp(currentFill, value, lerpValue);
			});
		}
	}

	public void activateSkillShotTimer()
	{
		// Called first so the Animator field is filled in before it is used.
		attachAnimator();
		isInteractable = true;
		SkillShotButton.interactable = true;
		skillShotAnimator.SetBool("loopSkillShotTimer", value: true);
		skillShotAnimator.speed = loopSpeed;
		skillShotAnimator.SetBool("perfectTime", value: false);
		if (TournamentMatch.debug)
		{
			MDebug.LogOrange(string.Format("activateSkillShotTimer() {0} loopSkillShotTimer bool = ", championInstance.name) + skillShotAnimator.GetBool("loopSkillShotTimer"));
		}
	}

	public void skillShotShowPerfectHold()
	{
		attachAnimator();
		// perfectTime is fired as a trigger here but set as a bool elsewhere; both share one
		// parameter name.
		skillShotAnimator.SetTrigger("perfectTime");
		if (TournamentMatch.debug)
		{
			MDebug.LogRed(string.Format("skillShotShowPerfectHold() {0} perfectTime bool = ", championInstance.name) + skillShotAnimator.GetBool("perfectTime"));
		}
		// Switches from loopSpeed to holdSpeed for the hold phase.
		skillShotAnimator.speed = holdSpeed;
	}

	public void resetSkillShotAnimator()
	{
		// Skipped while an activation animation is playing; resetAfterActivationAnimation clears
		// the flag and then calls this method.
		if (!activated)
		{
			attachAnimator();
			isInteractable = false;
			activated = false;
			SkillShotButton.interactable = false;
			skillShotAnimator.SetBool("loopSkillShotTimer", value: false);
			skillShotAnimator.SetBool("perfectTime", value: false);
			skillShotAnimator.ResetTrigger("activateSkillShot");
			if (TournamentMatch.debug)
			{
				MDebug.LogDarkRed(string.Format("resetSkillShotAnimator() {0} loopSkillShotTimer bool = ", championInstance.name) + skillShotAnimator.GetBool("loopSkillShotTimer") + " +  perfectTime bool = " + skillShotAnimator.GetBool("perfectTime"));
			}
		}
	}

	public void skillShotActivated(bool perfect, string text)
	{
		// Stays true until resetAfterActivationAnimation runs. Until then, resets are skipped and
		// clicks are ignored.
		activated = true;
		isInteractable = false;
		skillShotAnimator.SetTrigger("activateSkillShot");
		if (TournamentMatch.debug)
		{
			MDebug.Log($"[MATCH WORLD UI] {championInstance.name} activating skill shot animation");
		}
		MDebug.LogRed(string.Format("skillShotActivated() {0} activating skill shot animation: perfect = ", championInstance.name) + perfect);
		// Example: text "x" with perfect set builds the key "skillshot_x_perfect"; without perfect
		// it is "skillshot_x".
		string key = "skillshot_" + text;
		if (perfect)
		{
			skillShotAnimator.SetBool("perfectActivation", value: true);
			key += "_perfect";
			NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_tournament_use_skillshot_perfect");
		}
		else
		{
			skillShotAnimator.SetBool("perfectActivation", value: false);
			NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_tournament_use_skillshot");
		}
		skillShotText.text = LocalizationController.stringForKey(key).ToUpper();
	}

	public void ClickSkillShotIcon()
	{
		if (TournamentController.instance.verboseLogging)
		{
			MDebug.LogFern(string.Format("[TOURNAMENT] Clicked skill shot icon for {0}", championInstance.name), this);
		}
		// Only player champions respond, and only when no activation is in progress.
		if (championInstance.isPlayerChampion && !activated)
		{
			championInstance.UseSkill();
		}
	}

	private void attachAnimator()
	{
		// Falls back to an Animator on the same GameObject when none is assigned.
		if (skillShotAnimator == null)
		{
			skillShotAnimator = GetComponent<Animator>();
		}
	}

	public void updateChampionLevel()
	{
		tournamentXPBar.setFillValueForXP(championInstance.level, championInstance.gold);
	}

	public void resetAfterActivationAnimation()
	{
		activated = false;
		resetSkillShotAnimator();
	}

	private void initialisePortraitSizing()
	{
		// Runs once. It reads the graphics assigned before setAthlete replaces them; because the
		// flag and sizes are serialized, they persist with the object's saved data.
		if (!initialised)
		{
			baseAvatarImageSize = faceImage1.rectTransform.rect.size;
			baseShirtImageSize = shirtImage.rectTransform.rect.size;
			baseAvatarImageSizeDelta = faceImage1.rectTransform.sizeDelta;
			baseShirtImageSizeDelta = shirtImage.rectTransform.sizeDelta;
			baseAvatarSVGSize = faceImage1.vectorGraphics.bounds.size;
			baseShirtSVGSize = shirtImage.vectorGraphics.bounds.size;
			initialised = true;
		}
	}
}
