/*
 * Tracks whether the button is being held. Pointer down sets isPressed and pointer up clears it,
 * and enabling or disabling also resets it to false.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class IsPressedButton : BaseUIButtonScript {

	internal bool isPressed;

	void OnEnable()
	{
		isPressed = false;
	}
	void OnDisable()
	{
		isPressed = false;
	}
	
	public override void OnPointerDown(PointerEventData eventData)
	{
		if(enabled)
		{
			isPressed=true;
		}
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		if(enabled)
		{
			isPressed=false;
		}
	}
}
