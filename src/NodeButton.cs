/*
 * Only exposes a Text label field, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class NodeButton : MonoBehaviour
{
    public Text label;
}
