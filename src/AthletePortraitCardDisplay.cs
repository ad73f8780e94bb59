/*
 * Fills the portrait part of an athlete card: the lane-coloured background, avatar and shirt
 * graphics, frame, name, lane and champion labels, and role icon. setPortrait stores the athlete
 * and then runs setGraphics, setLabels and setRoleIcons in that order, all reading the stored
 * athlete and AthleteRoster.instance. hideAthleteDisplay is the empty-slot counterpart: it puts
 * the unknown material on the avatar and hides the shirt, and setGraphics undoes both. Avatar and
 * shirt heights are rescaled against sizes measured once, on the first fill.
 */
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

public class AthletePortraitCardDisplay : MonoBehaviour
{
    public SVGImporter.SVGImage avatar;

    public SVGImporter.SVGImage avatarAboveMask;

    public SVGImporter.SVGImage shirt;

    public SVGImporter.SVGImage cardBackground;

    public SVGImporter.SVGImage roleIcon;

    public SVGImporter.SVGImage frame;

    public Material unknownAthleteMaterial;

    public Text nameLabel;

    public Text laneLabel;

    public Text championLabel;

    private Athlete athlete;

    private SVGAsset laneColorDiamondGraphic;

    /// <summary>
    /// Baseline measurements taken by initialisePortraitSizing, serialized but hidden from the
    /// inspector; later portraits scale against them.
    /// </summary>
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

    private Color laneColor
    {
        get
        {
            return AthleteRoster.instance.athleteLaneColors[(int)athlete.lanePosition];
        }
    }

    /// <summary>
    /// Records the rect size, sizeDelta and SVG bounds of the avatar and shirt the first time both
    /// images exist; once initialised is set, later calls return at once.
    /// </summary>
    private void initialisePortraitSizing()
    {
        if (initialised)
        {
            return;
        }
        if (avatar == null)
        {
            return;
        }
        if (shirt == null)
        {
            return;
        }
        initialised = true;
        baseAvatarImageSize = avatar.rectTransform.rect.size;
        baseShirtImageSize = shirt.rectTransform.rect.size;
        baseAvatarImageSizeDelta = avatar.rectTransform.sizeDelta;
        baseShirtImageSizeDelta = shirt.rectTransform.sizeDelta;
        baseAvatarSVGSize = avatar.vectorGraphics.bounds.size;
        baseShirtSVGSize = shirt.vectorGraphics.bounds.size;
    }

    public void setPortrait(Athlete newAthlete)
    {
        athlete = newAthlete;
        if (newAthlete == null)
        {
            MDebug.LogError("[AthletePortraitCardDisplay] newAthlete is null!");
        }
        setGraphics();
        setLabels();
        setRoleIcons();
    }

    private void setGraphics()
    {
        if (AthleteRoster.instance == null)
        {
            MDebug.LogError("[AthletePortraitCardDisplay] Athlete roster is null!");
        }
        if (AthleteRoster.instance.athleteCardLaneColorGraphics == null)
        {
            MDebug.LogError("[AthletePortraitCardDisplay] athleteCardLaneColorGraphics is null!");
        }
        if (athlete == null)
        {
            MDebug.LogError("[AthletePortraitCardDisplay] athlete is null!");
        }
        // The lane enum's integer value indexes the roster's lane graphics; if that entry is null,
        // nothing below runs and the card keeps its previous graphics.
        if (AthleteRoster.instance.athleteCardLaneColorGraphics[(int)athlete.lanePosition] == null)
        {
            MDebug.LogError("ERROR: cannot find laneColorDiamondGraphic at index : " + (int)athlete.lanePosition);
        }
        else
        {
            // Runs before the avatar and shirt graphics are replaced below, so the baseline SVG
            // bounds come from the layout's own graphics.
            initialisePortraitSizing();
            laneColorDiamondGraphic = AthleteRoster.instance.athleteCardLaneColorGraphics[(int)athlete.lanePosition];
            if (cardBackground != null)
            {
                cardBackground.vectorGraphics = laneColorDiamondGraphic;
                cardBackground.UpdateRenderer();
            }
            avatar.vectorGraphics = athlete.avatarSVG;
            // Clearing the material removes any unknown-athlete material set by
            // hideAthleteDisplay.
            avatar.material = null;
            if (avatarAboveMask != null)
            {
                avatarAboveMask.vectorGraphics = athlete.avatarSVG;
                avatarAboveMask.material = null;
            }
            shirt.gameObject.SetActive(true);
            shirt.vectorGraphics = AthleteRoster.instance.getShirt(athlete.shirtName, athlete.shirtSize).portraitImage;
            if (avatarAboveMask != null)
            {
                avatarAboveMask.vectorGraphics = (avatar.vectorGraphics = athlete.avatarSVG);
            }
            shirt.vectorGraphics = AthleteRoster.instance.getShirt(athlete.shirtName, athlete.shirtSize).portraitImage;
            // Keeps the baseline ratio of rect height to SVG height by shifting sizeDelta by the
            // difference from the baseline rect height. Example: a baseline SVG height of 100,
            // rect height of 200 and sizeDelta.y of 0, with an athlete SVG 150 high, gives 150 /
            // 100 * 200 - 200 + 0 = 100, so the rect grows from 200 to 300.
            avatar.rectTransform.sizeDelta = new Vector2(avatar.rectTransform.sizeDelta.x, athlete.avatarSVG.bounds.size.y / baseAvatarSVGSize.y * baseAvatarImageSize.y - baseAvatarImageSize.y + baseAvatarImageSizeDelta.y);
            if (avatarAboveMask != null)
            {
                avatarAboveMask.rectTransform.sizeDelta = avatar.rectTransform.sizeDelta;
            }
            // Applies the same scaling to the shirt, using the athlete's shirtSVG bounds against
            // the baseline shirt measurements.
            shirt.rectTransform.sizeDelta = new Vector2(shirt.rectTransform.sizeDelta.x, athlete.shirtSVG.bounds.size.y / baseShirtSVGSize.y * baseShirtImageSize.y - baseShirtImageSize.y + baseShirtImageSizeDelta.y);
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
        }
    }

    public void setLabels()
    {
        if (athlete.conjurerName != null && nameLabel != null)
        {
            nameLabel.text = athlete.conjurerName.ToUpper();
        }
        // The lane enum picks the upper-case suffix of the localization key, for example lane_MID.
        string laneName = string.Empty;
        if (athlete.lanePosition == AthleteLane.top)
        {
            laneName = "TOP";
        }
        else if (athlete.lanePosition == AthleteLane.mid)
        {
            laneName = "MID";
        }
        else if (athlete.lanePosition == AthleteLane.bottom)
        {
            laneName = "BOTTOM";
        }
        else if (athlete.lanePosition == AthleteLane.support)
        {
            laneName = "SUPPORT";
        }
        else if (athlete.lanePosition == AthleteLane.roam)
        {
            laneName = "ROAM";
        }
        if (laneLabel != null)
        {
            laneLabel.text = LocalizationController.stringForKey("lane_" + laneName).ToUpper();
            laneLabel.color = laneColor;
        }
        if (championLabel != null)
        {
            championLabel.text = LocalizationController.stringForKey("label_champion") + " " + athlete.champion.getName();
        }
    }

    private void setRoleIcons()
    {
        if (roleIcon == null)
        {
            return;
        }
        // Any class other than these four leaves the previous icon in place.
        switch (athlete.championClass)
        {
            case ChampionClass.fighter:
                roleIcon.vectorGraphics = AthleteRoster.instance.fighterIcon;
                break;
            case ChampionClass.carry:
                roleIcon.vectorGraphics = AthleteRoster.instance.carryIcon;
                break;
            case ChampionClass.support:
                roleIcon.vectorGraphics = AthleteRoster.instance.supportIcon;
                break;
            case ChampionClass.tank:
                roleIcon.vectorGraphics = AthleteRoster.instance.tankIcon;
                break;
        }
    }

    /// <summary>
    /// Shows placeholders for an empty slot: dashes for the name, the lane label from the caller's
    /// lane key with the same lane_ prefix as setLabels, and the blank lane background. The avatar
    /// graphic stays but is drawn with the unknown material.
    /// </summary>
    public void hideAthleteDisplay(string laneNameToDisplay)
    {
        if (nameLabel != null)
        {
            nameLabel.text = "---";
        }
        if (laneLabel != null)
        {
            laneLabel.text = LocalizationController.stringForKey("lane_" + laneNameToDisplay).ToUpper();
        }
        avatar.material = unknownAthleteMaterial;
        if (avatarAboveMask != null)
        {
            avatarAboveMask.material = unknownAthleteMaterial;
        }
        shirt.gameObject.SetActive(false);
        if (cardBackground != null)
        {
            cardBackground.vectorGraphics = AthleteRoster.instance.athleteCardBlankLaneColorGraphics;
        }
    }
}
