/*
 * Shows one row per save slot that GameSaveController reports, filling each row from game-wide
 * keys named "GameSave_<n>_...". setPanelContext stores a completion callback that is later handed
 * to every filled slot, so it must run before the panel moves in. On the first move-in the scene's
 * originalSlot becomes slot 1 and copies are instantiated next to it under the same parent. Later
 * move-ins reuse those rows and only refresh their content.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameSlotPanel : PanelBuilder
{
    public GameSaveSlot originalSlot;
    public bool overrideSavePanel;
    public CanvasGroup panelCanvasGroup;
    Action completion;
    List<GameSaveSlot> saveSlots = new List<GameSaveSlot>();
    bool hasSetupButtons;
    public void setPanelContext(object theContext)
    {
        Dictionary<string, object> contextObject = theContext as Dictionary<string, object>;
        // A context that is not a dictionary, or that has no "completion" key, throws here. A
        // value that is not an Action leaves completion null.
        this.completion = contextObject["completion"] as Action;

    }
    public void panelWillMoveIn()
    {
        if(!this.hasSetupButtons)
        {
            this.createButtons();
            this.hasSetupButtons = true;
        }
        int totalSlotCount = GameSaveController.instance.totalSaveSlots;
        // The row list is built only once, so a later change in totalSaveSlots is not picked up.
        // For example, 3 slots gives originalSlot plus two clones, and 0 or fewer still leaves the
        // original row alone.
        if(this.saveSlots.Count == 0)
        {
            this.saveSlots.Add(this.originalSlot);
            for(int i = 0; i < totalSlotCount - 1; i++)
            {
                var newSlot = GameObject.Instantiate(this.originalSlot, this.originalSlot.transform.parent, false);
                this.saveSlots.Add(newSlot);
            }
        }
        this.updateSlots();
        // Interactivity is only restored when a CanvasGroup is assigned.
        if(this.panelCanvasGroup)
        {
            this.panelCanvasGroup.interactable = true;
        }
    }
    void updateSlots()
    {
        for(int i = 0; i < this.saveSlots.Count; i++)
        {
            // Save keys are 1-based, so list position 0 reads "GameSave_1_GameSaved".
            int index = i+1;
            var mySlot = this.saveSlots[i];
            string keyPrefix = "GameSave_" + index + "_";
            if(GameStateController.gameWideBoolForKey(keyPrefix + "GameSaved"))
            {
                string teamName = GameStateController.gameWideStringForKey(keyPrefix + "TeamName");
                string teamLogo = GameStateController.gameWideStringForKey(keyPrefix + "TeamLogo");
                // The stored "State" flag is passed on as the slot's completed flag.
                bool isCompleted = GameStateController.gameWideBoolForKey(keyPrefix + "State");
                mySlot.setupGameSlot(this.overrideSavePanel, teamName, teamLogo, index, this, isCompleted, this.completion);

            }
            else
            {
                mySlot.setupAsEmptySlot();
            }
        }
    }
}
