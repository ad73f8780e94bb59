/*
 * Shows a window of numberOfUpgradesToDisplay buttons over the next-tier upgrade of each facility
 * upgrade type. panelWillMoveIn clones the first button once, rebuilds the upgrade list from saved
 * tier progress, and shows either the buttons or a none-available object. Next and prev shift
 * slotIndex and refill the buttons, each showing its type's next tier or a fully upgraded state.
 * The first opening also starts a tutorial narrative, recorded by a saved flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeShopPanel : MonoBehaviour{
  public FacilityShopButton firstButton;
  private int slotIndex = 0; // this is the slot the left most side of the shop panel wants to be
  private List<FacilityShopButton> upgradeButtons = new List<FacilityShopButton>();
  /// <summary>
  /// Holds one entry per upgrade type, in the same order; an entry is added even when the lookup
  /// returns null, so its count equals the number of types.
  /// </summary>
  private List<UpgradeMeta> availableUpgrades = new List<UpgradeMeta>();
  public int numberOfUpgradesToDisplay = 3; // 3 for the actual upgrades panel

  private string[] upgradeTypes; 
  public void setPanelContext(object context){}
  
  public GameObject noUpgradesAvaliableObject;


  public void panelWillMoveIn(){
  
    // Buttons are cloned only on the first opening and kept for later ones.
    if(upgradeButtons.Count == 0){
      upgradeButtons.Add(firstButton);
      for(int i = 0; i < numberOfUpgradesToDisplay - 1; i++){
        var newUpgradeButton = Instantiate(firstButton, firstButton.transform.parent, false);
        upgradeButtons.Add(newUpgradeButton);
      } 
    }
    for(int i = 0; i < upgradeButtons.Count; i++){
      upgradeButtons[i].gameObject.SetActive(false);
    }
    
    assignCurrentlyAvailableUpgrades();
    if(upgradesAvailable() == false){
      noUpgradesAvaliableObject.SetActive(true);
    }else if(availableUpgrades.Count < numberOfUpgradesToDisplay){
      for(int i = 0; i < availableUpgrades.Count; i++){
        upgradeButtons[i].gameObject.SetActive(true);
      }
      noUpgradesAvaliableObject.SetActive(false); 
      updateButtons();
    }else{
      for(int i = 0; i < upgradeButtons.Count; i++){
        upgradeButtons[i].gameObject.SetActive(true);  
      }
      noUpgradesAvaliableObject.SetActive(false); 
      updateButtons();
    }
    var openedOnce = GameStateController.playerBoolForKey("hasOpenedUpgradesScreen", false);
    if(openedOnce == false){
      TutorialNarrativeController.instance.kickOffNarrativeInTime(0.1f, "tute_intro_other_screens", "intro_other_screens_upgrades", null, true);
      GameStateController.setPlayerBoolForKey("hasOpenedUpgradesScreen", true);
    }   
  }

  public void panelDidMoveOut(){

  }
  
  private void updateButtons(){
    for(int i = 0; i < upgradeButtons.Count; i++){
      // Button i shows slot slotIndex + i; when that type has no next tier, it shows the fully
      // upgraded state instead.
      if(canUpgradeSlotFurther(slotWithIndex(slotIndex + i))){
        upgradeButtons[i].setUpgrade(upgradeMetaWithIndex(slotIndex + i));
      }else{
        upgradeButtons[i].setFullyUpgraded(slotWithIndex(slotIndex + i));
      }
    }
  }
  
  public void nextButtonWasPressed(){
    if(upgradesAvailable() == false){
      return;
    }
    slotIndex += 1;
    // The upper bound is count minus display count, never below 0; e.g. 5 upgrades and 3 buttons
    // cap slotIndex at 2, so the last button shows index 4.
    if(slotIndex >= availableUpgrades.Count - numberOfUpgradesToDisplay){
      slotIndex = Mathf.Max(0, availableUpgrades.Count - numberOfUpgradesToDisplay);
    }
    updateButtons();
  }
  
  public void prevButtonWasPressed(){
    if(upgradesAvailable() == false){
      return;
    }
    slotIndex -= 1;
    if(slotIndex < 0){
      slotIndex = 0;
    }
    updateButtons();
  }
  
  public UpgradeMeta upgradeMetaWithIndex(int i){
    if(upgradesAvailable() == false){
      return null;
    }
    // Out-of-range indices are clamped to the first or last entry.
    if(i >= availableUpgrades.Count){
      i = availableUpgrades.Count -1;
    }else if(i < 0){
      i = 0;
    }
    return availableUpgrades[i];
  }
  
  public string slotWithIndex(int i){
    if(upgradesAvailable() == false){
      return null;
    }
    if(i >= upgradeTypes.Length){
      i = upgradeTypes.Length -1;
    }else if(i < 0){
      i = 0;
    }
    return upgradeTypes[i];
  }
  
  private bool upgradesAvailable(){
    if(availableUpgrades.Count > 0){
      return true;
    }  
    return false;
  }
  
  public void assignCurrentlyAvailableUpgrades(){
    availableUpgrades = new List<UpgradeMeta>();
    upgradeTypes = FacilityController.instance.getUpgradeTypes();
    for(int i = 0; i < upgradeTypes.Length; i++){
      var upgradeTierKey = upgradeTypes[i] + "_tierReached";
      // An unsaved tier counts as 1, so the lookup asks for tier 2.
      var tierReached = GameStateController.playerIntForKey(upgradeTierKey, 1);
      var upgrade = FacilityController.instance.getUpgradeMetaForTier(upgradeTypes[i], tierReached + 1);
      availableUpgrades.Add(upgrade);
    }    
  }

  private bool canUpgradeSlotFurther(string slotType){
    var upgradeTierKey = slotType + "_tierReached";
    var tierReached = GameStateController.playerIntForKey(upgradeTierKey, 1);
    var upgrade = FacilityController.instance.getUpgradeMetaForTier(slotType, tierReached + 1);
    if(upgrade == null){
      return false;
    }else{
      return true;
    }
  }
}
