/*
 * Marks a UI object as a drop target. It finds an IDropDestination on the same object, asks it
 * whether a dragged item is accepted, forwards finished drops to it, and toggles dragHighlight
 * while DragSource hovers.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragDestination : MonoBehaviour 
{
	public GameObject dragHighlight;

	private IDropDestination myDropSite;
	
	void Awake()
	{
		highlighted(false);
		myDropSite = GetComponent(typeof(IDropDestination)) as IDropDestination;
	}

	public bool canDrop(IDraggable dropSource)
	{
		if (myDropSite == null)
		{
			return false;
		}

		return myDropSite.canAccept(dropSource);
	}

	/// <summary>
	/// DragSource calls this only on a destination that passed canDrop, so an IDropDestination is
	/// present here.
	/// </summary>
	public void dragDidEnd(IDraggable dropSource)
	{
		myDropSite.completeDrag(dropSource);
		highlighted(false);
	}

    public void highlighted(bool isOn)
    {
        dragHighlight.SetActive(isOn);
    }
}
