/*
 * Fills the payday breakdown panel for the current week: a bank-balance header, a revenue column
 * and an expense column. Each row shows a category's whole-number share of the week's money in or
 * money out. setupLastWeekFinances is the entry point. It caches the week number and its
 * WeekRecords in fields that the two column updaters then read, so those updaters must not run
 * before it. Shares are floored, then the leftover points are added to one row so the column can
 * reach 100.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PayDayFinances : MonoBehaviour
{
    [Header("Header")]
    public Text totalInBank;

    [Header("Revenue")]
    public PayDayItemLabel leagueRevenue;
    public PayDayItemLabel prizeMoneyRevenue;
    public PayDayItemLabel streamingRevenue;
    public PayDayItemLabel eventsRevenue;

    [Header("Expenses")]
    public PayDayItemLabel salaryExpense;
    public PayDayItemLabel eventsExpense;

    /// <summary>
    /// Set by setupLastWeekFinances and read by both column updaters; weekEnding is also the key
    /// for the per-week record lists.
    /// </summary>
    private WeekRecords weeksRecords;
    private int weekEnding;


    public void setupLastWeekFinances ()
    {
        // The localized text carries an AAA placeholder, replaced by the team's cash formatted as
        // currency with no decimals under the current culture.
        string addedMoney = LocalizationController.stringForKey("label_payday_moneyInBank").Replace("AAA", TeamController.instance.cash.ToString("C0"));

        totalInBank.text = addedMoney;

        weekEnding = TeamController.instance.currentWeek;

        weeksRecords = FinanceRecords.RecordsForWeek(weekEnding);

        updateRevenueColumn();
        updateExpensesColumn();
    }


    void updateRevenueColumn () 
    {
        int leagueIncome = weeksRecords.leagueIncome;
        int prizeIncome = weeksRecords.prizePurseIncome;
        int streamingIncome = weeksRecords.streamingIncome;
        // Special income is summed from individual records rather than read from a WeekRecords
        // field, and comes back as an absolute value.
        int specialIncome = getTotalForFinanceRecords(FinanceRecords.SpecialIncomeForWeek(weekEnding));

        int revenueTotal = leagueIncome + prizeIncome + streamingIncome + specialIncome;

        // With nothing earned, all four rows are hidden and no percentages are computed.
        if (revenueTotal <= 0)
        {
            leagueRevenue.gameObject.SetActive(false);
            prizeMoneyRevenue.gameObject.SetActive(false);
            streamingRevenue.gameObject.SetActive(false);
            eventsRevenue.gameObject.SetActive(false);
            return;
        }
        
        // Each share is taken of the week's recorded moneyIn and floored, e.g. 100 each of league,
        // prize and streaming out of 300 gives 33, 33, 33 and 0.
        int leaguePercent = getPercentCalculation(leagueIncome, weeksRecords.moneyIn);
        int prizeMoneyPercent = getPercentCalculation(prizeIncome, weeksRecords.moneyIn);
        int streamingPercent = getPercentCalculation(streamingIncome, weeksRecords.moneyIn);
        int specialPercent = getPercentCalculation(specialIncome, weeksRecords.moneyIn);

        int totalPercent = leaguePercent + prizeMoneyPercent + streamingPercent + specialPercent;

        // Flooring usually leaves the total short: 33+33+33+0 is 99, so diff is 1, and since 33 >
        // 1 league becomes 34. The first row in league, prize, streaming, special order whose
        // share exceeds the difference takes it. If none does, an error is logged and the shares
        // are shown as they are.
        if (totalPercent != 100)
        {
            int diffInPercent = 100 - totalPercent;

            if (leaguePercent > diffInPercent)
            {
                leaguePercent += diffInPercent;
            } 
            else if (prizeMoneyPercent > diffInPercent)
            {
                prizeMoneyPercent += diffInPercent;
            }
            else if (streamingPercent > diffInPercent)
            {
                streamingPercent += diffInPercent;
            }
            else if (specialPercent > diffInPercent)
            {
                specialPercent += diffInPercent;
            }
            else
            {
                MDebug.LogError($"[PayDayFinances] no revenue percentage big enough to offset the diff {diffInPercent}");
            }
        }

        leagueRevenue.gameObject.SetActive(true);
        leagueRevenue.updateLabel(leaguePercent, "label_payday_league");

        prizeMoneyRevenue.gameObject.SetActive(true);
        prizeMoneyRevenue.updateLabel(prizeMoneyPercent, "label_payday_prizemoney");

        streamingRevenue.gameObject.SetActive(true);
        streamingRevenue.updateLabel(streamingPercent, "label_payday_streaming");

        eventsRevenue.gameObject.SetActive(true);
        eventsRevenue.updateLabel(specialPercent, "label_payday_events");
    }


    void updateExpensesColumn()
    {
        int salariesTotal = getTotalForFinanceRecords(FinanceRecords.SalariesForWeek(weekEnding));
        salariesTotal = Mathf.Abs(salariesTotal);
        int eventsTotal = getTotalForFinanceRecords(FinanceRecords.SpecialExpensesForWeek(weekEnding));
        eventsTotal = Mathf.Abs(eventsTotal);

        int expenseTotal = salariesTotal + eventsTotal;

        if (expenseTotal <= 0)
        {
            salaryExpense.gameObject.SetActive(false);
            eventsExpense.gameObject.SetActive(false);
            return;
        }

        // A mismatch with the recorded moneyOut is only logged; the shares below are still taken
        // of moneyOut.
        if (salariesTotal + eventsTotal != weeksRecords.moneyOut)
        {
            MDebug.LogError($"[PayDayFinances] mismatch costs for week salariesTotal:{salariesTotal} eventsCostTotal:{eventsTotal} and moneyOut:{weeksRecords.moneyOut} total");
        }

        int salaryPercent = getPercentCalculation(salariesTotal, weeksRecords.moneyOut);
        int eventsPercent = getPercentCalculation(eventsTotal, weeksRecords.moneyOut);

        int totalPercent = salaryPercent + eventsPercent;

        // Same correction as revenue: salaries 200 and events 100 of 300 floor to 66 and 33, and
        // the missing 1 goes to salary, giving 67.
        if (totalPercent != 100)
        {
            int diffInPercent = 100 - totalPercent;

            if (salaryPercent > diffInPercent)
            {
                salaryPercent += diffInPercent;
            }
            else if (eventsPercent > diffInPercent)
            {
                eventsPercent += diffInPercent;
            }
            else
            {
                MDebug.LogError($"[PayDayFinances] no expenses percentage big enough to offset the diff {diffInPercent}");
            }
        }

        salaryExpense.gameObject.SetActive(true);
        salaryExpense.updateLabel(salaryPercent, "label_payday_salary");

        eventsExpense.gameObject.SetActive(true);
        eventsExpense.updateLabel(eventsPercent, "label_payday_events");
    }


    /// <summary>
    /// Sums moneyChange over the records and returns the magnitude, so outgoing changes of -300 and
    /// -200 give 500, and an empty list gives 0. PayDaySummaryPanel also uses it for its salary
    /// line.
    /// </summary>
    public int getTotalForFinanceRecords (List<FinanceRecord> records)
    {
        int total = 0;

        for (int i = 0; i < records.Count; i++)
        {
            total += records[i].moneyChange;
        }

        return Mathf.Abs(total);
    }


    /// <summary>
    /// Floors rather than rounds, so 2 of 3 gives 66, which is why the column updaters redistribute
    /// the remainder.
    /// </summary>
    int getPercentCalculation (float amount, float moneyTotal)
    {
        return Mathf.FloorToInt(100 * (amount / moneyTotal));
    }
}
