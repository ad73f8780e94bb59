/*
 * Links a team name to a shirt image and its size.
 */
using SVGImporter;
using UnityEngine;

[System.Serializable]
public class TeamShirt {
    public string teamName;
    public SVGAsset portraitImage;
    public ShirtSize shirtSize;
}
