using System;
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A panel whose buttons are built from its view: each definition (key, label key, message, panel) becomes a copy
/// of buttonTemplate, beside it, named by its key, marked with a ButtonKeyHolder, labelled with the localized label,
/// and, when clicked, sending its message to the panel and showing its panel over this one.
/// </summary>
public class PanelBuilder : MonoBehaviour {

	[Serializable]
	public class ButtonDefinition {
		public string key;
		public string label;
		public string message;
		public string panel;
		// Calls set in the view, as the inspector sets them (for a message that takes an argument).
		public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();
	}

	public SVGButton buttonTemplate;
	public List<ButtonDefinition> buttons = new List<ButtonDefinition>();

	[NonSerialized]
	public List<SVGButton> builtButtons = new List<SVGButton>();

	public void createButtons() {
		buttonTemplate.gameObject.SetActive(false);
		foreach (ButtonDefinition definition in buttons) {
			SVGButton button = Instantiate(buttonTemplate, buttonTemplate.transform.parent);
			button.name = definition.key;
			button.gameObject.SetActive(true);
			ButtonKeyHolder keyHolder = button.GetComponent<ButtonKeyHolder>();
			if (keyHolder == null) {
				keyHolder = button.gameObject.AddComponent<ButtonKeyHolder>();
			}
			keyHolder.buttonKey = definition.key;
			Text label = button.GetComponentInChildren<Text>();
			if (label != null && !string.IsNullOrEmpty(definition.label)) {
				label.text = LocalizationController.stringForKey(definition.label);
			}
			string message = definition.message;
			if (!string.IsNullOrEmpty(message)) {
				button.onClick.AddListener(() => gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver));
			}
			button.onClick.AddListener(definition.onClick.Invoke);
			string panel = definition.panel;
			if (!string.IsNullOrEmpty(panel)) {
				button.onClick.AddListener(() => MenuController.showUI(panel));
			}
			builtButtons.Add(button);
		}
		MDebug.Log("[PanelBuilder] Built " + builtButtons.Count + " buttons for " + name);
	}

	/// <summary>
	/// Puts the named panel in this one's place.
	/// </summary>
	public void showPanel(string panelName) {
		MenuController.hideUI(GetComponentInParent<PanelMover>());
		MenuController.showUI(panelName);
	}

	/// <summary>
	/// Takes this panel away; the one below it shows again.
	/// </summary>
	public void closePanel() {
		MenuController.hideUI(GetComponentInParent<PanelMover>());
	}
}
