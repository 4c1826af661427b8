/*
 * A rotary knob turned by dragging around knobObject. It holds an angle between 0 and ±360
 * degrees, negative when cwRotation is set. value maps that angle to 0..1 and can also be set,
 * with clamping; Awake applies startValue unless a value was already assigned. Each frame the knob
 * is rotated to the stored angle, and an optional filled circularBar shows value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UICustomKnob : BaseUIButtonScript, IBeginDragHandler, IDragHandler, IEndDragHandler {
	
	private const float MAX_ROTATION = 360; 
	
	private bool isPressed;
	private float angleDelta, zRotValue;
	private Vector2 currentTouch;
	public bool cwRotation = true;
	[Range(0f, 1f)]
	public float startValue = 0;
	private bool isValueAlreadySet = false;
	private float lowLimit, upLimit;

	public float value {
		// For example, clockwise with upLimit -360, a zRotValue of -90 gives (-90-0)/(-360) =
		// 0.25.
		get { return (zRotValue - lowLimit) / (upLimit - lowLimit); }
		set { 
			isValueAlreadySet = true;
			zRotValue = lowLimit + (upLimit - lowLimit) * Mathf.Clamp01(value);
		}
	}
	
	public Transform knobObject;
	public Image circularBar;

	void Awake() {
		lowLimit = 0;
		// A positive Z rotation in Unity turns counter-clockwise, so the clockwise upper limit is
		// negative.
		upLimit = cwRotation ? -MAX_ROTATION : MAX_ROTATION;
		if (!isValueAlreadySet)
			value = startValue;
		if (circularBar != null) {
			circularBar.type = Image.Type.Filled;
			circularBar.fillClockwise = cwRotation;
		}
	}

	void Update () {
		if (isPressed) {
			zRotValue = zRotValue + Utils.ShortAngleDifDeg(angleDelta + CurrentTouchAngle, zRotValue);
			// The lower and upper tests swap with direction, because clockwise limits run from 0
			// down to -360.
			if ((zRotValue < lowLimit && !cwRotation) || (zRotValue > lowLimit && cwRotation)){
				angleDelta = knobObject.eulerAngles.z - CurrentTouchAngle;
				zRotValue = lowLimit;
			} else if ((zRotValue > upLimit && !cwRotation) || (zRotValue < upLimit && cwRotation)) {
				angleDelta = knobObject.eulerAngles.z - CurrentTouchAngle;				
				zRotValue = upLimit;
			}
		}
		knobObject.eulerAngles = new Vector3(knobObject.eulerAngles.x, knobObject.eulerAngles.y, zRotValue);
		if (circularBar != null) {			
			circularBar.fillAmount = value;
		}
	}
	
	private float CurrentTouchAngle {
		get{			
			return 360 / (2 * Mathf.PI) * Mathf.Atan2(knobObject.position.y - currentTouch.y, knobObject.position.x - currentTouch.x);
		}
	}
	
	public void OnBeginDrag(PointerEventData eventData) {
		isPressed = true;
		currentTouch = eventData.position;
		angleDelta = knobObject.eulerAngles.z - CurrentTouchAngle;
	}
	
	public void OnDrag(PointerEventData eventData) {
		currentTouch = eventData.position;
	}
	
	public void OnEndDrag(PointerEventData eventData) {
		isPressed = false;
	}
}
