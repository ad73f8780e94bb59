/*
 * Passes pointer press and release on this UI object to two optional callbacks, so a caller can
 * react when a hold starts and when it ends.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PressAndHoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Action onPressDownAction;
	public Action onPressUpAction;

	public void OnPointerDown(PointerEventData eventData)
	{
		if(onPressDownAction != null)
			onPressDownAction();

	}
	public void OnPointerUp(PointerEventData eventData)
	{

		if(onPressUpAction != null)
			onPressUpAction();
	}
}
