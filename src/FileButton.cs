using UnityEngine;
using UnityEngine.UI;

public class FileButton : MonoBehaviour
{
	public Text label;

	// Store the ID for later, for easier checking.
	// For files, this is the file name.
	// For directories, this is the directory name.
	string buttonID;

	// Sets the button title
	public void setLabel(string buttonName, bool isDirectory = false)
	{
		buttonID = buttonName;

		if (isDirectory)
		{
			label.text = buttonID + " >>";
		}
		else
		{
			label.text = buttonID;
		}
	}

	// Propogate events to the file manager panel
	public void buttonWasPressed()
	{
		// Goes up the hierarchy, so the receiving panel must be an ancestor of this button.
		SendMessageUpwards ("fileButtonWasPressed", buttonID);
	}
}
