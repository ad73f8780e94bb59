using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localized text for key with its placeholders &lt;1&gt;, &lt;2&gt;... filled in from updateReplacements.
/// </summary>
public class LocalizedUIDynamicText : MonoBehaviour {

	public string key;
	public Text myText;

	public void updateReplacements(params string[] replacements) {
		if (myText == null) {
			myText = GetComponent<Text>();
		}
		string content = LocalizationController.stringForKey(key) ?? string.Empty;
		for (int i = 0; i < replacements.Length; i++) {
			content = content.Replace("<" + (i + 1) + ">", replacements[i]);
		}
		myText.text = content;
	}
}
