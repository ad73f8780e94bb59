/*
 * Runs the main menu. On the first move-in it builds the buttons, hides LoadGame and Options in
 * the demo and keeps a reference to the LoadGame button. Each move-in plays the menu music,
 * rewinds the title and button animations and refreshes whether loading is possible. After move-in
 * the title animates forward after a delay of 1, and an error is logged if a save is still loaded.
 * Starting a new game first finds a free save slot, then shows GameIntroStoryPanel.
 */
using UnityEngine;
using UnityEngine.UI;
public class MainMenuPanel : PanelBuilder
{
    bool hasSetupButtons;
    public SimpleAnimator titleMoveInAnimation, buttonMoveInAnimation;
    Button loadButton;

    public void panelWillMoveIn()
    {
        if(!this.hasSetupButtons)
        {
            this.createButtons();
            for(int i = 0; i < this.builtButtons.Count; i ++)
            {
                var keyHolder = this.builtButtons[i].GetComponent<ButtonKeyHolder>();
                if(DemoController.instance.isDemoVersion)
                {
                    if(keyHolder.buttonKey == "LoadGame" || keyHolder.buttonKey == "Options")
                    {
                        this.builtButtons[i].gameObject.SetActive(false);
                    }
                }
                // The reference is kept even when the demo hides the button, because updatePanel
                // relies on a button with the LoadGame key existing.
                if(keyHolder.buttonKey == "LoadGame")
                {
                    this.loadButton = this.builtButtons[i];
                }
            }
            this.hasSetupButtons = true;
        }
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "MUSIC_ESM_main_01");

        this.buttonMoveInAnimation.moveToFront();
        this.titleMoveInAnimation.moveToFront();
        this.updatePanel();
    }
    public void panelWillReShow()
    {
        this.updatePanel();
    }
    public void panelDidMoveIn()
    {
        AnimationHelper.playAfterDelay(this, 1, () =>
        {
            this.titleMoveInAnimation.goForward();
        });
        
        if(GameSaveController.instance.isGameSaveLoaded)
        {
            MDebug.LogError("[MainMenu] We are in the main menu and the game still has a save loaded! Check our unloading code!");
        }
    }
    public void playMenuAnimationSlideSound()
    {
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_slide_long");
    }
    void updatePanel()
    {
        // Before the buttons exist there is no load button to update.
        if(this.hasSetupButtons)
        {
            // Loading is enabled only when there are saves to load.
            this.loadButton.interactable = GameSaveController.instance.areThereSavesToLoad();
        }
        SoundController.instance.setMusicMixToStandard();

    }
    public void startNewGame()
    {
        // The intro panel opens only through the callback, after a free slot has been found.
        GameSaveController.instance.findFreeSaveSlot(() =>
        {
            this.showPanel("GameIntroStoryPanel");
        });
    }
    public void exitGame()
    {
        MDebug.Log("Will exit here");
        bool inTesting = EnvironmentController.boolForKey("autoTestingMode");
        // In autoTestingMode the quit is skipped so the test run keeps going.
        if(inTesting)
        {
            return;
        }
        Application.Quit();
    }
}
