using System;
using System.Collections.Generic;

/// <summary>
/// The stat weights that score an athlete for one lane or one champion class.
/// </summary>
[Serializable]
public class PointsHolder {

	public List<PointsModifer> modifiers = new List<PointsModifer>();
}
