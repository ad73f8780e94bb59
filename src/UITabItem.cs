/*
 * Single tab that forwards clicks to the nearest parent UITabContainer and switches between its
 * selected and deselected objects.
 */
using UnityEngine;

public class UITabItem : MonoBehaviour
{
  private UITabContainer parentTabContainer;

  public GameObject selectedState;
  public GameObject deselectedState;


  private void Start()
  {
    if (parentTabContainer == null)
      parentTabContainer = GetComponentInParent<UITabContainer>();
  }

  public void ClickedTab()
  {
    parentTabContainer.ChangeTab(this);
  }

  public void SelectTab()
  {
    selectedState.SetActive(true);
    deselectedState.SetActive(false);
  }

  public void DeselectTab()
  {
    selectedState.SetActive(false);
    deselectedState.SetActive(true);
  }
}
