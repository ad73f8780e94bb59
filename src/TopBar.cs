/*
 * Runs the bar across the top of the menus: team name and logo, a cash figure that pops when it
 * changes, the current match or tournament label, an optional panel title, and options or back
 * buttons. show must run before showOptions, because its first call builds the buttons and finds
 * those two among them; Start makes that call by hiding everything. While the bar is active,
 * Update keeps the cash display in step with TeamController.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class TopBar : PanelBuilder
{
    [Header("Text elements")]
    public Text teamNameField;
    public Text cashDisplay;
    public Text panelName;
    public GameObject timelineParent;
    public Text matchField;

    [Header("SVG elements")]
    public SVGImage teamLogo;

    [Header("Parents")]
    public GameObject topBarContainer;
    public GameObject buttonsContainer;
    public GameObject background;
    public GameObject matchAndTimeParent;
    public GameObject moneyParent;
    public GameObject separatorLeft;
    public GameObject separatorRight;

    private bool hasSetupButtons = false;
    private GameObject optionsButton;
    private GameObject backButton;

    private int trackedCashAmount;

    private bool isPopping;

    // Singleton instance variable.
    private static TopBar sharedInstance;
    /// In order to follow the singleton design pattern this static property provides a mechanism for
    /// accessing the single instance of the TopBar class. If needed an object instance is created.
    public static TopBar instance {
        get {
            // If the shared instance variable is null an object needs to be instantiated.
            if (sharedInstance == null) {
                // Search for a live instance of the TopBar class in the scene.
                sharedInstance = (TopBar)FindObjectOfType(typeof(TopBar));

                // If an instance of TopBar could not be found log the failure and return null. 
                if (sharedInstance == null) {
                    MDebug.LogError("[TopBar] Could not locate a TopBar object. You have to have exactly one TopBar in the scene.");
                    return null;
                }
            }
            // Return the shared instance.
            return sharedInstance;
        }
    }

    void Start()
    {
        hideEverything();
    }

    public void show(bool isVisible, bool showPanelName, string panelLocKey = "") {
        if(!hasSetupButtons) {
            createButtons();
            // Every built button needs a ButtonKeyHolder; the ones keyed "Options" and "Back" are
            // kept for showOptions.
            foreach(UncoloredButton btn in builtButtons) {
                ButtonKeyHolder keyHolder = btn.GetComponent<ButtonKeyHolder>();
                if(keyHolder.buttonKey == "Options") {
                    optionsButton = btn.gameObject;
                }
                if(keyHolder.buttonKey == "Back") {
                    backButton = btn.gameObject;
                }
            }
            // Starts tracking from the current cash so the first Update does not pop the display.
            updateLastCashAmount();
            hasSetupButtons = true;
        }

        topBarContainer.SetActive(isVisible);
        buttonsContainer.SetActive(isVisible);

        if(isVisible)
        {
            teamNameField.text = TeamController.instance.teamName().ToUpper();
            teamLogo.vectorGraphics = TeamController.instance.teamLogo();
            // C0 formats as currency with no decimals in the current culture.
            cashDisplay.text = TeamController.instance.cash.ToString("C0");
            updateMatchLabel();
        }

        if (showPanelName) {
            panelName.text = LocalizationController.stringForKey(panelLocKey);
            if (string.IsNullOrEmpty(panelLocKey)) {
                MDebug.LogWarning("[TopBar] There is a panel with an empty loc key!");
            }
		}
        panelName.gameObject.SetActive(showPanelName);

        isPopping = false;
    }

    public void hideEverything() {
        show(false, false);
    }

    void Update()
    {
        // Cash is only tracked while the bar is visible; a change made while hidden is picked up,
        // and popped, on the next visible frame.
        if(topBarContainer.activeInHierarchy) {
            updateDisplays();
        }
    }

    private void updateMatchLabel() {
        // Round numbers here are 1-based; on the post-game panel the round just played is labelled
        // instead of the next one.
        int nextRoundIndex = TournamentController.instance.nextPlayerRoundIndex() + 1;
        if(MenuController.panelIsShowing("tournamentPostGamePanel")) {
            nextRoundIndex = TournamentController.instance.roundIndexJustPlayed + 1;
        }

        // Past the regular season the label is a tournament title: with 10 regular matches, index
        // 11 looks up round 10 (0-based) and shows its tournament's title; otherwise "<1>" in the
        // localized string becomes the number, e.g. 3.
        if(nextRoundIndex > LeagueManager.instance.matchesInRegularSeason()) {
            FixtureRound round = FixtureController.instance.roundAtIndex(nextRoundIndex-1);
            Tournament tournament = TournamentController.instance.getTournamentWithRound(round);
            matchField.text = tournament.localizedTitle().ToUpper();
        } else {
            matchField.text = LocalizationController.stringForKey("label_match_number").Replace("<1>", nextRoundIndex.ToString());
        }
    }

    private void updateDisplays() {
        if (trackedCashAmount != TeamController.instance.cash) {
            updateLastCashAmount();

            // Only one pop runs at a time; isPopping takes what boingPop returns and its callback
            // clears it, while the text still updates every frame.
            if (!isPopping) {
                isPopping = BoingPopper.boingPop(cashDisplay.transform, 1.15f, 0.25f, () => {
                    isPopping = false;
                });
            }
        }
        cashDisplay.text = trackedCashAmount.ToString("C0");
    }

    private void updateLastCashAmount() {
        trackedCashAmount = TeamController.instance.cash;
    }

    public void showOptions(bool isVisible) {
        // Options and back are never shown together; both fields are set only by the first show
        // call.
        optionsButton.SetActive(isVisible);
        backButton.SetActive(!isVisible);
    }

    public void showTime(bool isVisible) {
        timelineParent.SetActive(isVisible);
    }

    public void showBackground(bool isVisible) {
        background.SetActive(isVisible);
    }

    public void showMatchNumberAndTimeOfDay(bool isVisible) {
        matchAndTimeParent.SetActive(isVisible);
    }

    public void showMoney(bool isVisible) {
        moneyParent.SetActive(isVisible);
    }

    public void showSeparatorLeft(bool isVisible) {
        separatorLeft.SetActive(isVisible);
	}

	public void showSeparatorRight(bool isVisible) {
		separatorRight.SetActive(isVisible);
	}

	public void optionsWasPressed() {
        MenuController.showUI("SystemPanel");
    }

    public void backWasPressed() {
        MenuController.clearToHomeBase();
    }
}
