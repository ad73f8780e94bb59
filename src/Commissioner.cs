/*
 * Loads the commissioner's portrait from AthleteRoster and the commissioner shirt in the size the
 * roster gives for that portrait, with a fixed display name and masculine pronouns.
 */
using SVGImporter;
using UnityEngine;

public class Commissioner {

    public SVGAsset portraitSVG;
    public SVGAsset shirtSVG;

    public Commissioner() {
        string name = "commissioner";
        string shirtName = "commissionerShirt";
        portraitSVG = AthleteRoster.instance.athletePortraitWithName(name);
        var shirtSize = AthleteRoster.instance.getShirtSizeForAthletePortrait(name);
        shirtSVG = AthleteRoster.instance.getShirt(shirtName, shirtSize).portraitImage;
    }

    public string name {
        get { return "Commissioner"; }
    }

    public StatPronoun pronouns {
        get { return StatPronoun.masc; }
    }
}
