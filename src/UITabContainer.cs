/*
 * Tab group that collects its child tabs on Start, selects the first, and keeps exactly one
 * selected by deselecting all before selecting the clicked one.
 */
using UnityEngine;

public class UITabContainer : MonoBehaviour
{
  private UITabItem[] tabChildren;

  private void Start()
  {
    if (tabChildren == null)
      tabChildren = GetComponentsInChildren<UITabItem>();

    // Needs at least one UITabItem among the children.
    ChangeTab(tabChildren[0]);
  }

  public void ChangeTab(UITabItem clickedTab)
  {
    for (int i = 0; i < tabChildren.Length; i++)
    {
      tabChildren[i].DeselectTab();
    }

    clickedTab.SelectTab();
  }
}
