/*
 * Handles a tab toggle: it records the state and swaps the selected and unselected images. Only on
 * selection does it send updatePanel up the hierarchy so a parent can refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class SelectableTab : MonoBehaviour
{
    public SVGImage imageHolder;
    public GameObject unSelectedTabImage;
    public GameObject selectedTabImage;
    public Toggle theToggle;
    public bool isActive = false;

    public void clickOnTab(bool selection)
    {
        isActive = selection;

        if (selection)
        {
            unSelectedTabImage.SetActive(false);
            selectedTabImage.SetActive(true);
            SendMessageUpwards("updatePanel");
        }
        else
        {
            unSelectedTabImage.SetActive(true);
            selectedTabImage.SetActive(false);
        }
    }
}
