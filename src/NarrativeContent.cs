/*
 * Shows a narrative section's text in the assigned UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class NarrativeContent : MonoBehaviour {

	public Text content;

	public void setNarrative (NarrativeSection section) {
		content.text = section.contentAsString ();
	}
}
