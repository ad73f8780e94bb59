/*
 * Fills and moves one chat bubble in a narrative conversation. setBubble writes the text into both
 * text objects, then shows the speaker. The portrait slot at playerIndex-1 gets an athlete avatar
 * and shirt, the coach portrait or the commissioner portrait, and every other slot is hidden. The
 * speaker's name goes upper-cased into up to two name texts. Callout bubbles get a color chosen
 * from their context string. moveUp slides the bubble up by a given height, and getShiftHeight
 * reports the bubble's own rect height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class NarrativeChatBubble : MonoBehaviour
{

    public SVGImage[] athletePortraits; 
    public SVGImage[] athleteShirts;
    public Color[] colors;
    public Text[] textObjects;
    public Text[] nameObjects;
    public GameObject[] objects;
    public SVGImage colorImage;

    private RectTransform myTransform;

    public void moveUp(float height, float time)
    {
        // Lerps from the current local position to height units higher over a duration of 0.35,
        // then snaps to the exact end position.
        Vector3 startPos = this.transform.localPosition;
        Vector3 endPos = startPos;
        endPos.y += height;
        AnimationHelper.lerpMe(this, 0.35f, (lerpValue) =>
        {
            this.transform.localPosition = Vector3.Lerp(startPos, endPos, lerpValue);
        }, () =>
        {
            this.transform.localPosition = endPos;
        });

    }

    /// <summary>
    /// The index is zero-based, and an index outside the arrays hides every portrait and shirt.
    /// objects is only read within its own length, so it may be shorter than athletePortraits.
    /// </summary>
    void setAthlete(Athlete athlete, int index)
    {
        for (int i = 0; i < athletePortraits.Length; i++)
        {
            if (i == index)
            {
                this.athletePortraits[i].gameObject.SetActive(true);
                this.athletePortraits[i].vectorGraphics = athlete.avatarSVG;
                if(this.objects.Length > i)
                {
                    this.objects[i].SetActive(true);
                }
            }
            else
            {
                this.athletePortraits[i].gameObject.SetActive(false);
                if(this.objects.Length > i)
                {
                    this.objects[i].SetActive(false);
                }
            }
        }
        // Only athletes show a shirt, in the same slot as the portrait.
        for (int i = 0; i < athleteShirts.Length; i++)
        {
            if (i == index)
            {
                this.athleteShirts[i].gameObject.SetActive(true);
                this.athleteShirts[i].vectorGraphics = athlete.shirtSVG;
            }
            else
            {
                this.athleteShirts[i].gameObject.SetActive(false);
            }
        }
        // Both name texts get the same upper-cased name, and either may be absent.
        if(this.nameObjects.Length > 0)
        {
            this.nameObjects[0].text = athlete.conjurerName.ToUpper();
        }
        if(this.nameObjects.Length > 1)
        {
            this.nameObjects[1].text = athlete.conjurerName.ToUpper();
        }
    }
    void setCoach(Coach theCoach, int index)
    {
        for (int i = 0; i < athletePortraits.Length; i++)
        {
            if (i == index)
            {
                this.athletePortraits[i].gameObject.SetActive(true);
                this.athletePortraits[i].vectorGraphics = AthleteRoster.instance.coachPortrait;
                if (this.objects.Length > i)
                {
                    this.objects[i].SetActive(true);
                }
            }
            else
            {
                this.athletePortraits[i].gameObject.SetActive(false);
                if (this.objects.Length > i)
                {
                    this.objects[i].SetActive(false);
                }
            }
        }
        // Coaches never show a shirt, so all shirt slots are hidden.
        for (int i = 0; i < athleteShirts.Length; i++)
        {
                this.athleteShirts[i].gameObject.SetActive(false);
        }
        if (this.nameObjects.Length > 0)
        {
            this.nameObjects[0].text = theCoach.name.ToUpper();
        }
        if (this.nameObjects.Length > 1)
        {
            this.nameObjects[1].text = theCoach.name.ToUpper();
        }
    }
    void setCommissioner(Commissioner commissioner, int index)
    {
        for (int i = 0; i < athletePortraits.Length; i++)
        {
            if (i == index)
            {
                this.athletePortraits[i].gameObject.SetActive(true);
                this.athletePortraits[i].vectorGraphics = AthleteRoster.instance.commissionerPortrait;
                if (this.objects.Length > i)
                {
                    this.objects[i].SetActive(true);
                }
            }
            else
            {
                this.athletePortraits[i].gameObject.SetActive(false);
                if (this.objects.Length > i)
                {
                    this.objects[i].SetActive(false);
                }
            }
        }
        // Commissioners also show no shirt.
        for (int i = 0; i < athleteShirts.Length; i++)
        {
            this.athleteShirts[i].gameObject.SetActive(false);
        }
        if (this.nameObjects.Length > 0)
        {
            this.nameObjects[0].text = commissioner.name.ToUpper();
        }
        if (this.nameObjects.Length > 1)
        {
            this.nameObjects[1].text = commissioner.name.ToUpper();
        }
    }

    public void setBubble(NarrativeBubble bubble)
    {
        // playerIndex is 1-based, so playerIndex 1 targets slot 0.
        this.setContent(bubble.contentAsString(), bubble.playerIndex - 1);
        // Each speaker setter rewrites every slot and the names, so if several are set the
        // commissioner overrides the coach and the coach overrides the athlete.
        if(bubble.player != null)
        {
            this.setAthlete(bubble.player, bubble.playerIndex - 1);
        }
        if(bubble.theCoach != null)
        {
            this.setCoach(bubble.theCoach, bubble.playerIndex - 1);
        }
        if(bubble.theCommissioner != null)
        {
            this.setCommissioner(bubble.theCommissioner, bubble.playerIndex - 1);
        }
        // An empty or whitespace context uses colors[2], a context starting with "pos" uses
        // colors[0], and any other context uses colors[1].
        if(bubble.isCallout())
        {
            if(string.IsNullOrWhiteSpace(bubble.context))
            {
                this.changeColor(2);
            }
            else if(bubble.context.StartsWithFast("pos"))
            {
                this.changeColor(0);
            }
            else
            {
                this.changeColor(1);
            }
        }
    }

    public float getShiftHeight()
    {
        // The RectTransform is looked up once and then cached.
        if(this.myTransform == null)
        {
            this.myTransform = this.GetComponent<RectTransform>();
        }
        return this.myTransform.rect.size.y;
    }

    void changeColor(int index)
    {
        if(this.colorImage == null)
        {
            return;
        }
        // An index past the end of colors leaves the current color unchanged.
        if(index < this.colors.Length)
        {
            this.colorImage.color = this.colors[index];
        }
    }

    /// <summary>
    /// Both text objects receive the same string, so textObjects needs at least two entries.
    /// </summary>
    public void setContent(string contentString, int colorIndex = 0)
    {
        this.textObjects[0].text = contentString;
        this.textObjects[1].text = contentString;
    }
}
