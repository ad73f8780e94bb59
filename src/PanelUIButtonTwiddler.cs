/*
 * Pushes this panel's top bar settings into the TopBar singleton whenever the panel moves in or is
 * shown again, so each panel decides which top bar parts are visible, including its localized
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class PanelUIButtonTwiddler : MonoBehaviour
{
	public bool showTopBar;
	public bool showOptions;

	[Header("Localization")]
	public string panelNameLocKey;
	public bool showPanelName = true;
	public bool showTime = true;
	public bool showBackground = true;
	public bool showMatchNumberAndTimeOfDay = true;
	public bool showMoney = true;

	[Header("Separators")]
	public bool showSeparatorLeft = true;
	public bool showSeparatorRight = true;

	public void panelWillReShow()
	{
		panelWillMoveIn();
	}

	public void panelWillMoveIn()
	{
		TopBar theTopBar = TopBar.instance;
		theTopBar.show(showTopBar, showPanelName, panelNameLocKey);
		theTopBar.showOptions(showOptions);
		theTopBar.showTime(showTime);
		theTopBar.showBackground(showBackground);
		theTopBar.showMatchNumberAndTimeOfDay(showMatchNumberAndTimeOfDay);
		theTopBar.showMoney(showMoney);
		theTopBar.showSeparatorLeft(showSeparatorLeft);
		theTopBar.showSeparatorRight(showSeparatorRight);
	}

}
