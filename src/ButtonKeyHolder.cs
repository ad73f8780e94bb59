using UnityEngine;

/// <summary>
/// Marks a built button with the key of its definition.
/// </summary>
public class ButtonKeyHolder : MonoBehaviour {

	public string buttonKey;
}
