/*
 * Shows one row of the high-score table. setupElement writes the rank, logo, team name, date and
 * score into the row's UI fields, rewinds its move-in animation and derives a stagger delay from
 * the rank. runAnimation later plays that move-in after the delay. Highlight callbacks reset the
 * highlight animator's triggers only while the move-in animation is not playing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class HighscoreElement : MonoBehaviour
{
    [Header("Elements")]
    public SVGImage teamLogo;
    public Text teamName;
    public Text rank;
    public Text date;
    public Text score;

    [Header("Animation")]
    public Animator highlightAnimator;
    public SimpleAnimator moveInAnimator;
    public float animatorDelay = 0.05f;
    bool rolledOverSelf;
    float delay;
    public void setupElement(int theRank, SVGAsset theLogo, string theteamName, DateTime theDate, int theScore)
    {
        this.rank.text = theRank.ToString();
        this.teamLogo.vectorGraphics = theLogo;
        this.teamName.text = theteamName;
        // Uses the current culture, giving a two-digit day, the full month name and a four-digit
        // year.
        this.date.text = theDate.ToString("dd MMMM yyyy");
        this.score.text = theScore.ToString();
        this.moveInAnimator.moveToFront();
        // Rank 1 starts at once, while with the default 0.05 rank 10 waits (10-1)*0.05 = 0.45.
        this.delay = (theRank - 1) * this.animatorDelay;
    }
    public void runAnimation()
    {
        AnimationHelper.playAfterDelay(this, this.delay, () =>
        {
            this.moveInAnimator.goForward();
        });
    }

    public void rowWasHighlighted()
    {
        // Highlight events are ignored while the move-in animation is still running.
        if(!this.moveInAnimator.animationIsPlaying())
        {
            this.resetTriggers();
            this.rolledOverSelf = true;
        }
    }
    public void resetFixtureRow()
    {
        if(!this.moveInAnimator.animationIsPlaying())
        {
            this.resetTriggers();
        }
    }
    void resetTriggers()
    {
        this.rolledOverSelf = false;
        // Only the flag is cleared when no highlight animator is assigned.
        if (this.highlightAnimator != null)
        {
            this.highlightAnimator.ResetTrigger("Normal without trigger");
            this.highlightAnimator.ResetTrigger("Highlighted fixture without trigger");
        }
    }
}
