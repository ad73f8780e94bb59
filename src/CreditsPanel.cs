/*
 * Builds the panel's buttons and fills the credits text from a text asset, replacing "<1>" with
 * the bundle version. Each step happens once, however often panelWillMoveIn runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanel : PanelBuilder 
{
	public Text creditsText;
	public TextAsset creditsAsset;
	
	bool hasReplaced;
	bool hasSetupButtons;

	public void panelWillMoveIn()
	{
		if (!hasSetupButtons)
		{
			createButtons();
			hasSetupButtons = true;
		}

		if (hasReplaced)
		{
			return;
		}

		string version = EnvironmentController.stringForKey("bundleversion");

		creditsText.text = creditsAsset.text.Replace("<1>", version);

		hasReplaced = true;
	}
}
