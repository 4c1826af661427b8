/*
 * Dragging horizontally spins the car about the world up axis: the drag handlers store pointer
 * positions and Update applies the change each frame. After release, the car keeps a constant idle
 * spin plus a momentum term that decays by speedDamp each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateCarButton : BaseUIButtonScript, IBeginDragHandler, IDragHandler, IEndDragHandler {
	
	private bool isPressed;
	private Vector2 currentTouch, touchPosition;
	public Transform carTransform;
	private float speed;
	public float sensitivity = 0.1f;
	public float speedDefault = 0.6f;
	[Range(0f, 1f)]
	public float speedDamp = 0.96f;
	public float speedMultiply = 0.03f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		speed *= speedDamp;
		if(isPressed) {
			carTransform.Rotate(Vector3.up, -sensitivity * (currentTouch.x - touchPosition.x));
			speed += (currentTouch.x - touchPosition.x);
			touchPosition = currentTouch;
		} else {
			// When speed has decayed to near zero, the car turns -speedDefault degrees per frame,
			// for example -0.6.
			carTransform.Rotate(Vector3.up, -speedDefault - speed * speedMultiply);
		}
	}

	public void OnBeginDrag(PointerEventData eventData) {
		isPressed = true;
		touchPosition = currentTouch = eventData.position;
	}
	
	public void OnDrag(PointerEventData eventData) {
		currentTouch = eventData.position;
	}
	
	public void OnEndDrag(PointerEventData eventData) {
		isPressed = false;
	}
}
