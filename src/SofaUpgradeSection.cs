/*
 * An UpgradeSection that adds only a private list of seating transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class SofaUpgradeSection : UpgradeSection
{
    private List<Transform> athleteSeatingPositions;
}
