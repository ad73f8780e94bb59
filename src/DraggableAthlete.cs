/*
 * Holds an athlete and its SVG image for a draggable UI element, and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class DraggableAthlete : MonoBehaviour 
{
	public Athlete theAthlete;
	public SVGImporter.SVGImage athleteBlob;
}
