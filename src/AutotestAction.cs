using System;

/// <summary>
/// One thing an autotest task can do, with the label it is logged under.
/// </summary>
public class AutotestAction {

	public string label;
	public Action action;

	public AutotestAction(string label, Action action) {
		this.label = label;
		this.action = action;
	}
}
