using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localized text for key in the Text beside it, when it starts and whenever updateText is called.
/// </summary>
public class LocalizedUIText : MonoBehaviour {

	public string key;
	public bool forceUpperCase;
	public Text myText;

	void Start() {
		updateText();
	}

	public void updateText() {
		if (myText == null) {
			myText = GetComponent<Text>();
		}
		string content = LocalizationController.stringForKey(key);
		myText.text = forceUpperCase && content != null ? content.ToUpper() : content;
	}
}
