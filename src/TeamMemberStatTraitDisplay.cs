/*
 * Declares an empty component class with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class TeamMemberStatTraitDisplay : MonoBehaviour
{
}
