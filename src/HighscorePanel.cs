/*
 * Shows up to ten high scores. On the first move-in the scene's highscoreElement becomes row 1 and
 * nine copies are instantiated under parentObject. Each move-in refills the rows from
 * HighscoreManager's top ten and rewinds the panel animator. Once the panel has moved in, the
 * animator plays forward and is given runScoreAnimations, which starts each row's rank-staggered
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class HighscorePanel : PanelBuilder
{
    [Header("Animation")]
    public SimpleAnimator moveInAnimator;

    [Header("Score elements")]
    public HighscoreElement highscoreElement;
    public Transform parentObject;
    const int ElementCount = 10;
    List<HighscoreElement> elements = new List<HighscoreElement>();
    bool hasSetupButtons;
    void panelWillMoveIn()
    {
        if(!this.hasSetupButtons)
        {
            this.createButtons();
            this.hasSetupButtons = true;
        }
        this.setupScoreTable();
        this.moveInAnimator.moveToFront();
    }
    void panelDidMoveIn()
    {
        this.moveInAnimator.goForward(this.runScoreAnimations);
    }
    public void backToMainMenu()
    {
        MenuController.clearToMain();
    }
    void setupScoreTable()
    {
        // The rows are created only on the first fill and are reused after that.
        if(elements.Count == 0)
        {
            this.populateHighscoreList();
        }
        var topScores = HighscoreManager.instance.topTenHighscores();
        for(int i = 0; i < elements.Count; i ++)
        {
            // Rows beyond the number of stored scores are not written to, so they keep whatever
            // they showed before.
            if(i >= topScores.Count)
            {
                break;
            }
            // The rank is 1-based and also sets the row's animation delay.
            int rank = i + 1;
            var logo = LeagueManager.instance.playerLogoWithName(topScores[i].logoName);
            elements[i].setupElement(rank, logo, topScores[i].teamName, topScores[i].dateCompleted, topScores[i].score);
        }
    }
    void populateHighscoreList()
    {
        for(int i = 0; i < ElementCount; i ++)
        {
            // Index 0 reuses the template itself, so the list always holds ElementCount rows.
            if(i == 0)
            {
                elements.Add(this.highscoreElement);
            }
            else
            {
                var newElement = GameObject.Instantiate(this.highscoreElement, parentObject);
                elements.Add(newElement);
            }
        }
    }
    void runScoreAnimations()
    {
        for(int i = 0; i < elements.Count; i ++)
        {
            elements[i].runAnimation();
        }
    }
}
