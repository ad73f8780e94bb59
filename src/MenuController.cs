using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The panel stack, on the UI canvas root. A panel is shown by name: its view (Resources/Views/&lt;name&gt;) is made
/// under this canvas on its first show and kept for the later ones. Showing puts a panel on top and leaves the
/// panels below in place; hiding takes it out wherever it is. Panels hear their life cycle by message, so private
/// methods answer too: setPanelContext (before panelWillMoveIn), panelWillMoveIn, panelDidMoveIn, panelWillReShow
/// (when a panel is on top again), panelWillMoveOut and panelDidMoveOut (after which it is deactivated).
/// </summary>
public class MenuController : SingletonMono<MenuController> {

	const string mainMenuPanelName = "MainMenuPanel";
	const string homeBasePanelName = "HomeBase";

	public Camera uiCamera;

	Dictionary<string, PanelMover> panels = new Dictionary<string, PanelMover>();
	List<PanelMover> stack = new List<PanelMover>();

	public static void showUI(string panelName, object context = null) {
		instance.showPanel(panelName, context);
	}

	public static void showUI(MenuIdentifier panel, object context = null) {
		instance.showPanel(panel.ToString(), context);
	}

	public static void hideUI(string panelName) {
		instance.hidePanel(panelName);
	}

	public static void hideUI(PanelMover panel) {
		instance.hidePanel(panel);
	}

	/// <summary>
	/// Closes the top panel. Once it has moved out, the panel below is told panelWillReShow, after the context (if any).
	/// </summary>
	public static void popUI(object context = null) {
		instance.popPanel(context);
	}

	public static void clearToMain() {
		instance.clearToPanel(mainMenuPanelName);
	}

	public static void clearToHomeBase() {
		instance.clearToPanel(homeBasePanelName);
	}

	public static bool panelIsShowing(string panelName) {
		return instance.stack.Exists(panel => panel.panelName == panelName);
	}

	public static bool anyPanelIsShowing(string[] panelNames) {
		return panelNames.Any(panelIsShowing);
	}

	/// <summary>
	/// Panels already placed under the canvas are taken in by their object names and start hidden.
	/// </summary>
	public void bootstrap() {
		MDebug.Log("[MenuController] bootstrap");
		stack.Clear();
		foreach (PanelMover panel in GetComponentsInChildren<PanelMover>(true)) {
			panel.panelName = panel.gameObject.name;
			panels[panel.panelName] = panel;
			panel.gameObject.SetActive(false);
		}
	}

	public Camera getUICamera() {
		return uiCamera;
	}

	public PanelMover topPanel() {
		return stack.Count > 0 ? stack[stack.Count - 1] : null;
	}

	public bool panelIsMoving() {
		return panels.Values.Any(panel => panel != null && panel.isMoving());
	}

	/// <summary>
	/// A panel already in the stack comes to the top and is told panelWillReShow; any other moves in.
	/// </summary>
	public void showPanel(string panelName, object context = null) {
		PanelMover panel = panelNamed(panelName);
		if (panel == null) {
			return;
		}
		// A close still under way finishes first, so the panel hears panelDidMoveOut before it shows again.
		panel.finishMove();
		bool wasInStack = stack.Remove(panel);
		stack.Add(panel);
		panel.gameObject.SetActive(true);
		panel.transform.SetAsLastSibling();
		if (context != null) {
			send(panel, "setPanelContext", context);
		}
		if (wasInStack) {
			send(panel, "panelWillReShow");
			return;
		}
		MDebug.Log("[MenuController] Showing " + panelName);
		send(panel, "panelWillMoveIn");
		panel.moveIn(() => send(panel, "panelDidMoveIn"));
	}

	public void hidePanel(string panelName) {
		PanelMover panel = stack.Find(p => p.panelName == panelName);
		if (panel == null) {
			MDebug.LogWarning("[MenuController] hide " + panelName + ": it is not showing");
			return;
		}
		hidePanel(panel);
	}

	public void hidePanel(PanelMover panel) {
		if (panel == null || !stack.Contains(panel)) {
			MDebug.LogWarning("[MenuController] hide: that panel is not showing");
			return;
		}
		bool wasTop = panel == topPanel();
		stack.Remove(panel);
		closePanel(panel, wasTop ? topPanel() : null);
	}

	void popPanel(object context) {
		PanelMover top = topPanel();
		if (top == null) {
			MDebug.LogWarning("[MenuController] popUI with no panel showing");
			return;
		}
		stack.Remove(top);
		closePanel(top, topPanel(), context);
	}

	/// <summary>
	/// Closes every other panel, top first, with no re-show for those between; then shows the named one.
	/// </summary>
	void clearToPanel(string panelName) {
		foreach (PanelMover panel in stack.AsEnumerable().Reverse().ToArray()) {
			if (panel.panelName != panelName && stack.Remove(panel)) {
				closePanel(panel);
			}
		}
		showPanel(panelName);
	}

	void closePanel(PanelMover panel, PanelMover uncovered = null, object context = null) {
		MDebug.Log("[MenuController] Closing " + panel.panelName);
		panel.finishMove();
		send(panel, "panelWillMoveOut");
		panel.moveOut(() => {
			send(panel, "panelDidMoveOut");
			if (!stack.Contains(panel)) {
				panel.gameObject.SetActive(false);
			}
			// On top again once this one has gone, unless another (e.g. one its panelDidMoveOut opened) is above it by then.
			if (uncovered != null && uncovered == topPanel()) {
				if (context != null) {
					send(uncovered, "setPanelContext", context);
				}
				send(uncovered, "panelWillReShow");
			}
		});
	}

	PanelMover panelNamed(string panelName) {
		PanelMover panel;
		if (panels.TryGetValue(panelName, out panel) && panel != null) {
			return panel;
		}
		GameObject view = Resources.Load<GameObject>("Views/" + panelName);
		if (view == null) {
			MDebug.LogError("[MenuController] There is no panel named " + panelName);
			return null;
		}
		GameObject made = Instantiate(view, transform);
		made.name = panelName;
		panel = made.GetComponent<PanelMover>() ?? made.AddComponent<PanelMover>();
		panel.panelName = panelName;
		panels[panelName] = panel;
		return panel;
	}

	void send(PanelMover panel, string message, object value = null) {
		panel.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}

	void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			backButtonWasPressed();
		}
	}

	/// <summary>
	/// The back key only asks the top panel: a panel with handleBackButton returning true has dealt with it.
	/// </summary>
	void backButtonWasPressed() {
		PanelMover top = topPanel();
		if (top == null) {
			return;
		}
		foreach (MonoBehaviour component in top.GetComponents<MonoBehaviour>()) {
			MethodInfo handler = component.GetType().GetMethod("handleBackButton", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
			if (handler != null && handler.ReturnType == typeof(bool) && (bool)handler.Invoke(component, null)) {
				return;
			}
		}
		MDebug.Log("[MenuController] Back was not handled by " + top.panelName);
	}
}
