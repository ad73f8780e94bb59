/*
 * Shows only the content object of the active tab, checking biz, sponsors, highlights and
 * end-of-week in that order, so the first active tab wins. updatePanel reads each tab's isActive
 * flag. If no tab is active it logs an error and leaves every content object as it was.
 */
using UnityEngine;

public class BizPanel : MonoBehaviour 
{
	[Header("Tabs")]
	public SelectableTab bizTab;
	public SelectableTab sponsorsTab;
	public SelectableTab highlightsTab;
	public SelectableTab endOfWeekTab;

	public GameObject bizContent;
	public GameObject sponsorsContent;
	public GameObject highlightsContent;
	public GameObject endOfWeekContent;

	public void updatePanel()
	{
		if (bizTab.isActive)
		{
			bizContent.SetActive(true);
			sponsorsContent.SetActive(false);
			highlightsContent.SetActive(false);
			endOfWeekContent.SetActive(false);
		}
		else if (sponsorsTab.isActive)
		{
			bizContent.SetActive(false);
			sponsorsContent.SetActive(true);
			highlightsContent.SetActive(false);
			endOfWeekContent.SetActive(false);
		}
		else if (highlightsTab.isActive)
		{
			bizContent.SetActive(false);
			sponsorsContent.SetActive(false);
			highlightsContent.SetActive(true);
			endOfWeekContent.SetActive(false);
		}
		else if (endOfWeekTab.isActive)
		{
			bizContent.SetActive(false);
			sponsorsContent.SetActive(false);
			highlightsContent.SetActive(false);
			endOfWeekContent.SetActive(true);
		}
		else 
		{
			MDebug.LogError("Something has gone wrong with updating the tabs in the Biz Panel", null);
		}
	}
}
