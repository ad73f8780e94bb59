/*
 * Shows one payday breakdown row: the percentage followed by a percent sign, and the localized
 * category name.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayDayItemLabel : MonoBehaviour 
{
    public Text moneyLabel;
    public Text typeLabel;


    public void updateLabel (int percent, string locKey)
    {
       moneyLabel.text = string.Format("{0}%", percent);
        typeLabel.text = LocalizationController.stringForKey(locKey);
    }

}
