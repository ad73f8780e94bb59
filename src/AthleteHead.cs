/*
 * Pairs a portrait SVG with a shirt size and matches portraits by name, ignoring letter case.
 */
using SVGImporter;

[System.Serializable]
public class AthleteHead {

    public SVGAsset portraitImage;

    public ShirtSize ShirtSize;

    public bool isPortraitOfName(string name) {
        if (string.IsNullOrEmpty(name) == true) { return false; }

        if (name.ToLower() == portraitImage.name.ToLower()) { return true; }
        return false;
    }
}
