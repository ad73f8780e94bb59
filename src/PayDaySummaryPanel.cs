/*
 * Drives the two-step end-of-week screen while the game is paused. The first page shows the last
 * two match results and the finance breakdown. The second is a payday page with the salary cycle
 * and a button whose text reflects the team's money state. panelWillMoveIn fills both pages and
 * shows the first; continueButtonWasPressed switches to the second; confirmButtonWasPressed acts
 * only from the second, resuming the game and returning to training.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PayDaySummaryPanel : MonoBehaviour
{
    [Header("Panel Parents")]
    public GameObject weekSummaryParent;
    public GameObject paydaySummaryParent;

    [Header("Finanace Summary")]
    public PayDayFinances finances;

    [Header("Win Loss")]
    public Text winCount;
    public Text lossCount;

    [Header("Pay Cycle")]
    public Text bankBeforeCycle;
    public Text leagueMoneyInAmount;
    public Text salaryMoneyOutAmount;
    public Text bankAfterCycle;

    [Header("Pay Cycle Button")]
    public Text payCycleButtonLabel;



    /// <summary>
    /// The week summary is filled before setupPayDay, so the finance header reads cash before
    /// endOfWeekSalaryAndUpdates is called.
    /// </summary>
    public void panelWillMoveIn ()
    {
        TimeController.instance.gamePaused = true;

        setupPreviousWeekSummary();
        setupPayDay();

        weekSummaryParent.SetActive(true);
        paydaySummaryParent.SetActive(false);
    }


    void setupPreviousWeekSummary ()
    {
        List<bool> history = TournamentController.instance.getPlayerWinHistory();

        int resultCount = history.Count;

        // Only the last two entries are counted, true being a win. With fewer than two, the labels
        // keep their previous text and only an error is logged, while the finance breakdown is
        // still set up.
        if (resultCount >= 2)
        {
            // show only the previous two results
            int winsThisWeek = 0;
            int lossesThisWeek = 0;

            if (history[resultCount - 1])
            {
                winsThisWeek++;
            }
            else
            {
                lossesThisWeek++;
            }

            if (history[resultCount - 2])
            {
                winsThisWeek++;
            }
            else
            {
                lossesThisWeek++;
            }

            winCount.text = winsThisWeek.ToString();
            lossCount.text = lossesThisWeek.ToString();

        }
        else
        {
            MDebug.LogError("[PayDaySummaryPanel] not enough win/losses recorded for the player to show them on the summary :(");
        }


        finances.setupLastWeekFinances();
    }


    void setupPayDay()
    {
        // Cash is read before and after endOfWeekSalaryAndUpdates, so the two labels bracket the
        // pay cycle.
        bankBeforeCycle.text = string.Format("{0:C0}", TeamController.instance.cash);

        TeamController.instance.endOfWeekSalaryAndUpdates();

        // league money
        int lastWeekIndex = TeamController.instance.currentWeek;
        WeekRecords lastWeeksRecord = FinanceRecords.RecordsForWeek(lastWeekIndex);

        leagueMoneyInAmount.text = string.Format("+{0:C0}", lastWeeksRecord.leagueIncome);
        salaryMoneyOutAmount.text = string.Format("-{0:C0}", finances.getTotalForFinanceRecords(FinanceRecords.SalariesForWeek(lastWeekIndex)));
        bankAfterCycle.text = string.Format("{0:C0}", TeamController.instance.cash);


        // setup the button label
        string locKey = "menu_payday_newweek";

        if (TeamController.instance.isOutOfMoney())
        {
            if (TeamController.hasReceivedNegativeMoneyWarning())
            {
                locKey = "menu_payday_fail";
            }
            else
            {
                locKey = "menu_payday_failwarning";
            }
        }

        payCycleButtonLabel.text = LocalizationController.stringForKey(locKey);
    }


    public void continueButtonWasPressed ()
    {
        // Only the week summary page can advance; pressing from the payday page just logs an
        // error.
        if (weekSummaryParent.activeInHierarchy)
        {
            weekSummaryParent.SetActive(false);
            paydaySummaryParent.SetActive(true);
        }
        else
        {
            MDebug.LogError("[PayDaySummaryPanel] hit the continue button when the weekly summary was not on screen!");
        }
    }


    public void confirmButtonWasPressed ()
    {
        if (paydaySummaryParent.activeInHierarchy)
        {
            TimeController.instance.gamePaused = false;
            RoomTransition.instance.SwitchToTraining();
            MenuController.clearToHomeBase();
            RoomController.instance.assignAthletesToSlots();
            NarrativeEventManager.instance.clearNarrativesThisWeek();

            // The cash sound is given the configured salaryFromLeague value, and
            // checkForOutOfMoney runs last, after the game is unpaused and the view has switched
            // to training.
            TeamController.instance.playCashAwardedSound(EnvironmentController.intForKey("salaryFromLeague"));

            TeamController.instance.checkForOutOfMoney();
        }
        else
        {
            MDebug.LogError("[PayDaySummaryPanel] hit the continue button when the pay day summary was not on screen!");
        }
    }
}
