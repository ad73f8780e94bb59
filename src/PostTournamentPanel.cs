/*
 * Shows the result screen after a player tournament match. setPanelContext takes the match and the
 * win flag and reports the round result. panelWillMoveIn then fills the team headers, one box per
 * champion, the highlight tabs and three per-round graphs, and records stats for the player's
 * athletes. panelDidMoveIn slides the athletes away and starts the other matches, and Update then
 * shows the continue button or a loading icon depending on whether those matches are still
 * running. hitContinue waits for them to finish, routes to the intro, final, demo or home-base
 * follow-up, and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class PostTournamentPanel : PanelBuilder
{
    public GameObject winMessage;
    public Text winText;
    public GameObject loseMessage;
    public Text loseText;
    public GameObject loadingIcon;
    public PostGameAthleteBox athleteBoxTemplate;
    /// <summary>
    /// Pool of athlete boxes, created with ten items on the first panelWillMoveIn and reset every
    /// time the panel moves in.
    /// </summary>
    TypedObjectPool<PostGameAthleteBox> athleteBoxes;

    public HighlightTextBubble explanationBubblePrefab;
    public HighlightTextBubble flavourBubblePrefab;
    public RectTransform[] highlightParents;
    public Text[] highlightTabLabels;
    public ScrollRect highlightScrollRect;

    public SVGImage playerTeamIcon;
    public SVGImage cpuTeamIcon;

    public Color playerColor;
    public Color cpuColor;

    public Text playerTeamName;
    public Text cpuTeamName;
    public Text numRounds;

    public LineRenderer dominanceLine;
    public LineRenderer goldLine;
    public LineRenderer killsLine;

    public Text roundLabel;
    public Transform roundLine;
    public Transform graphMin;
    public Transform graphMax;

    [Header("Animations")]
    public SimpleAnimator playerAthleteMover;
    public SimpleAnimator computerAthleteMover;

    [Header("Athlete Parents")]
    public Transform playerAthleteParent;
    public Transform computerAthleteParent;

    /// <summary>
    /// Boxes taken from the pool during this showing, player team first and then CPU team;
    /// HighlightAthletes indexes into this list.
    /// </summary>
    List<PostGameAthleteBox> usedBoxes = new List<PostGameAthleteBox>();

    /// <summary>
    /// Set by setPanelContext and read later by hitContinue to choose handleWin or handleLoss.
    /// </summary>
    bool win;
    bool hasSetupButtons;
    /// <summary>
    /// Holds the match only from setPanelContext until the end of panelWillMoveIn, which sets it to
    /// null.
    /// </summary>
    TournamentMatch match;

    private SVGButton continueButton;

    public void setPanelContext(object theContext)
    {
        // Expects a dictionary with a "win" string and a "match" TournamentMatch; the string is
        // turned into a bool by MathfExtensions.parseBool.
        Dictionary<string, object> contextData = theContext as Dictionary<string, object>;
        string winString = contextData["win"] as string;
        match = contextData["match"] as TournamentMatch;

        win = MathfExtensions.parseBool(winString);
        if(win)
        {
            winMessage.SetActive(true);
            loseMessage.SetActive(false);

            // The prize is formatted as currency with no decimals and put in place of the <1>
            // token; for example, 5000 becomes $5,000 under an en-US culture.
            winText.text = LocalizationController.stringForKey("label_win_amount").Replace("<1>", match.meta.winningPrize.ToString("C0"));
            TournamentController.instance.finishedTournamentRound(true);
        }
        else
        {
            winMessage.SetActive(false);
            loseMessage.SetActive(true);

            loseText.text = LocalizationController.stringForKey("label_defeat_amount").Replace("<1>", match.meta.losingPrize.ToString("C0"));
            TournamentController.instance.finishedTournamentRound(false);
        }
    }

    public void panelWillMoveIn()
    {
        if(!hasSetupButtons)
        {
            createButtons();
            hasSetupButtons = true;
        }

        // Found by name once among the buttons built by createButtons and then cached; it stays
        // hidden until Update shows it.
        if(continueButton == null)
            continueButton = builtButtons.Find((button) => button.name == "tournament_post_continue");
        
        continueButton.gameObject.SetActive(false);
        loadingIcon.SetActive(false);

        if(athleteBoxes == null)
            athleteBoxes = new TypedObjectPool<PostGameAthleteBox>(athleteBoxTemplate, 10);

        //clear the pool
        athleteBoxes.reset();
        usedBoxes.Clear();

        // match is read all through this method, so setPanelContext must have run again since the
        // last showing.
        numRounds.text = LocalizationController.stringForKey("label_rounds").Replace("<1>", match.roundNum.ToString()).ToUpper();
        
        MatchTeam playerTeam = match.playerTeam;
        MatchTeam cpuTeam = match.cpuTeam;

        playerTeamIcon.vectorGraphics = playerTeam.team.teamLogo;
        cpuTeamIcon.vectorGraphics = cpuTeam.team.teamLogo;

        // Builds a tag from the first letter of each space-separated word, skipping repeated
        // spaces, so "Blue Night Owls" becomes "[BNO] BLUE NIGHT OWLS".
        playerTeamName.text = "[" + string.Join(string.Empty, playerTeam.teamName.Split(new char[]{ ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                                                     .Select(token => token[0])) + "] " + playerTeam.teamName.ToUpper();
        cpuTeamName.text = "[" + string.Join(string.Empty, cpuTeam.teamName.Split(new char[]{ ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                                                   .Select(token => token[0])) + "] " + cpuTeam.teamName.ToUpper();

        // The MVP is the champion with the most points across both teams; the equality checks
        // below mark that one box as MVP.
        ChampionInstance mvp = playerTeam.champions.Union(cpuTeam.champions).MaxBy(champion => champion.points);
        // Stats are recorded only for player-team athletes: best kills and assists, the running
        // assist total and toxicity. The MVP also raises the player's and the athlete's MVP
        // counts, and the stored count is copied to mvpAwards.
        foreach(var champ in playerTeam.champions)
        {
            PostGameAthleteBox athleteBox = athleteBoxes.nextItem();
            athleteBox.Setup(champ.athlete, champ, champ == mvp, playerColor);

            athleteBox.transform.SetParent(playerAthleteParent);
            athleteBox.transform.SetAsLastSibling();
            usedBoxes.Add(athleteBox);

            TeamController.instance.checkForBestValue("kills in a match", champ.athlete, champ.kills);
            champ.athlete.incrementIntForKey("total assists", champ.assists);
            TeamController.instance.checkForBestValue("assists", champ.athlete, champ.assists);
            champ.athlete.determineToxicity();
            if(mvp == champ)
            {
                GameStateController.incrementPlayerIntForKey("mvps awarded");
                champ.athlete.incrementIntForKey("mvp awards");
                champ.athlete.mvpAwards = champ.athlete.storedIntForKey("mvp awards");
                TeamController.instance.checkForBestValue("mvps per athlete", champ.athlete, champ.athlete.storedIntForKey("mvp awards"));
            }
        }

        // CPU champions only get a box in the computer column; none of their stats are recorded.
        foreach(var champ in cpuTeam.champions)
        {
            PostGameAthleteBox athleteBox = athleteBoxes.nextItem();
            athleteBox.Setup(champ.athlete, champ, champ == mvp, cpuColor);

            athleteBox.transform.SetParent(computerAthleteParent);
            athleteBox.transform.SetAsLastSibling();
            usedBoxes.Add(athleteBox);
        }

        // Upper-cased names of every champion on both teams, passed to each highlight bubble
        // together with this panel.
        List<string> athleteNames = playerTeam.champions.Select(c => c.athlete.conjurerName.ToUpper()).ToList();
        athleteNames.AddRange(cpuTeam.champions.Select(c => c.athlete.conjurerName.ToUpper()));

#region Highlights
        // Every tab is cleared. Tabs are filled only up to the smaller of the tab count and the
        // highlight count; tabs beyond that are left empty, with no round label.
        for(int i = 0; i < highlightParents.Length; i++)
        {
            for(int f = highlightParents[i].childCount - 1; f >= 0 ; f--)
                Destroy(highlightParents[i].GetChild(f).gameObject);

            highlightTabLabels[i].text = "";
            if(i >= match.rankedHighlights.Count)
                continue;

            // Tab i shows the i-th entry of rankedHighlights, in that collection's enumeration
            // order.
            var highlight = match.rankedHighlights.ElementAt(i).Value;
            highlightTabLabels[i].text = "ROUND " + highlight.round;
            foreach(var bubble in highlight.bubbles)
            {
                // Flavour bubbles and explanation bubbles use different prefabs and are added as
                // children of the tab.
                var newBubble = Instantiate(bubble.isFlavour ? flavourBubblePrefab : explanationBubblePrefab, highlightParents[i]);
                newBubble.Setup(bubble.text, athleteNames, this);
            }
        }
#endregion

#region Charts
        // The round count comes from the dominance list and is forced to at least 1, so the round
        // / total divisions below never divide by zero.
        float totalPoints = playerTeam.dominancePerRound.Count;
        if(totalPoints == 0)
            totalPoints = 1;

        // The gold line is scaled from 0 to the highest xpPerRound value, so its peak round
        // reaches the top of the chart.
        float highestGold = playerTeam.xpPerRound.Max();

        setupGraphLine(dominanceLine, playerTeam.dominancePerRound, -100, 100, totalPoints);
        setupGraphLine(goldLine, playerTeam.xpPerRound, 0, highestGold, totalPoints);
        // Dominance is clamped to -100..100 and kills to -15..15 before being mapped onto the
        // chart height.
        setupGraphLine(killsLine, playerTeam.killsPerRound, -15, 15, totalPoints);
        
        Transform labelParent = roundLabel.transform.parent;
        // Removes clones left from a previous showing; destroyChildren keeps the first child,
        // which is the template label.
        destroyChildren(labelParent);
        
        // One label for each even round from 2 up to below the total: the template is round 2 and
        // a clone is added for each even round after it. For example, 7 rounds gives labels 2, 4
        // and 6.
        for(int i = 4; i < totalPoints; i++)
        {
            if(i % 2 == 1) //evens only; odd round labels crowd
                continue;

            Instantiate(roundLabel, labelParent);
        }

        Vector2 chartSize = (graphMax.localPosition - graphMin.localPosition);
        for(int i = 0; i < labelParent.childCount; i++)
        {
            // Child i is labelled round (i + 1) * 2 and placed at round / total of the chart
            // width. With 7 rounds, label 4 sits at 4/7 of the width, and the clamp keeps any
            // label from passing the right edge.
            int round = (i + 1) * 2;
            Transform thisChild = labelParent.GetChild(i);
            thisChild.localPosition = new Vector3(chartSize.x * Mathf.Clamp01(round / totalPoints), thisChild.transform.localPosition.y, 0);
            thisChild.GetComponent<Text>().text = round.ToString();
        }
        
        Transform lineParent = roundLine.transform.parent;
        destroyChildren(lineParent);
        
        // Vertical round lines are cloned by the same even-round rule as the labels, so each label
        // gets a line at the same x.
        for(int i = 4; i < totalPoints; i++)
        {
            if(i % 2 == 1) //evens only; odd round labels crowd
                continue;

            Instantiate(roundLine, lineParent);
        }

        for(int i = 0; i < lineParent.childCount; i++)
        {
            int round = (i + 1) * 2;
            Transform thisChild = lineParent.GetChild(i);
            thisChild.localPosition = new Vector3(chartSize.x * Mathf.Clamp01(round / totalPoints), thisChild.transform.localPosition.y, 0);
        }
#endregion
        
        // Drops the match reference now that everything it feeds has been read.
        match = null;

        // Opens on the first highlight tab.
        ShowHighlight(0);

        // Both athlete columns start at the front; Update waits for them to leave the front before
        // it shows the continue button.
        playerAthleteMover.moveToFront();
        computerAthleteMover.moveToFront();

        SoundController.instance.setMusicMixToStandard();
    }

    /// <summary>
    /// Plots one point per value. x is index / roundTotal of the chart width, and y is the value
    /// clamped to valuesMin..valuesMax and mapped onto 0..chart height. With four values and a
    /// roundTotal of 4, the points land at 0, 0.25, 0.5 and 0.75 of the width, so the line stops
    /// short of the right edge.
    /// </summary>
    void setupGraphLine(LineRenderer targetLine, List<float> matchValues, float valuesMin, float valuesMax, float roundTotal)
    {
        Vector2 chartSize = (graphMax.localPosition - graphMin.localPosition);
        
        float xMax = chartSize.x;
        float yMax = chartSize.y;
        float zPosition = graphMin.localPosition.z;

    #region PointList
        // Select with an index passes the round number as the second lambda argument. The query is
        // lazy, so it is evaluated twice below, once for Count and once for ToArray.
        var pointList = matchValues.Select((float matchValue, int round) => 
        {
            float xRate = Mathf.Clamp01(round / roundTotal);
            float x = xMax * xRate;
            float y = MathfExtensions.Map(Mathf.Clamp(matchValue, valuesMin, valuesMax), valuesMin, valuesMax, 0, yMax);

            return new Vector3(x, y, zPosition);
        });
    #endregion
    
        targetLine.positionCount = pointList.Count();
        targetLine.SetPositions(pointList.ToArray());
    }

    /// <summary>
    /// Shows the loading icon. After one second the player athletes slide forward, and once that
    /// finishes the other tournament matches start in the background.
    /// </summary>
    public void panelDidMoveIn()
    {
        loadingIcon.SetActive(true);
        
        AnimationHelper.playAfterDelay(this, 1f, () => {
            playerAthleteMover.goForward(() => {
                
                TournamentController.instance.runTheNonPlayerMatches(true);
                
            });
        });
    }

    /// <summary>
    /// Clears the round line and label clones so the next showing starts from the two templates.
    /// </summary>
    void panelDidMoveOut()
    {
        destroyChildren(roundLine.transform.parent);
        destroyChildren(roundLabel.transform.parent);
    }

    /// <summary>
    /// Walks back only as far as index 1, so the first child always survives; the chart code uses
    /// it as the template.
    /// </summary>
    void destroyChildren(Transform parentObject)
    {
        for(int i = parentObject.childCount - 1; i > 0 ; i--)
            Destroy(parentObject.GetChild(i).gameObject);
    }

    /// <summary>
    /// Acts only once both athlete movers are off the front and idle. From then on, the continue
    /// button and the loading icon swap each frame as the background matches start and stop.
    /// </summary>
    private void Update()
    {
        if(!playerAthleteMover.isAtFront() && !playerAthleteMover.animationIsPlaying() && 
            !computerAthleteMover.isAtFront() && !computerAthleteMover.animationIsPlaying())
        {
            continueButton.gameObject.SetActive(!TournamentController.instance.runningBackgroundMatches);
            loadingIcon.SetActive(TournamentController.instance.runningBackgroundMatches);
        }
    }

    public void playAthleteAnimationSlideSound()
    {
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_slide_long");
    }
#region Highlight Tabs
    /// <summary>
    /// Activates only tab n and makes it the scroll content; n must be a valid index into
    /// highlightParents.
    /// </summary>
    public void ShowHighlight(int n)
    {
        for(int i = 0; i < highlightParents.Length; i++)
            highlightParents[i].gameObject.SetActive(i == n);

        highlightScrollRect.content = highlightParents[n];
    }

    /// <summary>
    /// Reads the first ten entries of usedBoxes. A box whose name label text exactly matches an
    /// entry in athleteNames gets its highlight turned on and its backing hidden.
    /// </summary>
    public void HighlightAthletes(List<string> athleteNames)
    {
        for(int i = 0; i < 10; i++)
        {
            PostGameAthleteBox box = usedBoxes[i];
            box.highlight.SetActive(athleteNames.Contains(box.athleteName.text));
            box.backing.gameObject.SetActive(!athleteNames.Contains(box.athleteName.text));
        }
    }
#endregion
    
    /// <summary>
    /// Hides continue and shows loading, then waits until the background matches stop before
    /// unpausing and routing the result.
    /// </summary>
    public void hitContinue()
    {
        continueButton.gameObject.SetActive(false);
        loadingIcon.SetActive(true);

        AnimationHelper.playWhenFalse(this, () => TournamentController.instance.runningBackgroundMatches, () => {
            TimeController.instance.gamePaused = false;

            if(win) 
                handleWin();
            else 
                handleLoss();
            
            // Set only after handleWin or handleLoss, which read it to detect the intro
            // tournament; setting it first would skip the intro narrative.
            TournamentController.instance.hasPlayedFirstTournament = true; // this is basically a hack
            
            GameSaveController.instance.saveState();
        });
    }

    /// <summary>
    /// Checks run in order: intro tournament, grand final won, final lost, and otherwise demo end
    /// or home base; the first one that matches is handled.
    /// </summary>
    void handleWin()
    {
        //special case for intro tournament
        if(!TournamentController.instance.hasPlayedFirstTournament)
        {
            runIntroTournamentResult("intro_tournament_win");
            return;
        }
        
        if(FixtureController.instance.didPlayerWinGrandFinal()) //beat the whole game
        {
            TutorialNarrativeController.instance.kickOffNarrativeInTime(0, "game_progress_round_25", "round_25_win", () => {
				
	            MenuController.showUI("WinFinalsPanel");
            });
        }
        else if(FixtureController.instance.didPlayerLoseFinal()) //lose the game
        {
            doGameLossNarrative();
        }
        else //keep playing
        {
            if(DemoController.instance.isDemoVersion) 
                runDemoEnd();
            else
                returnToHomeBase();
        }
    }

    /*
        Due to the standard win/lose process being disrupted by narratives at the game lost points, 
        it's necessary to repeat the check and send it off to a separate narrative here
    */
    void doGameLossNarrative()
    {
        // A true result means a losing narrative event has taken over, so nothing more is done
        // here; otherwise the game is ended directly.
        if(TournamentController.instance.checkForLosingNarrativeEvent())
        { 
            return;
        }
        else
        {
            MDebug.LogWarning("[PostTournamentPanel] doGameLossNarrative ended the game without a narrative event, checkForLosingNarrativeEvent returned false.", null);
            EndOfGamePanel.ShowEndOfTheGame("end_of_game_tournament_end"); //end the game to avoid state weirdness!
        }
    }

    /// <summary>
    /// Follows the same order as handleWin, without the grand-final check.
    /// </summary>
    void handleLoss()
    {
        //special case for intro tournament
        if(!TournamentController.instance.hasPlayedFirstTournament)
        {
            runIntroTournamentResult("intro_tournament_lose");
            return;
        }
        
        if(FixtureController.instance.didPlayerLoseFinal()) //lose the game
        {
            doGameLossNarrative();
        }
        else //keep playing
        {
            if(DemoController.instance.isDemoVersion) 
                runDemoEnd();
            else
                returnToHomeBase();
        }
    }

    /// <summary>
    /// Shows the given intro tournament narrative, then returns to home base when it closes.
    /// </summary>
    void runIntroTournamentResult(string narrativeId)
    {
        NarrativeController.showNarrative(narrativeId, "tute_intro_tournament", () => {
            returnToHomeBase();
        });
    }

    /// <summary>
    /// Once the demo-end message is acknowledged, closes the menus, unloads the game, stops the
    /// thinking music and kills tutorial events.
    /// </summary>
    void runDemoEnd()
    {
        AreYouSurePanel.showOk(LocalizationController.stringForKey("menu_demo_mode_end"), () => {

            MenuController.popUI();
            MenuController.clearToMain();

            GameSaveController.instance.unloadGame();
            SoundController.stopLoopingEvent("MUSIC_thinking_normal");
            TutorialNarrativeController.instance.killTutorialEvents();
        });
    }

    /// <summary>
    /// A due salary opens the pay day panel instead of going to training; otherwise it switches
    /// room, clears the panels and reassigns athletes to slots.
    /// </summary>
    void returnToHomeBase()
    {
        // You won or lost a tournament, time to return to home base
        if(TeamController.instance.isSalaryDueNow())
        {
            MenuController.instance.showPanel("PayDaySummaryPanel");
        }
        else
        {
            // Transition to the main screen - this will leave the game in the state it was before
            RoomTransition.instance.SwitchToTraining();

            // Clear any 'normal' panels we might have been in, like collection or whatever
            MenuController.clearToHomeBase();

            RoomController.instance.assignAthletesToSlots();
        }
    }
}
