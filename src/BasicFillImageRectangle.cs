/*
 * Drives a horizontal fill bar by resizing the imageFront RectTransform between zero and the width
 * of imageBack, which OnEnable measures. setFillValue is the general path: it eases the front from
 * its current width to the target, while imageMid and highlight show a gain ahead of the front.
 * initializeXPBar and setFillValueForXP are the XP path: they remember the last gold and level and
 * play a level-up sequence when the level rises. Both paths animate through AnimationHelper.lerpMe
 * on this component, and the optional mask is toggled when the width changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicFillImageRectangle : MonoBehaviour
{
    public RectTransform imageBack;
    public RectTransform imageMid;
    public RectTransform imageFront;
    public GameObject highlight;
    public Text amountLabel;
    public ParticleSystem championLevelUp;
    public RectMask2D mask2D;
    
    /// <summary>
    /// Full bar width in local units, read from imageBack. It stays 0 until OnEnable runs, and both
    /// setters check for that.
    /// </summary>
    private float maxWidth;
    /// <summary>
    /// Last values given to setFillValueForXP. The gold is compared to skip repeat calls, and the
    /// level is compared to detect a level-up.
    /// </summary>
    private int currentGoldAmount;
    private int currentChampionLevel;

    void OnEnable()
    {
        maxWidth = imageBack.rect.size.x;
        // The front starts full on each enable, and every later setter animates from this width.
        imageFront.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxWidth);
        
        if (mask2D != null)
        {
            resetMask();
        }
        
        if (highlight != null)
        {
            highlight.SetActive(false);
        }
        
        if (imageMid != null)
        {
            imageMid.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Turns a count into a fraction and fills over one second, so 3 of 12 gives 0.25. A zero total
    /// shows an empty bar and returns early, which leaves the label blank because the float
    /// overload has already cleared it.
    /// </summary>
    public void setFillValue(int current, int total)
    {
        if (total == 0)
        {
            setFillValue(0f, 1f);
            return;
        }
        else
        {
            setFillValue((float)current / total, 1f);
        }
        
        // This runs after the float overload has blanked the label, so the "current/total" text is
        // what stays.
        if (amountLabel != null)
        {
            amountLabel.text = current + "/" + total;
        }
    }

    /// <summary>
    /// Eases imageFront from its present width to maxWidth * percent + 1 over duration seconds;
    /// with maxWidth 200 and percent 0.5 the target is 101. When the target is wider, imageMid
    /// jumps straight to it and highlight shows, and both are hidden when the lerp completes. A
    /// duration of 0 leaves highlight in its current state.
    /// </summary>
    public void setFillValue(float percent, float duration = 1f)
    {
        // Stops any coroutine on this component, such as an unfinished earlier lerp, so only one
        // animation writes the front width.
        StopAllCoroutines();

        // A bar set before it was ever measured has a maxWidth of 0, and measuring here keeps the
        // target from collapsing to 1.
        if (enabled && maxWidth <= 0f)
        {
            OnEnable();
        }
        
        float newWidth = maxWidth * percent;
        newWidth += 1f;
        
        float oldWidth = imageFront.rect.size.x;
        
        // Both widths are truncated to whole units, so a change of less than one unit neither
        // counts as growth nor resets the mask.
        bool isGreater = (int)newWidth > (int)oldWidth;

        if ((int)newWidth != (int)oldWidth && mask2D != null)
        {
            resetMask();
        }

        if (imageMid != null)
        {
            imageMid.gameObject.SetActive(isGreater);
            imageMid.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
        }

        if (highlight != null && duration > 0)
        {
            highlight.SetActive(isGreater);
        }

        AnimationHelper.lerpMe(this, duration, 
            AnimationHelper.instance.curveWithType(AnimationCurveType.EaseInOut),
            (float lerpValue) => 
            {
                imageFront.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(oldWidth, newWidth, lerpValue));
            },
            () =>
            {
                if (imageMid != null)
                {
                    imageMid.gameObject.SetActive(false);
                }
                if (highlight != null)
                {
                    highlight.SetActive(false);                
                }
            });

        // Makes the back and front visible again even if show(false) hid them.
        show(true);
        
        if (amountLabel != null)
        {
            amountLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Resets the XP bar to empty at level 1 with zero gold. It uses imageMid, highlight and
    /// amountLabel without null checks.
    /// </summary>
    public void initializeXPBar()
    {
        imageFront.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
        imageMid.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);

        imageMid.gameObject.SetActive(false);
        highlight.SetActive(false);

        currentChampionLevel = 1;
        currentGoldAmount = 0;
        amountLabel.text = LocalizationController.stringForKey("label_level").Replace("<1>", currentChampionLevel.ToString());
    }

    /// <summary>
    /// Target width is gold / 10 of the full width, clamped to [0, maxWidth], so ten gold fills the
    /// bar; with maxWidth 200 and gold 4 the target is 80. Unlike setFillValue, this path uses
    /// imageMid, highlight and championLevelUp unconditionally. The stored gold and level change at
    /// once, before the animations finish.
    /// </summary>
    public void setFillValueForXP(int level, int gold)
    {
        if (enabled && maxWidth <= 0f)
        {
            OnEnable();
        }

        // A call with the same gold as last time does nothing, even if the level differs.
        if (currentGoldAmount == gold)
        {
            return;
        }

        float newValue = Mathf.Clamp(maxWidth * (gold / 10f), 0f, maxWidth);
        float currentValue = imageFront.rect.size.x;

        imageMid.gameObject.SetActive(true);
        highlight.SetActive(true);

        // Level-up path: the front takes 0.1 s to fill, then championLevelUp plays, then the front
        // takes 0.2 s to grow from empty to the new amount, chained through the completion
        // callback.
        if (level > currentChampionLevel)
        {
            imageMid.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxWidth);

            AnimationHelper.lerpMe(this, 0.1f, 
                (float lerpValue) => 
                {
                    imageFront.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(currentValue, maxWidth, lerpValue));
                },
                () =>
                {
                    championLevelUp.Play();
                    imageMid.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newValue);

                    AnimationHelper.lerpMe(this, 0.2f, 
                        (float lerpValue) => 
                        {
                            imageFront.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(0f, newValue, lerpValue));
                        },
                        () =>
                        {
                            imageMid.gameObject.SetActive(false);
                            highlight.SetActive(false);
                        });

                });
        }
        else 
        {
            imageMid.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newValue);

            // Gains animate over 0.3 s and losses over 0.15 s.
            AnimationHelper.lerpMe(this, gold > currentGoldAmount ? 0.3f : 0.15f, 
                (float lerpValue) => 
                {
                    imageFront.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(currentValue, newValue, lerpValue));
                },
                () =>
                {
                    imageMid.gameObject.SetActive(false);
                    highlight.SetActive(false);
                });
        }

        currentGoldAmount = gold;
        currentChampionLevel = level;
        amountLabel.text = LocalizationController.stringForKey("label_level").Replace("<1>", level.ToString());
    }

    public float xOffsetForValue(int current, int total)
    {
        // Float division does not throw, so a total of 0 gives an infinite or NaN fraction here.
        float percent = (float)current / total;
        return xOffsetForPercent(percent);
    }

    /// <summary>
    /// Returns the x position of the fill edge relative to the bar's centre, which equals width *
    /// percent - width / 2. For width 200 and percent 0.25, filled is 50 and unfilled is 150,
    /// giving 100 - 150 = -50. A percent of 0.5 gives 0 and 1 gives 100.
    /// </summary>
    public float xOffsetForPercent(float percent)
    {
        float width = imageBack.rect.size.x;

        float filledWidth = width * percent;
        float unfilledWidth = width - filledWidth;

        return (width / 2f) - unfilledWidth;
    }
    
    public void show(bool doShow)
    {
        imageBack.gameObject.SetActive(doShow);
        imageFront.gameObject.SetActive(doShow);
    }
    
    /// <summary>
    /// Checks the name of the fifth ancestor, so this transform needs at least five ancestors.
    /// Under a "Readiness" object the mask is switched off and back on; anywhere else it is only
    /// enabled.
    /// </summary>
    public void resetMask()
    {
        if (transform.parent.parent.parent.parent.parent.name.Contains("Readiness"))
        {
            mask2D.enabled = false;
        }

        mask2D.enabled = true;
    }
}
