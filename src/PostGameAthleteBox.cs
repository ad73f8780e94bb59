/*
 * Fills one athlete's post-match stat card from an Athlete and its ChampionInstance. It swaps in
 * the athlete's portrait, shirt and lane graphics and resizes the portrait and shirt so their
 * heights follow the new graphics. Setup captures baseline sizes from the first graphics it sees,
 * then sets text, colours and markers on every call.
 */
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

public class PostGameAthleteBox : MonoBehaviour
{
    public SVGImage portrait;
    public SVGImage shirt;
    public SVGImage laneStripe;
    public SVGImage nameBacking;
    public SVGImage backing;

    public Text athleteName;
    public Text kills;
    public Text deaths;
    public Text heals;
    public Text assists;
    public Text fame;
    public Text skill;
    public Text lane;

    public GameObject mvpMarker;
    public GameObject highlight;


    [SerializeField, HideInInspector]
    private Vector2 baseAvatarImageSize;
    [SerializeField, HideInInspector]
    private Vector2 baseShirtImageSize;
    [SerializeField, HideInInspector]
    private Vector2 baseAvatarImageSizeDelta;
    [SerializeField, HideInInspector]
    private Vector2 baseShirtImageSizeDelta;
    [SerializeField, HideInInspector]
    private Vector2 baseAvatarSVGSize;
    [SerializeField, HideInInspector]
    private Vector2 baseShirtSVGSize;

    /// <summary>
    /// Serialized along with the baselines, so the sizes are captured at most once per object and
    /// never retaken from a later athlete's graphics.
    /// </summary>
    [SerializeField, HideInInspector]
    private bool initialised;


    private void initialisePortraitSizing()
    {
        if (initialised)
            return;

        initialised = true;

        baseAvatarImageSize = portrait.rectTransform.rect.size;
        baseShirtImageSize = shirt.rectTransform.rect.size;
        baseAvatarImageSizeDelta = portrait.rectTransform.sizeDelta;
        baseShirtImageSizeDelta = shirt.rectTransform.sizeDelta;
        baseAvatarSVGSize = portrait.vectorGraphics.bounds.size;
        baseShirtSVGSize = shirt.vectorGraphics.bounds.size;
    }


    public void Setup(Athlete athlete, ChampionInstance champion, bool isMVP, Color teamColor)
    {
        // Must run before the graphics are replaced, so the baselines come from the box's original
        // portrait and shirt.
        initialisePortraitSizing();

        portrait.vectorGraphics = athlete.avatarSVG;
        shirt.vectorGraphics = athlete.shirtSVG;

        laneStripe.vectorGraphics = athlete.laneColorGraphic;

        athleteName.text = athlete.conjurerName.ToUpper();
        nameBacking.color = champion.team.color;
        
        kills.text = champion.kills.ToString();
        deaths.text = champion.deaths.ToString();
        heals.text = champion.heals.ToString();
        assists.text = champion.assists.ToString();
        // Only positive fame gets a '+'; negative values keep their own minus sign, and zero shows
        // as 0.
        fame.text = (champion.fameChange > 0 ? "+" : string.Empty) + champion.fameChange.ToString();
        skill.text = "+" + champion.laneSkillPointsGained.ToString();
        // The lane enum name has 'bottomS' replaced by 's' before the lane_ prefix is added and
        // the key is localized.
        lane.text = LocalizationController.stringForKey("lane_"+athlete.lanePosition.ToString().Replace("bottomS", "s")).ToUpper();

        mvpMarker.SetActive(isMVP);

        backing.gameObject.SetActive(true);
        backing.color = teamColor;

        highlight.SetActive(false);

        // Height follows the SVG height ratio, since the new rect height is the baseline plus the
        // change in delta. E.g. base SVG 100, base rect 200, base delta 50 and new SVG 150 give
        // delta = 1.5*200 - 200 + 50 = 150, so the rect grows from 200 to 300; width is kept.
        portrait.rectTransform.sizeDelta = new Vector2(portrait.rectTransform.sizeDelta.x, athlete.avatarSVG.bounds.size.y / baseAvatarSVGSize.y * baseAvatarImageSize.y - baseAvatarImageSize.y + baseAvatarImageSizeDelta.y);
        shirt.rectTransform.sizeDelta = new Vector2(shirt.rectTransform.sizeDelta.x, athlete.shirtSVG.bounds.size.y / baseShirtSVGSize.y * baseShirtImageSize.y - baseShirtImageSize.y + baseShirtImageSizeDelta.y);
    }
}
