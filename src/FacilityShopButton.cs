/*
 * Shows one facility upgrade in the shop. setUpgrade fills the description, cost and tier text,
 * and enables buying only when the team can afford it. setFullyUpgraded shows the maxed text with
 * the stored tier and disables the button. A press spends the cost, stores the new tier under
 * "<upgradeKey>_tierReached", and asks parent objects to refresh; when short of cash, it shows an
 * error panel instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacilityShopButton : MonoBehaviour
{
    public RectTransform itemSlot;
    public Text descriptionText;
    public Text cost;
    public LocalizedUIDynamicText lvlText;
    public Button buyButton;

    private UpgradeMeta myUpgrade;
    private GameObject slotObject;

    public void setUpgrade(UpgradeMeta theUpgrade)
    {
        myUpgrade = theUpgrade;

        descriptionText.text = myUpgrade.localizedDescription();
        // "C0" formats as currency with no decimals in the current culture, e.g. 1500 shows as
        // "$1,500" under en-US.
        cost.text = myUpgrade.cost.ToString("C0");
        lvlText.updateReplacements(myUpgrade.tier.ToString(), string.Empty, string.Empty);
        buyButton.interactable = TeamController.instance.canAfford(myUpgrade.cost);
    }

    public void setFullyUpgraded(string upgradeType)
    {
        descriptionText.text = LocalizationController.stringForKey("menu_facilities_fully_upgraded");
        cost.text = string.Empty;
        string tierKey = upgradeType + "_tierReached";
        // Falls back to tier 1 when no tier has been stored for this upgrade type.
        int finalTier = GameStateController.playerIntForKey(tierKey, 1);
        lvlText.updateReplacements(finalTier.ToString(), string.Empty, string.Empty);
        buyButton.interactable = false;
    }

    private void fillSlot(Upgrade prefab)
    {
        if(prefab == null)
        {
            return;
        }

        // Replaces any earlier instance, hides the placeholder, and places the new copy at the
        // placeholder's local position under the same parent.
        if(slotObject != null)
		{
			Object.Destroy(slotObject);
		}

        itemSlot.gameObject.SetActive(false);

        slotObject = Instantiate(prefab.gameObject, itemSlot.parent, false);
        slotObject.transform.localPosition = itemSlot.localPosition;
    }

    public void shopButtonWasPressed()
    {
            // Affordability is checked again on press, because the button's interactable state was
            // only set when setUpgrade ran.
            if (TeamController.instance.canAfford(myUpgrade.cost))
            {
                TeamController.instance.spend(myUpgrade.cost, "Facility Upgrades", true);

                string tierKey = myUpgrade.upgradeKey + "_tierReached";
                GameStateController.setPlayerIntForKey(tierKey, myUpgrade.tier);

                // SendMessageUpwards calls the named method on this object and its ancestors; the
                // available upgrades are reassigned before the buttons refresh.
                SendMessageUpwards("assignCurrentlyAvailableUpgrades");
                SendMessageUpwards("updateButtons");
            }
            else
            {
                //Show you are broke panel
                System.Action callback = () =>
                {
                    MenuController.popUI();
                };

                AreYouSurePanel.showErrorPanel(LocalizationController.stringForKey("not_enough_cash_error"), callback);
            }
    }
}
