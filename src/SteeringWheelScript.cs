/*
 * A steering wheel turned by dragging. While it is pressed, Update turns the wheel to follow the
 * pointer's angle around its center, limited to ±180 degrees. After release, the angle decays
 * toward zero by dampSpeed each frame. value reports the turn as -1..1 only while pressed, and 0
 * otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SteeringWheelScript : BaseUIButtonScript, IBeginDragHandler, IDragHandler, IEndDragHandler {
	
	private const float MAX_ROTATION = 180; 
	
	internal bool isPressed;
	private float angleDelta, zRotValue;
	private Vector2 currentTouch;
	public float dampSpeed = 0.88f;
	
	public float value {
		// For example, zRotValue 90 gives -0.5, so a negative rotation reads as positive.
		get { return isPressed ? -zRotValue / MAX_ROTATION : 0; }
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void OnEnable() {
		isPressed = false;
	}
	
	void OnDisable() {
		isPressed = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (isPressed) {
			zRotValue = zRotValue + Utils.ShortAngleDifDeg(angleDelta + CurrentTouchAngle, zRotValue);
			if (zRotValue < -MAX_ROTATION) {
				// At a limit, the pointer offset is re-based on the wheel's current angle, so
				// travel past the stop is not counted.
				angleDelta = transform.eulerAngles.z - CurrentTouchAngle;
				zRotValue = -MAX_ROTATION;
			} else if (zRotValue > MAX_ROTATION) {
				angleDelta = transform.eulerAngles.z - CurrentTouchAngle;
				zRotValue = MAX_ROTATION;
			}
		} else {
			zRotValue *= dampSpeed;
		}

		// When the parent is mirrored in X, the angle is mirrored too.
		transform.setEulerZ(transform.parent.lossyScale.x < 0 ? 360 - zRotValue : zRotValue);
	}
	
	private float CurrentTouchAngle {
		get{	
			return 360 / (2 * Mathf.PI) * Mathf.Atan2(transform.position.y - currentTouch.y, transform.position.x - currentTouch.x);
		}
	}
	
	public void OnBeginDrag(PointerEventData eventData) {
		isPressed = true;
		currentTouch = eventData.position;

		angleDelta = transform.eulerAngles.z - CurrentTouchAngle;
	}
	
	public void OnDrag(PointerEventData eventData) {
		currentTouch = eventData.position;
	}
	
	public void OnEndDrag(PointerEventData eventData) {
		isPressed = false;
	}
}
