/*
 * Dragging orbits a camera around a target: horizontal drag turns the target about its Y axis,
 * vertical drag raises or lowers the camera within targetYLimit, and the camera then re-aims at
 * the target. The drag handlers only record pointer positions, and Update uses the change each
 * frame. After release, the momentum built up during the drag decays by speedDamp every frame. A
 * slow default spin continues in the last drag direction, plus a gentle vertical bob.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateCameraButton : BaseUIButtonScript, IBeginDragHandler, IDragHandler, IEndDragHandler {
	
	internal bool isPressed;
	private Vector2 touchPosition, currentTouch;
	private float speedX, speedY;
	private float directionSpin = 1;
	public Transform targetTransform, cameraTransform;
	public Vector2 sensitivity = new Vector2(0.08f, 0.005f), targetYLimit;
	public float speedDefault = 0.1f;
	[Range(0f, 1f)]
	public float speedDamp = 0.96f;
	public float speedMultiply = 0.03f;
	public Vector2 defaultSpeed = new Vector2(0.1f, 0.002f);

	private float mTime;

	// Use this for initialization
	void Start () {
		cameraTransform.LookAt (targetTransform.position);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		isPressed = true;
		touchPosition = eventData.position;
	}

	public void OnDrag(PointerEventData eventData) {
		currentTouch = eventData.position;
	}

	public void OnEndDrag(PointerEventData eventData) {
		isPressed = false;
	}

	// Update is called once per frame
	void Update () {
		mTime += 0.01f;
		speedX *= speedDamp;
		speedY *= speedDamp;
		if(isPressed) {
			move(sensitivity.x * (currentTouch.x - touchPosition.x), sensitivity.y * (currentTouch.y - touchPosition.y));
			// speedX adds up absolute horizontal travel, so the spin direction comes only from
			// directionSpin.
			speedX += Mathf.Abs(currentTouch.x - touchPosition.x);
			speedY += currentTouch.y - touchPosition.y;
			// The 0.1 threshold keeps a nearly still finger from flipping the idle spin direction.
			if(Mathf.Abs(currentTouch.x - touchPosition.x) > 0.1f) directionSpin = Mathf.Sign(currentTouch.x - touchPosition.x);
			touchPosition = currentTouch;
		} else {
			move((defaultSpeed.x + sensitivity.x * speedX * speedMultiply) * directionSpin, defaultSpeed.y * Mathf.Sin(mTime * 0.4f) * Mathf.Cos(mTime * 0.3f + 1f) + sensitivity.y * speedY * speedMultiply);
		}
	}

	public void move(float dX, float dY) {
		targetTransform.transform.shiftEulerY(dX);
		cameraTransform.transform.shiftPositionY(-dY);
		cameraTransform.transform.localPosition = new Vector3(cameraTransform.transform.localPosition.x, Mathf.Clamp(cameraTransform.transform.localPosition.y, targetYLimit.x, targetYLimit.y), cameraTransform.transform.localPosition.z);
		cameraTransform.LookAt(targetTransform.transform.position);
	}
}
