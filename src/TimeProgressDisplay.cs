/*
 * Draws progress toward the next tournament as a bar split into day sections, with edge markers,
 * an animated overlay, day icons and a payday marker, all recomputed every frame from
 * GameTimeManager once a save is loaded. The bar width that places the edges is read only when the
 * component is enabled or its panel moves in.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class TimeProgressDisplay : MonoBehaviour
{
    [Header("Fill bar config")]
    public Image fillImage;
    public RectTransform fillRectTransform;
    public RectTransform fillEdge;
    public int fillSectionCount = 3;

    [Header("Fill bar effects")]
    public RectTransform momentumEdge;
    public RawImage fillAnimation;
    public CanvasGroup fillCanvasGroup;
    public float fadeSpeed = 0.5f;

    [Header("Icon indicators")]
    public GameObject paydayIndicator;
    public Image[] dayIcons;
    public SVGImage towerIcon;
    public Color completeColor;
    public Color incompleteColor;

    [Header("Text")]
    public Text descriptionLabel;

    private float fillElementWidth;
    private float fillAnimAlpha;

    private void OnEnable() {
        updateOnEnable();
    }

    public void panelWillMoveIn() {
        updateOnEnable();
    }

    private void updateOnEnable() {
        fillElementWidth = fillRectTransform.rect.width;

        if (fillAnimation != null) {
            fillAnimation.material.mainTextureScale = new Vector2(8, 1);
        }

        if (descriptionLabel != null) {
            descriptionLabel.text = LocalizationController.stringForKey("label_training_timeline");
        }

        updateDisplays();
    }

    void Update()
    {
        updateDisplays();
    }

    private void updateDisplays() {
        if (!GameSaveController.instance.isGameSaveLoaded) {
            return;
        }

        // Example: 3 sections and 2 days left give daysPassed 1, so section 0 counts fully,
        // section 1 adds today's progress (0.5 gives 1.5) and section 2 adds nothing, for a fill
        // of 0.5. If daysPassed is negative no section counts; at 3 or more all do.
        int daysPassed = fillSectionCount - GameTimeManager.instance.daysLeftUntilNextTournament();
        float filledSections = 0;

        for (int i = 0; i < fillSectionCount; i++) {
            if (i < daysPassed) {
                filledSections++;
            } else if (i == daysPassed) {
                filledSections += GameTimeManager.instance.getTodayProgressAlpha();
            }
        }
            
        fillImage.fillAmount = Mathf.Clamp01(filledSections / fillSectionCount);

        updateEdgePosition(fillEdge);

        if (canRunMomentumAnimation()) {
            updateEdgePosition(momentumEdge);
            fillAnimation.material.SetVector("_UVAnimSpeed", new Vector2(-45, 0));

            // The overlay fades out while time is paused and back in while it runs.
            if (TimeController.instance.gamePaused) {
                updateFillAnimationFade(0f);
            } else {
                updateFillAnimationFade(1f);
            }
        }

        for (int i = 0; i < dayIcons.Length; i++) {
            // Icons up to and including daysPassed are complete, so today's icon is lit before its
            // section fills; the tower icon then copies the last day's colour.
            if (i <= daysPassed) {
                dayIcons[i].color = completeColor;
            } else {
                dayIcons[i].color = incompleteColor;
            }
        }

        towerIcon.color = dayIcons[dayIcons.Length - 1].color;

        updatePayDayIndicator();
    }

    private void updateFillAnimationFade(float fadeTarget) {
        // Moves at most fadeSpeed per second, so at 0.5 a full fade from 0 to 1 takes two seconds.
        fillAnimAlpha = Mathf.MoveTowards(fillAnimAlpha, fadeTarget, fadeSpeed * Time.deltaTime);
        fillCanvasGroup.alpha = fillAnimAlpha;
    }

    private void updateEdgePosition(RectTransform toUpdate) {
        Vector2 anchoredPosition = toUpdate.anchoredPosition;
        // Places the marker at the fill's end, e.g. a 600-wide bar at fill 0.5 puts it at x 300
        // from its anchor.
        anchoredPosition.x = fillImage.fillAmount * fillElementWidth;
        toUpdate.anchoredPosition = anchoredPosition;
    }

    private void updatePayDayIndicator() {
        if (!GameSaveController.instance.isGameSaveLoaded) {
            return;
        }

        paydayIndicator.SetActive(TeamController.instance.isSalaryDueThisCycle());
    }

    private bool canRunMomentumAnimation() {
        return momentumEdge != null &&
               fillAnimation != null &&
               fillCanvasGroup != null;
    }
}
