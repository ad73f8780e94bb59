/*
 * Runs a drag of a UI element through Unity's drag events. OnBeginDrag asks the IDraggable on this
 * object whether it may start and takes the icon that the IDraggable supplies. OnDrag moves the
 * icon under the pointer and picks a DragDestination from a raycast. OnEndDrag destroys the icon
 * and then either cancels or completes the drop on both sides; isDragging, set at the start, gates
 * the last two events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DragSource : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler 
{
	private GameObject dragIcon;
	private DragDestination destination;
	private IDraggable myDraggable;
	private bool isDragging;
	
	public void OnBeginDrag(PointerEventData eventData) 
	{
		MDebug.LogGreen("[Dragging] BEGIN DRAG! " + name);

		myDraggable = GetComponent(typeof(IDraggable)) as IDraggable;
		isDragging = myDraggable.canBeginDrag();

		if (isDragging)
		{
			MDebug.LogGreen("[Dragging] We can drag! " + name);

			dragIcon = myDraggable.dragWillBegin();
			// The icon is moved under MenuController's object and starts at the pointer's screen
			// position.
			dragIcon.transform.SetParent(MenuController.instance.gameObject.transform);
			dragIcon.transform.position = eventData.position;
		}
	}

	public void OnDrag(PointerEventData eventData) 
    {
    	if (!isDragging)
    	{
    		return;
    	}

     	MDebug.LogGreen("[Dragging] Updating our dragging! " + name);

        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(eventData, results);

        bool overDestination = false;
        for (int i = 0; i < results.Count; i++)
        {
			// Every DragDestination under the pointer is offered in raycast order, so the last one
			// decides; a later destination that refuses clears the selection.
			DragDestination foundDestination = results[i].gameObject.GetComponent<DragDestination>();

			if (foundDestination != null)
			{
				MDebug.LogSeaFoam("FOUND ONE! " + foundDestination.name);
				changeDestination(foundDestination);
				overDestination = true;
			}
		}

		// Off every destination, nothing stays selected.
		if (!overDestination)
		{
			changeDestination(null);
		}

	    Vector2 touchPos;
	    // Converts the screen point into the local space of the icon's parent, using the UI
	    // camera, then sets the icon's anchoredPosition to it.
	    RectTransformUtility.ScreenPointToLocalPointInRectangle(dragIcon.transform.parent as RectTransform, eventData.position, MenuController.instance.getUICamera(), out touchPos);
	    dragIcon.GetComponent<RectTransform>().anchoredPosition = touchPos;
    }

	/// <summary>
	/// Unhighlights the old destination and keeps the new one only if it accepts the current
	/// draggable; otherwise nothing is selected. Passing the current destination again does
	/// nothing.
	/// </summary>
	public void changeDestination(DragDestination newDestination)
	{
		if (newDestination == destination)
		{
			return;
		}

		if (destination != null)
		{
			destination.highlighted(false);
		}

		if (newDestination != null && newDestination.canDrop(myDraggable))
		{
			destination = newDestination;
			destination.highlighted(true);
		}
		else 
		{
			destination = null;
        }
    }

	public void OnEndDrag(PointerEventData eventData)
    {
    	if (!isDragging)
    	{
    		return;
    	}

        Destroy(dragIcon);

		// A completed drop notifies the destination first and the draggable second.
		if (destination == null)
		{
			myDraggable.dragDidCancel(); 
		}
		else 
		{
			destination.dragDidEnd(myDraggable);
			myDraggable.dragDidComplete();
		}
		// The next drag chooses its own destination.
		destination = null;
    }

	/// <summary>
	/// Starts a drag the same way as OnBeginDrag, but from a world position that Camera.main
	/// converts to screen space.
	/// </summary>
	public void OnTesterBeginDrag(Vector3 pointerPos) 
	{
		Vector2 newPos = Camera.main.WorldToScreenPoint(pointerPos);

		MDebug.LogGreen("BEGIN DRAG! " + name);

		myDraggable = GetComponent(typeof(IDraggable)) as IDraggable;
		isDragging = myDraggable.canBeginDrag();

		if (isDragging)
		{
			MDebug.LogGreen("[Dragging] We can drag! " + name);

			dragIcon = myDraggable.dragWillBegin();
			dragIcon.transform.SetParent(MenuController.instance.gameObject.transform);
			dragIcon.transform.position = newPos;
		}
	}
}
