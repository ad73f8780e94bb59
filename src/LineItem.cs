/*
 * Holds the label and data text fields for one row.
 */
using UnityEngine;
using UnityEngine.UI;
public class LineItem : MonoBehaviour
{
    public Text label;
    public Text data;
}
