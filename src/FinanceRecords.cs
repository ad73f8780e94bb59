/*
 * Keeps a weekly finance ledger in static lists: one WeekRecords of totals per week, plus itemized
 * specials and salaries tagged with a week number. Load reads three GameStateLists, each holding a
 * count followed by fixed-order fields, and Save writes them back in the same order, so the two
 * must change together. Every recording method first calls CheckCurrentWeek, which pads weeks up
 * to TeamController's current week, so the last entry is the week being recorded. Save returns
 * early until Load has created the state lists.
 */
using System.Collections.Generic;

/// <summary>
/// week is 1-based and equals weeks.Count at the time the record is added.
/// </summary>
public class FinanceRecord
{
    public string description;
    public int moneyChange;
    public int week;
}

/// <summary>
/// finalCash is the team's cash captured at the most recent recording in that week, or when the
/// week was padded in.
/// </summary>
public class WeekRecords
{
    public int leagueIncome;
    public int streamingIncome;
    public int prizePurseIncome;
    public int finalCash;
    public int moneyIn;
    public int moneyOut;
}

public static class FinanceRecords
{
    /// <summary>
    /// weeks[i] holds week i + 1. RecordsForWeek and AddOrAccumulateItem both rely on this offset.
    /// </summary>
    private static List<WeekRecords> weeks = new List<WeekRecords>() { };
    private static List<FinanceRecord> specials = new List<FinanceRecord>() { };
    private static List<FinanceRecord> salaries = new List<FinanceRecord>() { };

    static GameStateList weekStateList;
    static GameStateList specialsStateList;
    static GameStateList salariesStateList;

    public static void Load()
    {
        weeks.Clear();
        weekStateList = new GameStateList("weekRecords",false);
        // Each list begins with its entry count, and fields are then read in exactly the order
        // Save pushes them.
        var count = weekStateList.nextInt(0);
        for (int index = 0; index < count; index++)
        {
            weeks.Add(new WeekRecords()
            {
                leagueIncome = weekStateList.nextInt(0),
                streamingIncome = weekStateList.nextInt(0),
                prizePurseIncome = weekStateList.nextInt(0),
                finalCash = weekStateList.nextInt(0),
                moneyIn = weekStateList.nextInt(0),
                moneyOut = weekStateList.nextInt(0),
            });
        }
        specials.Clear();
        specialsStateList = new GameStateList("specialsRecords", false);
        count = specialsStateList.nextInt(0);
        for (int index = 0; index < count; index++)
        {
            // The specials and salaries layout is week, description, moneyChange, which differs
            // from the class field order; Save pushes the same sequence.
            specials.Add(new FinanceRecord()
            {
                week = specialsStateList.nextInt(0),
                description = specialsStateList.nextString(),
                moneyChange = specialsStateList.nextInt(0),
            });
        }
        salaries.Clear();
        salariesStateList = new GameStateList("salariesRecords", false);
        count = salariesStateList.nextInt(0);
        for (int index = 0; index < count; index++)
        {
            salaries.Add(new FinanceRecord()
            {
                week = salariesStateList.nextInt(0),
                description = salariesStateList.nextString(),
                moneyChange = salariesStateList.nextInt(0),
            });
        }
    }

    public static void Save()
    {
        // Only weekStateList is checked. All three lists are created together in Load, so if Load
        // has not run, none of them exists.
        if (weekStateList == null) return;
        var count = weeks.Count;
        weekStateList.reset();
        weekStateList.pushState(count);
        for (int index = 0; index < count; index++)
        {
            weekStateList.pushState(weeks[index].leagueIncome);
            weekStateList.pushState(weeks[index].streamingIncome);
            weekStateList.pushState(weeks[index].prizePurseIncome);
            weekStateList.pushState(weeks[index].finalCash);
            weekStateList.pushState(weeks[index].moneyIn);
            weekStateList.pushState(weeks[index].moneyOut);
        }
        weekStateList.save();
        count = specials.Count;
        specialsStateList.reset();
        specialsStateList.pushState(count);
        for (int index = 0; index < count; index++)
        {
            specialsStateList.pushState(specials[index].week);
            specialsStateList.pushState(specials[index].description);
            specialsStateList.pushState(specials[index].moneyChange);
        }
        specialsStateList.save();
        count = salaries.Count;
        salariesStateList.reset();
        salariesStateList.pushState(count);
        for (int index = 0; index < count; index++)
        {
            salariesStateList.pushState(salaries[index].week);
            salariesStateList.pushState(salaries[index].description);
            salariesStateList.pushState(salaries[index].moneyChange);
        }
        salariesStateList.save();
    }

    /// <summary>
    /// Pads to the current week first, so asking for the current week always yields a record. week
    /// is 1-based; for example, week 3 returns weeks[2]. Values below 1 or past the padded count
    /// return null.
    /// </summary>
    public static WeekRecords RecordsForWeek(int week)
    {
        CheckCurrentWeek();
        if (week < 1 || week > weeks.Count) return null;
        return weeks[week - 1];
    }

    public static List<FinanceRecord> SalariesForWeek(int week)
    {
        var theRecords = new List<FinanceRecord>();
        foreach (FinanceRecord record in salaries)
        {
            if (record.week != week) continue;
            theRecords.Add(record);
        }
        return theRecords;
    }

    public static List<FinanceRecord> SpecialIncomeForWeek(int week)
    {
        var theRecords = new List<FinanceRecord>();
        foreach (FinanceRecord record in specials)
        {
            if (record.week != week) continue;
            // A special with a moneyChange of zero appears in neither the income list nor the
            // expenses list.
            if (record.moneyChange <= 0) continue;
            theRecords.Add(record);
        }
        return theRecords;
    }

    public static List<FinanceRecord> SpecialExpensesForWeek(int week)
    {
        var theRecords = new List<FinanceRecord>();
        foreach (FinanceRecord record in specials)
        {
            if (record.week != week) continue;
            if (record.moneyChange >= 0) continue;
            theRecords.Add(record);
        }
        return theRecords;
    }

    /// <summary>
    /// Adds one empty week per missing week and sets its finalCash to the current cash. Nothing
    /// happens when the current week is at or below the count.
    /// </summary>
    private static void CheckCurrentWeek()
    {
        while (TeamController.instance.currentWeek > weeks.Count)
        {
            weeks.Add(new WeekRecords());
            weeks[weeks.Count - 1].finalCash = TeamController.instance.cash;
        }
    }

    /// <summary>
    /// Walks backward only while records belong to the current week, which assumes records are
    /// appended in week order. A matching description adds to the existing amount; for example, two
    /// payments of 100 to the same name in week 4 leave one record of -200.
    /// </summary>
    private static void AddOrAccumulateItem(List<FinanceRecord> records, string description, int moneyChange)
    {
        //look at only records for this week
        for (int index = records.Count - 1; index >= 0 && records[index].week == weeks.Count; index--)
        {
            if (records[index].description != description) continue;
            records[index].moneyChange += moneyChange;
            return;
        }
        //only if we have not found it - new item
        records.Add(new FinanceRecord()
        {
            week = weeks.Count,
            description = description,
            moneyChange = moneyChange,
        });
    }

    public static void RecordSalaryPayment(Athlete athlete)
    {
        CheckCurrentWeek();
        // The salary record stores a negative amount, while the week's moneyOut grows by the
        // positive salary.
        AddOrAccumulateItem(salaries, athlete.conjurerName, -athlete.salary);
        var week = weeks[weeks.Count - 1];
        week.moneyOut += athlete.salary;
        week.finalCash = TeamController.instance.cash;
    }

    public static void RecordSpecial(string description, int moneyChange)
    {
        CheckCurrentWeek();
        AddOrAccumulateItem(specials, description, moneyChange);
        var week = weeks[weeks.Count - 1];
        // A moneyChange of zero takes the else branch and adds 0 to moneyOut.
        if (moneyChange > 0)
        {
            week.moneyIn += moneyChange;
        }
        else
        {
            week.moneyOut += -moneyChange;
        }
        week.finalCash = TeamController.instance.cash;
    }

    /// <summary>
    /// RecordIncome takes its parameters in the order prize purse, streaming, league, so each
    /// wrapper puts its amount in a different position.
    /// </summary>
    public static void RecordLeagueIncome(int amount)
    {
        RecordIncome(0, 0, amount);
    }

    public static void RecordStreamingIncome(int amount)
    {
        RecordIncome(0, amount, 0);
    }

    public static void RecordPrizePurseIncome(int amount)
    {
        RecordIncome(amount, 0, 0);
    }

    /// <summary>
    /// moneyIn takes the sum of all three amounts, and each amount is also added to its own field.
    /// </summary>
    static void RecordIncome(int prizePurseAmount, int streamingAmount, int leagueAmount)
    {
        CheckCurrentWeek();
        var week = weeks[weeks.Count - 1];
        week.moneyIn += prizePurseAmount + streamingAmount + leagueAmount;
        week.prizePurseIncome += prizePurseAmount;
        week.streamingIncome += streamingAmount;
        week.leagueIncome += leagueAmount;
        week.finalCash = TeamController.instance.cash;
    }
}
