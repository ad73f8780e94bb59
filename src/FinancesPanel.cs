/*
 * Shows one week's finances: bank balance, money in and out, net cashflow, the three fixed income
 * lines and pooled lists of salaries, special income and special expenses. The first move-in
 * builds the buttons, picks out the week-navigation buttons by key and creates the three line-item
 * pools. Every move-in then shows the team's current week through ShowWeek, which re-reads that
 * week's record and refills all fields and lists. The "previous total" footer is worked back from
 * the team's current cash minus that week's net.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FinancesPanel : PanelBuilder
{
	public Text summaryMoneyIn;
	public Text summaryMoneyOut;
	public Text summaryCashflow;

	public Text bankAmount;

	public Text leagueIncome;
	public Text streamingIncome;
	public Text prizeIncome;

	public Text footerMoneyIn;
	public Text footerMoneyOut;

	public Text summaryHeader;

	public Text footerMoneyPreviousTotal;

	public GameObject nextWeekButton;
	public GameObject prevWeekButton;

	public LineItem salaryEntry;
	public LineItem specialIncomeEntry;
	public LineItem specialExpenseEntry;

	public GameObject incomeFiller;
	public GameObject expenseFiller;

	/// <summary>
	/// Created once on the first move-in from the templates above, then reset and refilled on every
	/// ShowWeek.
	/// </summary>
	private TypedObjectPool<LineItem> salaryEntries;
	private TypedObjectPool<LineItem> specialIncomeEntries;
	private TypedObjectPool<LineItem> specialExpensesEntries;

	public Color alternateRowColour;
	public Color alternateRowTextColour;
	public Color incomeColour;
	public Color expensesColour;
	public Color defaultGreyColour;

	/// <summary>
	/// Holds the week being displayed, which ShowNextWeek and ShowPrevWeek step from; it can differ
	/// from the team's current week.
	/// </summary>
	int currentWeek;
    bool hasSetupButtons = false;

	void panelWillMoveIn()
	{
		if(hasSetupButtons == false)
		{
			createButtons();

			// Looks up the navigation buttons by their ButtonKeyHolder keys "prevWeek" and
			// "nextWeek", replacing any references assigned in the inspector.
			for(int i = 0; i < builtButtons.Count; i++)
			{
				ButtonKeyHolder key = builtButtons[i].GetComponent<ButtonKeyHolder>();
				if(key.buttonKey == "prevWeek")
				{
					prevWeekButton = builtButtons[i].gameObject;
				}

				if(key.buttonKey == "nextWeek")
				{
					nextWeekButton = builtButtons[i].gameObject;
				}
			}

            // The initial pool sizes are 7 salary rows and 10 rows for each special list.
            salaryEntries = new TypedObjectPool<LineItem>(salaryEntry, 7);
			specialIncomeEntries = new TypedObjectPool<LineItem> (specialIncomeEntry, 10);
			specialExpensesEntries = new TypedObjectPool<LineItem> (specialExpenseEntry, 10);
			hasSetupButtons = true;
		}

		//Each time the finance's window appears there will be a new current week.
		currentWeek = TeamController.instance.currentWeek;
		ShowWeek(currentWeek);

        // PopulateList moves every shown row to the end of its parent. The fillers are therefore
        // moved last, after ShowWeek, so they sit below the rows; moving them first would put the
        // rows after them.
        incomeFiller.transform.SetAsLastSibling();
        expenseFiller.transform.SetAsLastSibling();
	}

	void ShowWeek(int week)
	{
		currentWeek = week;
		WeekRecords record = FinanceRecords.RecordsForWeek(week);

		// "C0" formats as currency with no decimals in the current culture.
		bankAmount.text = record.finalCash.ToString("C0");
		applyTextColour(bankAmount, record.finalCash);

		// The same string is written to both the summary and the footer labels.
		summaryMoneyIn.text = footerMoneyIn.text = "+ " + record.moneyIn.ToString("C0");
		summaryMoneyOut.text = footerMoneyOut.text = "- " + record.moneyOut.ToString("C0");
		footerMoneyPreviousTotal.text = previousWeeksTotal(record.moneyIn, record.moneyOut);
		applyTextColour(footerMoneyPreviousTotal, previousWeeksTotalInt(record.moneyIn, record.moneyOut), true);

		int profitLoss = record.moneyIn - record.moneyOut;
		// The sign is written separately and the magnitude is formatted from the absolute value,
		// so a loss shows one minus sign. For example, 500 in and 800 out gives -300, shown as "-
		// " followed by 300 in currency form.
		summaryCashflow.text = (profitLoss >= 0 ? "+ " : "- ") + Mathf.Abs(profitLoss).ToString("C0");

		// A zero amount gets no "+" prefix and, through defaultIsWhite, is coloured white rather
		// than grey.
		leagueIncome.text = (record.leagueIncome == 0 ? string.Empty : "+ ") + record.leagueIncome.ToString("C0");
		applyTextColour(leagueIncome, record.leagueIncome, true);

		streamingIncome.text = (record.streamingIncome == 0 ? string.Empty : "+ ") + record.streamingIncome.ToString("C0");
		applyTextColour(streamingIncome, record.streamingIncome, true);

		prizeIncome.text = (record.prizePurseIncome == 0 ? string.Empty : "+ ") + record.prizePurseIncome.ToString("C0");
		applyTextColour(prizeIncome, record.prizePurseIncome, true);
		
		nextWeekButton.SetActive(currentWeek < TeamController.instance.currentWeek);
		prevWeekButton.SetActive(currentWeek > 1);

        // Week navigation is disabled for now
        nextWeekButton.SetActive(false);
        prevWeekButton.SetActive(false);

		// "<1>" in the localized header is replaced with the displayed week number.
		summaryHeader.text = LocalizationController.stringForKey("label_weeksummary").Replace("<1>", currentWeek.ToString());

        PopulateList(salaryEntries, FinanceRecords.SalariesForWeek(week), true);
		PopulateList(specialIncomeEntries, FinanceRecords.SpecialIncomeForWeek(week));
		PopulateList(specialExpensesEntries, FinanceRecords.SpecialExpensesForWeek(week));
	}

	/// <summary>
	/// Positive values get the income colour and negative values the expenses colour. Zero gets
	/// white when defaultIsWhite is set, otherwise grey.
	/// </summary>
	void applyTextColour(Text textField, int value, bool defaultIsWhite = false)
	{
		if(value > 0)
		{
			textField.color = incomeColour;
		}
		else if(value < 0)
		{
			textField.color = expensesColour;
		}
		else if(defaultIsWhite == true)
		{
			textField.color = Color.white;
		}
		else
		{
			textField.color = defaultGreyColour;
		}
	}

	/// <summary>
	/// Resets the pool and always draws exactly 10 items. The first min(records.Count, 10) items
	/// are filled and shown, and the rest are hidden, so records past the tenth are not displayed.
	/// Rows at odd indices (1, 3, 5, ...) get the alternate text colour and, if they have an SVG
	/// image, the alternate background colour.
	/// </summary>
	void PopulateList(TypedObjectPool<LineItem> pool, List<FinanceRecord> records, bool isSalaryRecords = false)
	{
		// An empty salary list is only logged; the loop still runs and hides all 10 rows.
		if(isSalaryRecords == true && records.Count == 0)
		{
			MDebug.LogError(string.Format("[FinancePanel] Attempting to populate finance panel with empty salary records list for week [{0}]", currentWeek));
		}

		pool.reset();

        for(int i = 0; i < 10; i++)
        {
            int alternatingIndex = i % 2;

			LineItem pooledItem = pool.nextItem();

            if (i < records.Count)
            {
                if (alternatingIndex != 0)
                {
                    pooledItem.label.color = alternateRowTextColour;
                    SVGImporter.SVGImage image = pooledItem.GetComponent<SVGImporter.SVGImage>();
                    if (image != null)
                    {
                        image.color = alternateRowColour;
                    }
                }

                pooledItem.label.text = records[i].description.ToUpper();
                // Same sign-plus-magnitude form as the cashflow line; a zero change shows "+ "
                // followed by zero.
                pooledItem.data.text = (records[i].moneyChange >= 0 ? "+ " : "- ") + Mathf.Abs(records[i].moneyChange).ToString("C0");

                pooledItem.transform.SetAsLastSibling();
                pooledItem.gameObject.SetActive(true);
            }
            else
            {
                pooledItem.gameObject.SetActive(false);
            }
        }
    }

    public void ShowNextWeek()
    {
        ShowWeek(currentWeek + 1);
    }

    public void ShowPrevWeek()
    {
        ShowWeek(currentWeek - 1);
    }

    /// <summary>
    /// Works backwards from the team's current cash, not from the record's final cash. With cash
    /// 10,000, money in 3,000 and money out 1,000, the net is 2,000 and the previous total is
    /// 8,000, shown as "+ " followed by 8,000 in currency form. A total of exactly zero takes the
    /// "- " branch.
    /// </summary>
    public string previousWeeksTotal(int moneyIn, int moneyOut)
	{
		string totalEarned = string.Empty;
		int totalPreviously = 0;

		//latest cash count is already is included in the headers account number. Work out previous cashtotal
		int cashCounter = TeamController.instance.cash;
		//cummulative money coming in or out
		int profitLoss = moneyIn - moneyOut;
		//Previous total for the week.
		totalPreviously = cashCounter - profitLoss;

		if(totalPreviously > 0)
		{
			totalEarned = "+ " + totalPreviously.ToString("C0");
		} 
		else 
		{
			totalEarned = "- " + Mathf.Abs(totalPreviously).ToString("C0");
		}
		return totalEarned;
	}
	/// <summary>
	/// Gives the same figure as previousWeeksTotal, as a number, so ShowWeek can colour the footer
	/// by its sign.
	/// </summary>
	public int previousWeeksTotalInt(int moneyIn, int moneyOut)
	{
		int totalEarned = 0;
		int totalPreviously = 0;
		
		//latest cash count is already is included in the headers account number. Work out previous cashtotal
		int cashCounter = TeamController.instance.cash;
		//cummulative money coming in or out
		int profitLoss = moneyIn - moneyOut;
		//Previous total for the week.
		totalPreviously = cashCounter - profitLoss;
		totalEarned = totalPreviously;
		return totalEarned;
	}
}
