/*
 * Fills an athlete card in one of several layouts and runs the hire and write-up purchases started
 * from it. setAthlete must be called first: it stores the athlete, picks the frame, name-bar
 * colour and hashtag line, then fills sidebar, scouting or full stat text depending on the
 * inspector flags. Purchases go through AreYouSurePanel prompts, spend cash through TeamController
 * only inside the confirming callback, then save the game or set a player flag. colorForStat,
 * coloredText and statText colour values by the metric that each stat's meta assigns.
 */
using UnityEngine;
using System.Collections.Generic;
using SVGImporter;
using System.Text;
using System;
using UnityEngine.UI;
using System.Globalization;

public class AthleteDetail : MonoBehaviour
{
    public AthletePortraitCardDisplay portrait;
    public Text nameLabel;
    public Text statColumnOne, statColumnTwo;
    public LocalizedUIDynamicText salaryLabel;
    public Text tagLabel;
    public Button buyButton;
	/// <summary>
	/// Filled only by fillInSidebarStats; skill is also written for candidate cards.
	/// </summary>
	public Text lane, skill, champion, professionalism, grit, friendliness, wit, physicality;
    /// <summary>
    /// These flags pick the layout: sidebar wins over scoutingPage, and if neither is set the card
    /// shows the two-column full stat list.
    /// </summary>
    public bool scoutingPage;
    public bool sidebar;
    /// <summary>
    /// Candidate cards overwrite the skill and salary text after the other sections run, even when
    /// minimumDetails is set.
    /// </summary>
    public bool candidate;

    [Header("Tooltips")]
    public TooltipTrigger laneStripeTooltip;
    public TooltipTrigger championTooltip;

    public SVGImage nameBar, frame;

    /// <summary>
    /// Comes from the setAthlete argument rather than the athlete's tags, and decides which roster
    /// swap runs when the athlete is hired.
    /// </summary>
    bool superstarAthlete;
    Athlete myAthlete;
    /// <summary>
    /// One buffer is reused by every coloredText call, so each result must be copied out with
    /// ToString before the next call.
    /// </summary>
    StringBuilder colorTextBuffer = new StringBuilder(50);

    /// <summary>
    /// Indexes the roster colour table by the lane enum's integer value, so the table order must
    /// follow the enum; myAthlete must be set first.
    /// </summary>
    Color laneColor
    {
        get {
            return AthleteRoster.instance.athleteLaneColors[(int)myAthlete.lanePosition]; 
        }
    }

    public Athlete athlete()
    {
        return myAthlete;
    }

    [HideInInspector]
    [SerializeField]
    Vector2 baseAvatarImageSize;

    [HideInInspector]
    [SerializeField]
    Vector2 baseShirtImageSize;

    [HideInInspector]
    [SerializeField]
    Vector2 baseAvatarImageSizeDelta;

    [HideInInspector]
    [SerializeField]
    Vector2 baseShirtImageSizeDelta;

    [HideInInspector]
    [SerializeField]
    Vector2 baseAvatarSVGSize;

    [HideInInspector]
    [SerializeField]
    Vector2 baseShirtSVGSize;

    /// <summary>
    /// With minimumDetails, the card stops after the frame, name, portrait and tags. The superstar
    /// argument only controls how a later hire is swapped out of the roster.
    /// </summary>
    public void setAthlete(Athlete newAthlete, bool minimumDetails = false, bool superstar = false)
    {
        myAthlete = newAthlete;

        // A null athlete hides the whole card and leaves the labels from any earlier athlete
        // untouched.
        if(myAthlete == null)
        {
            gameObject.SetActive(false);
            MDebug.LogCarnation("[Athlete Detail] Athlete was null");
            return;
        }

        superstarAthlete = superstar;

        if (frame != null)
        {
            // The frame follows the athlete's own superstar tag, which can differ from the
            // superstar argument.
            bool isSuperstar = myAthlete.hasTag("superstar");
            if (isSuperstar)
            {
                frame.vectorGraphics = AthleteRoster.instance.superstarFrame;
            }
            else
            {
                frame.vectorGraphics = AthleteRoster.instance.normalFrame;
            }
        }

        if (nameLabel != null)
        {
            nameLabel.text = myAthlete.conjurerName.ToUpper();
        }
        portrait.setPortrait(myAthlete);

        if (nameBar != null)
        {
            nameBar.color = laneColor;
        }

        List<AthleteStat> tagworthyStats = myAthlete.tagWorthyStats();

        if (tagLabel)
        {
            tagLabel.text = string.Empty;
            // Energy tags are written first, in a fixed position; every other tag goes into a
            // shuffle bag and is appended afterwards.
            ShuffleBag<string> otherTags = new ShuffleBag<string>();
            for (int i = 0; i < tagworthyStats.Count; i++)
            {
                string tag = myAthlete.tagForStat(tagworthyStats[i]);
                if (tag != null)
                {
                    if (tagworthyStats[i].statID == "energy")
                    {
                        tagLabel.text += coloredText(formatTag(tag), colorForStat(tagworthyStats[i]));
                    }
                    else
                    {
                        otherTags.Add(coloredText(formatTag(tag), colorForStat(tagworthyStats[i])));
                    }
                }
            }

            // When there is no non-energy tag, an average tag is shown and the narrative gets an
            // average context, even if an energy tag was already added.
            if (otherTags.Count == 0 || otherTags == null)
            {
                tagLabel.text += coloredText(formatTag(LocalizationController.stringForKey("player_stat_average")), StatManager.getTagColour(StatMetric.average));
                NarrativeController.addNarrativeContext("average", 1);
            }

            if (otherTags != null)
            {
                // Draws one tag from the bag for each item it holds.
                for (int i = 0; i < otherTags.Count; i++)
                {
                    tagLabel.text += otherTags.Next();
                }
            }
        }

        if (!minimumDetails)
        {
            if (sidebar)
            {
                fillInSidebarStats();
            }
            else if (scoutingPage)
            {
                fillInScoutingPageStats();
            }
            else
            {
                fillInStats();
            }

            // fillInSidebarStats writes the salary text directly, so only the other layouts use
            // the localized replacement.
            if (!sidebar)
            {
                // C0 formats the salary as currency with no decimals in the current culture, so
                // 1500 shows as $1,500 under en-US.
                salaryLabel.updateReplacements(myAthlete.salary.ToString("C0"));
            }
            MDebug.LogCarnation("[Athlete Detail] end of min details section");
        }

        if (candidate)
        {
            skill.text = statText("lane skill", myAthlete.getStats());
            salaryLabel.myText.text = myAthlete.salary.ToString("C0");
        }
    }

    TextInfo textInfo;
    /// <summary>
    /// Title-cases with en-US rules, drops the spaces and prefixes a hash, so "hard worker" becomes
    /// "#HardWorker"; words already in capitals stay unchanged. The TextInfo is built on first use
    /// and then cached.
    /// </summary>
    string formatTag(string raw)
    {
        if (textInfo == null)
        {
            CultureInfo enUS = new CultureInfo("en-US");
            textInfo = enUS.TextInfo;
        }

        string toFormat = textInfo.ToTitleCase(raw).Replace(" ", string.Empty);

        return "#" + toFormat;
    }

    /// <summary>
    /// Maps the stat's value to a metric through its meta, then maps that metric to a tag colour.
    /// </summary>
    Color colorForStat(AthleteStat theStat)
    {
        AthleteStatMeta meta = StatManager.getStatMeta(theStat.statID);
        StatMetric metric = meta.metricForValue(theStat.statValue);
        return StatManager.getTagColour(metric);
    }

    string coloredText(string text, Color theColor)
    {
        colorTextBuffer.Clear();
        // ToHtmlStringRGBA gives eight hex digits, so red yields <color=#FF0000FF>text</color>.
        // The trailing space separates consecutive tags.
        colorTextBuffer.AppendFormat("<color=#{0}>{1}</color> ", ColorUtility.ToHtmlStringRGBA(theColor), text);
        return colorTextBuffer.ToString();
    }

    /// <summary>
    /// The checks run in order: full team, then no open lane with alternates full, then editor
    /// mode, then cash. Only the last branch reaches a confirmation prompt.
    /// </summary>
    public void hireButtonWasPressed()
    {
        string editorModeString = PlayerPrefs.GetString("esports-editor-mode");

        if (TeamController.instance.teamIsAtCapacity())
        {
            AreYouSurePanel.showErrorPanel(LocalizationController.stringForKey("team_at_capacity_error"), () => {
                MenuController.popUI();
            });
        }
        else if (!TeamController.instance.fitsInEmptyLane(myAthlete.lanePosition) && TeamController.instance.alternatesAtCapacity())
        {
            AreYouSurePanel.showErrorPanel(LocalizationController.stringForKey("menu_hire_fill_lanes"), () => {
                MenuController.clearToHomeBase();
            });
        }
        else if(editorModeString.parseBool(false))
        {
            hireAthlete(myAthlete);
            MenuController.showUI("editorToolsMainPanel");
        }
        else
        { 
            // The salary is read now and captured by the callback, but the cash is spent only if
            // the player confirms.
            int cost = myAthlete.salary;
            if (TeamController.instance.canAfford(cost))
            {
                string confirmationMessage = LocalizationController.stringForKey("menu_recruit_confirmation").Replace("<1>", myAthlete.conjurerName);
                string yesButton = LocalizationController.stringForKey("menu_yes");
                string noButton = LocalizationController.stringForKey("menu_no");



                AreYouSurePanel.showAreYouSure(confirmationMessage, yesButton, noButton, () => {
                    // Spends first, then adds the athlete to the roster and swaps the pool, which
                    // saves the game, and finally returns home.
                    TeamController.instance.spend(cost, "Athlete Hiring");
                    hireAthlete(myAthlete);
                    MenuController.clearToHomeBase();
                }, () => {
                    MenuController.popUI();
                });
            }

            else
            {
                AreYouSurePanel.showErrorPanel(LocalizationController.stringForKey("not_enough_cash_error"), () =>
                {
                    MenuController.popUI();
                });
            }
        }
    }

    /// <summary>
    /// Adds the athlete to the team and replaces them in the recruit pool, either as the superstar
    /// or by lane. The save comes last so it records both changes.
    /// </summary>
    void hireAthlete(Athlete myAthlete)
    {
        TeamController.instance.addAthleteToRoster(myAthlete, true);

        if (superstarAthlete)
        {
            AthleteRoster.instance.swapOutSuperstarAthlete(myAthlete);
        }
        else
        {
            AthleteRoster.instance.swapOutHiredAthleteForLane(myAthlete);
        }

        GameSaveController.instance.saveState();
    }

    /// <summary>
    /// Sends the athlete and the superstar flag to every viewTeamMemberPressedSidebar handler on
    /// this object and its parents.
    /// </summary>
    public void viewButtonWasPressed()
    {
        if (myAthlete == null) { return; }
        Dictionary<string, object> teamMemberInfo = new Dictionary<string, object>();
        teamMemberInfo.Add("Athlete", myAthlete);
        teamMemberInfo.Add("IsSuperstar", superstarAthlete);
        SendMessageUpwards("viewTeamMemberPressedSidebar", teamMemberInfo);
    }

    public void fillInStats()
    {
        MappedList<AthleteStat> stats = myAthlete.getStats();
        string firstLine = string.Empty;
        string secondLine = string.Empty;

        // Each stat yields one line, except that aab is skipped and athlete_1 to athlete_7 are
        // skipped when no name is found. Identity stats show the athlete's own value instead of
        // the raw number.
        List<string> statLines = new List<string>();

        for (int i = 0; i < stats.Count; i++)
        {
            if (stats[i].statID == "gender")
                statLines.Add(stats[i].statID + ": " + myAthlete.getGender.ToString() + Environment.NewLine);
            else if (stats[i].statID == "sexuality")
                statLines.Add(stats[i].statID + ": " + myAthlete.getSexuality.ToString() + Environment.NewLine);
            else if (stats[i].statID == "style")
                statLines.Add(stats[i].statID + ": " + myAthlete.getStyle.ToString() + Environment.NewLine);
            else if (stats[i].statID == "aab")
                continue;
            else if (stats[i].statID == "pronouns")
                statLines.Add(stats[i].statID + ": " + myAthlete.getPronouns().ToString() + Environment.NewLine);
            else if (stats[i].statID == "ethnic identity")
                statLines.Add(stats[i].statID + ": " + myAthlete.getEthnicIdentity.ToString() + Environment.NewLine);
            else if (stats[i].statID == "athlete_1")
            {
                // Relationship stats are labelled with the related athlete's name instead of the
                // stat ID.
                string nameLine = myAthlete.getAthleteNameForRelationshipStat(stats[i].statID);
                if (!string.IsNullOrEmpty(nameLine))
                    statLines.Add(nameLine += ": " + stats[i].statValue + Environment.NewLine);
            }
            else if (stats[i].statID == "athlete_2")
            {
                string nameLine = myAthlete.getAthleteNameForRelationshipStat(stats[i].statID);
                if (!string.IsNullOrEmpty(nameLine))
                    statLines.Add(nameLine += ": " + stats[i].statValue + Environment.NewLine);
            }
            else if (stats[i].statID == "athlete_3")
            {
                string nameLine = myAthlete.getAthleteNameForRelationshipStat(stats[i].statID);
                if (!string.IsNullOrEmpty(nameLine))
                    statLines.Add(nameLine += ": " + stats[i].statValue + Environment.NewLine);
            }
            else if (stats[i].statID == "athlete_4")
            {
                string nameLine = myAthlete.getAthleteNameForRelationshipStat(stats[i].statID);
                if (!string.IsNullOrEmpty(nameLine))
                    statLines.Add(nameLine += ": " + stats[i].statValue + Environment.NewLine);
            }
            else if (stats[i].statID == "athlete_5")
            {
                string nameLine = myAthlete.getAthleteNameForRelationshipStat(stats[i].statID);
                if (!string.IsNullOrEmpty(nameLine))
                    statLines.Add(nameLine += ": " + stats[i].statValue + Environment.NewLine);
            }
            else if (stats[i].statID == "athlete_6")
            {
                string nameLine = myAthlete.getAthleteNameForRelationshipStat(stats[i].statID);
                if (!string.IsNullOrEmpty(nameLine))
                    statLines.Add(nameLine += ": " + stats[i].statValue + Environment.NewLine);
            }
            else if (stats[i].statID == "athlete_7")
            {
                string nameLine = myAthlete.getAthleteNameForRelationshipStat(stats[i].statID);
                if (!string.IsNullOrEmpty(nameLine))
                    statLines.Add(nameLine += ": " + stats[i].statValue + Environment.NewLine);
            }
            else
                statLines.Add(stats[i].statID + ": " + stats[i].statValue + Environment.NewLine);
        }

        // Indices up to Count/2 go to column one, so that column gets the extra line: 5 lines
        // split 3 and 2, and 4 lines split 3 and 1.
        for (int i = 0; i < statLines.Count; i++)
        {
            if (i <= (statLines.Count / 2))
                firstLine += statLines[i];
            else
                secondLine += statLines[i];
        }
        statColumnOne.text = firstLine;
        statColumnTwo.text = secondLine;
    }

    void fillInScoutingPageStats()
    {
        // The key is per athlete state ID and is set by writeUpRequested once the write-up is paid
        // for.
        string writeUpKey = string.Format("writeupBoughtFor_{0}", myAthlete.stateID);
        bool writeUpTraitsShown = GameStateController.playerBoolForKey(writeUpKey, false);

        string attributes = string.Empty;
        attributes += LocalizationController.stringForKey("label_lane") + " " + myAthlete.getLane() + Environment.NewLine;

        // Before the write-up is bought each trait shows only its tag; afterwards it shows the
        // numeric value.
        if (writeUpTraitsShown)
        {
            attributes += LocalizationController.stringForKey("label_laneskill") + " " + myAthlete.valueForStat("lane skill") + Environment.NewLine;
        }
        else
        {
            attributes += LocalizationController.stringForKey("label_laneskill") + " " + myAthlete.tagForStat("lane skill") + Environment.NewLine;
        }


        attributes += LocalizationController.stringForKey("label_champion") + " " + myAthlete.champion.getName() + Environment.NewLine;

        // A blank line separates lane, skill and champion from the personality traits.
        attributes += Environment.NewLine;

        if (writeUpTraitsShown)
        {
            attributes += LocalizationController.stringForKey("label_professionalism") + " " + myAthlete.valueForStat("professionalism") + Environment.NewLine;
        }
        else
        {
            attributes += LocalizationController.stringForKey("label_professionalism") + " " + myAthlete.tagForStat("professionalism") + Environment.NewLine;
        }

        if (writeUpTraitsShown)
        {
            attributes += LocalizationController.stringForKey("label_grit") + " " + myAthlete.valueForStat("grit") + Environment.NewLine;
        }
        else
        {
            attributes += LocalizationController.stringForKey("label_grit") + " " + myAthlete.tagForStat("grit") + Environment.NewLine;
        }

        if (writeUpTraitsShown)
        {
            attributes += LocalizationController.stringForKey("label_friendliness") + " " + myAthlete.valueForStat("friendliness") + Environment.NewLine;
        }
        else
        {
            attributes += LocalizationController.stringForKey("label_friendliness") + " " + myAthlete.tagForStat("friendliness") + Environment.NewLine;
        }

        if (writeUpTraitsShown)
        {
            attributes += LocalizationController.stringForKey("label_wit") + " " + myAthlete.valueForStat("wit") + Environment.NewLine;
        }
        else
        {
            attributes += LocalizationController.stringForKey("label_wit") + " " + myAthlete.tagForStat("wit") + Environment.NewLine;
        }

        if (writeUpTraitsShown)
        {
            attributes += LocalizationController.stringForKey("label_physicality") + " " + myAthlete.valueForStat("physicality") + Environment.NewLine;
        }
        else
        {
            attributes += LocalizationController.stringForKey("label_physicality") + " " + myAthlete.tagForStat("physicality") + Environment.NewLine;
        }

        // Only column one is written, so column two keeps whatever text it already held.
        statColumnOne.text = attributes;
    }

    void fillInSidebarStats()
    {
        MappedList<AthleteStat> stats = myAthlete.getStats();

        lane.text = myAthlete.lanePosition.ToString().ToUpper();
        skill.text = statText("lane skill", stats);

        if (myAthlete.champion == null)
        {
            MDebug.LogError("[AthleteDetail] Champion is null for " + myAthlete.conjurerName);
        }

        // A null champion is only logged, and leaves the label empty.
        champion.text = myAthlete.champion?.getName().ToUpper();
        professionalism.text = statText("professionalism", stats);
        grit.text = statText("grit", stats);
        friendliness.text = statText("friendliness", stats);
        wit.text = statText("wit", stats);
        physicality.text = statText("physicality", stats);

        salaryLabel.myText.text = myAthlete.salary.ToString("C0");
    }

    /// <summary>
    /// Returns the uppercase tag, then the integer value in brackets coloured by metric, for
    /// example TAG &lt;color=#RRGGBBAA&gt;[7]&lt;/color&gt;.
    /// </summary>
    string statText(string statID, MappedList<AthleteStat> stats)
    {
        AthleteStat theStat = stats.itemWithKey(statID);
        string hex = ColorUtility.ToHtmlStringRGBA(colorForStat(theStat));
        return StatManager.getStatMeta(statID).tagForValue(theStat.statValue).ToUpper() + " <color=#" + hex +">["+theStat.getValueAsInt()+"]</color>";
    }

    /// <summary>
    /// An already bought write-up shows an error panel; otherwise the cost is read once and an
    /// OK/cancel prompt is shown.
    /// </summary>
    public void writeUpRequested()
    {
        string writeUpKey = string.Format("writeupBoughtFor_{0}", myAthlete.stateID);
        bool writeUpBought = GameStateController.playerBoolForKey(writeUpKey, false);

        if (writeUpBought)
        {
            AreYouSurePanel.showErrorPanel(LocalizationController.stringForKey("already_bought_writeup"), () =>
             {
                 MenuController.popUI();
             });
        }
        else
        {
            int writeupCost = EnvironmentController.intForKey("costForRecruitWriteUp");
            System.Action yes = () =>
            {
                // Cash is checked when the player confirms, not when the prompt opens; a failed
                // check shows an error panel and leaves the flag unset.
                if (TeamController.instance.canAfford(writeupCost))
                {
                    TeamController.instance.spend(writeupCost, "Recruit Write Ups");
                    // The flag is set before the redraw so that fillInScoutingPageStats shows the
                    // numeric values.
                    GameStateController.setPlayerBoolForKey(writeUpKey, true);

                    fillInScoutingPageStats();

                    MenuController.popUI();
                }
                else
                {
                    AreYouSurePanel.showErrorPanel(LocalizationController.stringForKey("not_enough_cash_error"), () =>
                     {
                         MenuController.popUI();
                     });
                }
            };

            System.Action no = () =>
            {
                MenuController.popUI();
            };

            AreYouSurePanel.showOkCancel(LocalizationController.stringForKey("buy_writeup_athlete"), yes, no);
        }
    }

}
