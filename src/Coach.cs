/*
 * Builds the coach's portrait and matching shirt from AthleteRoster by fixed asset names, sizing
 * the shirt for that portrait; the display name and neutral pronouns are fixed.
 */
using SVGImporter;
using UnityEngine;

public class Coach {

    public SVGAsset portraitSVG;
    public SVGAsset shirtSVG;

    public Coach() {
        string name = "coach";
        string shirtName = "coachShirt";
        portraitSVG = AthleteRoster.instance.athletePortraitWithName(name);
        var shirtSize = AthleteRoster.instance.getShirtSizeForAthletePortrait(name);
        shirtSVG = AthleteRoster.instance.getShirt(shirtName, shirtSize).portraitImage;
    }

    public string name {
        get { return "Coach"; }
    }

    public StatPronoun pronouns {
        get { return StatPronoun.neutral; }
    }
}
