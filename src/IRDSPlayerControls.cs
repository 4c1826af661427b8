using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Expects a Rigidbody and an IRDSCarControllInput on the same GameObject, plus an IRDSDrivetrain
/// for the gear shifter and the slip-based brake ramps; Start fetches all of them with
/// GetComponent.
/// </summary>
public class IRDSPlayerControls : MonoBehaviour {

	
	/// <summary>
	/// Selects which reader Update runs. External, like any frame with a zero timeScale, skips
	/// reading entirely, and Old_Previus_Version chooses between the key reader and the axis reader
	/// by carInputs.controllerInputDigital.
	/// </summary>
	public enum ControlType {Old_Previus_Version, Analogue, Keyboard, Mobile, External};
	/// <summary>
	/// Chooses how a mobile layout steers: the two Accelerometer values filter device tilt on that
	/// axis, TouchSteering uses horizontal drag inside a screen sector, and ButtonsSteering uses
	/// the left and right buttons, which are only created for that type.
	/// </summary>
	public enum MobileType {AccelerometerX,AccelerometerY,TouchSteering,ButtonsSteering};
	/// <summary>
	/// Type tag stored with each custom button in its parameterType field.
	/// </summary>
	public enum ParameterType {Float,Int,String,GameObject,Vector3,Vector2,Vector4};
	
	/// <summary>
	/// Seconds added to steerReleaseTime per unit of body speed, so the return toward centre slows
	/// as speed rises; it defaults to zero, unlike the other steering times.
	/// </summary>
	public float veloSteerReleaseTime;
	/// <summary>
	/// Receives every computed input. It is fetched in Start and read by InitializeInputs, so it
	/// must be assigned before that call.
	/// </summary>
	private IRDSCarControllInput carInputs;
	/// <summary>
	/// Holds the input state that persists across frames; the readers add Time.deltaTime-scaled
	/// steps to these values each frame rather than recomputing them.
	/// </summary>
	public struct car {          
		private float brake;
		private float throttle; 
		private float throttleInput;
		private float throttleInput1;
		private float brakeInput;
		private float steering;
		private float handbrake;
		private int brakeLightIndex;
		private float lastShiftTime;

		public float Brake{get{return brake;}set{brake = value;}}
		public float Throttle{get{return throttle;}set{throttle = value;}}
		public float ThrottleInput{get{return throttleInput;}set{throttleInput = value;}}
		public float ThrottleInput1{get{return throttleInput1;}set{throttleInput1 = value;}}
		public float BrakeInput{get{return brakeInput;}set{brakeInput = value;}}
		public float Steering{get{return steering;}set{steering = value;}}
		public float Handbrake{get{return handbrake;}set{handbrake = value;}}
		public float LastShiftTime{get{return lastShiftTime;}set{lastShiftTime = value;}}

	}
	
	/// <summary>
	/// A mutable struct stored in a field, so statements such as Car.Brake = 0 change this instance
	/// in place; going through a property or a local copy would change only the copy.
	/// </summary>
	public car Car;
	
	/// <summary>
	/// Seconds for the handbrake to ramp from 0 to 1 while held; handbrakeReleaseTime is the time
	/// to fall back to 0. Both divide Time.deltaTime each frame.
	/// </summary>
	public float handbrakeTime = 1f;
	public float handbrakeReleaseTime = 1f;

	// Keys for PC        
	public float throttleTime = 1;
	/// <summary>
	/// Replaces throttleTime for the keyboard and mobile brake ramp while drivetrain.slipRatio is
	/// 0.2 or more, or when there is no drivetrain; a larger value means a slower brake build-up.
	/// </summary>
	public float throttleTimeTraction = 10;
	public float throttleReleaseTime = 0.5f;
	/// <summary>
	/// Release counterpart of throttleTimeTraction for the slipping brake case; with the defaults
	/// the brake falls at 10 per second instead of 2.
	/// </summary>
	public float throttleReleaseTimeTraction = 0.1f;
	public bool tractionControl = true;
	/// <summary>
	/// Seconds needed to move the steering one full unit at standstill, with veloSteerTime adding
	/// this many seconds per unit of speed. Example: 1.2 + 0.1 × 20 gives 3.2 s per unit at speed
	/// 20.
	/// </summary>
	public float steerTime = 1.2f;
	public float veloSteerTime = 0.1f;
	public float steerReleaseTime = 0.6f;
	/// <summary>
	/// Converts how far the current steering lies beyond the drift reference into extra ramp speed;
	/// see the steering ramp in CarControllerAnalogueInput.
	/// </summary>
	public float steerCorrectionFactor = 4.0f;
	/// <summary>
	/// Names of Input Manager axes and buttons. Each must be defined there, because Input.GetAxis
	/// and Input.GetButton raise an error for unknown names.
	/// </summary>
	public string steeringAxis = "Horizontal";
	public string steeringButtonLeft = "Horizontal";
	public string steeringButtonRight = "Horizontal";
	public string throttleAxis = "Vertical1";
	public string throttleButton = "Vertical1";
	public string brakeAxis = "Vertical2";
	public string brakeButton = "Vertical2";
	public string shiftUpButton = "ShiftUp";
	public string shiftDownButton = "ShiftDown";
	public string handbrakeButton = "Jump";
	public string clutchAxis = "Clutch";
	public string clutchButton = "Clutch";
	/// <summary>
	/// Keys read only by CarControllerDigitalInputs, except leftKey, rightKey and handbrakeKey,
	/// which the axis reader also checks.
	/// </summary>
	public KeyCode throttleKey = KeyCode.UpArrow;
	public KeyCode altThrottleKey = KeyCode.LeftShift;
	public KeyCode brakesKey = KeyCode.DownArrow;
	public KeyCode leftKey = KeyCode.LeftArrow;
	public KeyCode rightKey = KeyCode.RightArrow;
	public KeyCode handbrakeKey = KeyCode.Space;
	public KeyCode shiftUpKey = KeyCode.A;
	public KeyCode shiftDownKey = KeyCode.Z;
	public KeyCode clutchKey = KeyCode.S;
	
	// Values used for generating input curves for keyboard    
	public float clutchTime = 1.0f;
	/// <summary>
	/// clutchTime is the time for the clutch ramp to fall from 1 to 0 while the clutch is held, and
	/// clutchReleaseTime is the time to climb back once it is released.
	/// </summary>
	public float clutchReleaseTime = 0.5f;
	public KeyCode startEngineKey = KeyCode.Q;
	public string startEngineButton = "StartEngine";
	
	// Nitro
	public KeyCode nitroKey = KeyCode.LeftControl;
	/// <summary>
	/// Read by the axis reader; the key reader uses nitroKey instead, and both skip nitro while
	/// overrideNitroInput is set.
	/// </summary>
	public string nitroButton = "Nitro";
	
	// Control type
	public ControlType controlType;


	//all mobile platform specifics are under this
	[SerializeField]
	public List<IRDSMobileControlers> mobileControls = new List<IRDSMobileControlers>();
	/// <summary>
	/// Index into mobileControls of the layout that InitializeInputs builds and that the mobile
	/// reader and OnGUI use. OnGUI checks it against the list count; the other paths index with it
	/// directly.
	/// </summary>
	public int mobileControlSelected;
	
	/// <summary>
	/// Per-axis raw-input settings for the axis reader. When analogRawInputs is set, that axis is
	/// low-pass filtered, dead-zoned and scaled instead of being ramped.
	/// </summary>
	[SerializeField]
	public IRDSAnalogueRawInputs steerRawInput = new IRDSAnalogueRawInputs();
	[SerializeField]
	public IRDSAnalogueRawInputs throttleRawInput = new IRDSAnalogueRawInputs();
	[SerializeField]
	public IRDSAnalogueRawInputs brakeRawInput = new IRDSAnalogueRawInputs();
	[SerializeField]
	public IRDSAnalogueRawInputs clutchRawInput = new IRDSAnalogueRawInputs();
	
	private Rigidbody body;
	/// <summary>
	/// Siren toggles: the key in the key reader and the button in the axis reader each flip
	/// carInputs.activatePoliceSiren on the frame of the press.
	/// </summary>
	public KeyCode activateSirenKey = KeyCode.E;
	public string activateSirenButton = "Siren";

	//gear shifter support
	public List<string> gearShifterButtons = new List<string>();
	/// <summary>
	/// When set, the axis reader picks gears from gearShifterButtons instead of the shift buttons;
	/// Update clears it whenever carInputs.auto3 is set.
	/// </summary>
	public bool useGearShifter;
	private IRDSDrivetrain drivetrain;
	
	//nitro support
	public bool overrideNitroInput;
	//actually in wich chase is is. ( if it's true a player chasing a car with any script active will be detected
	public bool isAISystemActive;

	/// <summary>
	/// Sets up the cached state. InitializeInputs depends on carInputs, so the component lookups
	/// must come before that call.
	/// </summary>
	void Start() {

		body = GetComponent<Rigidbody>();
		// Records whether an IRDSCarControllerAI is present and enabled at startup; nothing in
		// this class refreshes the flag afterwards.
		IRDSCarControllerAI scriptAI = transform.GetComponent<IRDSCarControllerAI>();
		if ((scriptAI!=null) && (scriptAI.enabled == true)){
			isAISystemActive = true;
		}
		else
			isAISystemActive = false;
		
		carInputs = GetComponent<IRDSCarControllInput>();
		drivetrain = GetComponent<IRDSDrivetrain>();
		// Starts every Car value at zero, so all ramps begin from rest.
		Car = new car();
		// Cached because the key and mobile steering paths read myTransform.forward every frame.
		myTransform = transform;
		
		// Runs before the zero-time guards below, and it reads none of those times.
		InitializeInputs();
		
		// Every ramp divides Time.deltaTime by these times. A zero becomes float.Epsilon, so the
		// step is huge instead of a division by zero, and the clamping that follows each ramp
		// turns it into an instant jump to the limit or target.
		if (handbrakeTime == 0)
			handbrakeTime = float.Epsilon;
		if (handbrakeReleaseTime == 0)
			handbrakeReleaseTime = float.Epsilon;
		if (throttleTime == 0)
			throttleTime = float.Epsilon;
		if (throttleReleaseTime == 0)
			throttleReleaseTime = float.Epsilon;
		if (clutchTime == 0)
			clutchTime = float.Epsilon;
		if (clutchReleaseTime == 0)
			clutchReleaseTime = float.Epsilon;
		if (steerTime == 0)
			steerTime = float.Epsilon;
		if (steerReleaseTime == 0)
			steerReleaseTime = float.Epsilon;
		
	}
	
	/// <summary>
	/// These getters and the setters below read and write the tuning fields that the readers use
	/// every frame, so a change applies from the next Update.
	/// </summary>
	public float GetThrottleTime(){		
		return throttleTime;
	}
	public float GetThrottleTimeTraction(){		
		return throttleTimeTraction;
	}
	public float GetThrottleReleaseTime(){		
		return throttleReleaseTime;
	}
	public float GetThrottleReleaseTimeTraction(){		
		return throttleReleaseTimeTraction;
	}
	public float GetSteerTime(){		
		return steerTime;
	}
	public float GetVeloSteerTime(){		
		return veloSteerTime;
	}
	public float GetSteerReleaseTime(){		
		return steerReleaseTime;
	}
	public float GetVeloSteerReleaseTime(){		
		return veloSteerReleaseTime;
	}
	public float GetSteerCorrectionFactor(){		
		return steerCorrectionFactor;
	}
	
	//-------- input tweaker, if you are going to mess with the controllers in play runtime, all these functions made to be used with send message
	public void SetThrottleTime(float Value){		
		// Start's zero-to-Epsilon replacement runs only once, so a zero passed to these setters
		// reaches the per-frame divisions unchanged.
		throttleTime = Value;
	}
	public void SetThrottleTimeTraction(float Value){		
		throttleTimeTraction = Value;
	}
	public void SetThrottleReleaseTime(float Value){		
		throttleReleaseTime = Value;
	}
	public void SetThrottleReleaseTimeTraction(float Value){		
		throttleReleaseTimeTraction = Value;
	}
	public void SetSteerTime(float Value){		
		steerTime = Value;
	}
	public void SetVeloSteerTime(float Value){		
		veloSteerTime = Value;
	}
	public void SetSteerReleaseTime(float Value){		
		steerReleaseTime = Value;
	}
	public void SetVeloSteerReleaseTime(float Value){		
		veloSteerReleaseTime = Value;
	}
	public void SetSteerCorrectionFactor(float Value){		
		steerCorrectionFactor = Value;
	}

	/// <summary>
	/// Removes the on-screen buttons of the selected layout, and only for Mobile control with a
	/// non-empty list. All buttons are children of the single MobileControls object made in
	/// InitializeInputs, so destroying the parent of the first one whose icon is set removes the
	/// whole set, which is why each branch returns at once. Destroy takes effect at the end of the
	/// frame, and after that Unity's null checks on the gt_ references report them as null.
	/// </summary>
	public void ClearCurrentMobileInput()
	{
		if (controlType == ControlType.Mobile && mobileControls.Count > 0) {

			if (mobileControls[mobileControlSelected].customButtons.Count > 0) {
				for (int z = 0; z < mobileControls[mobileControlSelected].customButtons.Count; z++) {
					if (mobileControls[mobileControlSelected].customButtons[z].texture != null) {
						Destroy (mobileControls[mobileControlSelected].customButtons[z].gt_button.transform.parent.gameObject);
						return;
					}
				}
			}

			if (mobileControls[mobileControlSelected].accelIcon != null) {
				Destroy (mobileControls[mobileControlSelected].gt_accel.transform.parent.gameObject);
				return;
			}
			
			if (mobileControls[mobileControlSelected].brakeIcon != null) {
				Destroy (mobileControls[mobileControlSelected].gt_brake.transform.parent.gameObject);
				return;
			}
			
			if (mobileControls[mobileControlSelected].clutchIcon != null) {
				Destroy (mobileControls[mobileControlSelected].gt_clutch.transform.parent.gameObject);
				return;
			}
			
			if (mobileControls[mobileControlSelected].handBrakeIcon != null) {
				Destroy (mobileControls[mobileControlSelected].gt_handBrake.transform.parent.gameObject);
				return;
			}
			
			// Steering buttons exist only for ButtonsSteering, so the same type test used in
			// InitializeInputs guards them here.
			if (mobileControls[mobileControlSelected].lbuttonSteering != null
			   		&& mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering) {
				Destroy (mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.parent.gameObject);
				return;
			}
			
			if (mobileControls[mobileControlSelected].rbuttonSteering != null
			   		&& mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering) {
				Destroy (mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.parent.gameObject);
				return;
			}
			
			if (mobileControls[mobileControlSelected].nitroIcon != null) {
				Destroy (mobileControls[mobileControlSelected].gt_nitro.transform.parent.gameObject);
				return;
			}
			
			if (mobileControls[mobileControlSelected].shiftDwnIcon != null) {
				Destroy (mobileControls[mobileControlSelected].gt_shiftDwn.transform.parent.gameObject);
				return;
			}
			
			if (mobileControls[mobileControlSelected].shiftUpIcon != null) {
				Destroy (mobileControls[mobileControlSelected].gt_shiftUp.transform.parent.gameObject);
				return;
			}

		}
	}
	
	/// <summary>
	/// Builds the mobile on-screen controls and seeds the low-pass filters. Calling it again
	/// without ClearCurrentMobileInput creates a second MobileControls hierarchy and overwrites the
	/// gt_ references.
	/// </summary>
	public void InitializeInputs(){
		
		// Buttons are created only for a Mobile car that carInputs.carPilot marks as
		// player-driven. Multi-touch is enabled so several buttons can be held together.
		if (controlType == ControlType.Mobile && carInputs.carPilot == true) {
			Input.multiTouchEnabled = true;
			if (mobileControls.Count > 0) {
				// Parent of all buttons; ClearCurrentMobileInput destroys this object to remove
				// them.
				GameObject go = new GameObject ();
				go.name = "MobileControls";

				// Transform scale for each button. With x and y at zero the transform adds no
				// stretch, so the GUITexture draws at its pixelInset size at a viewport position.
				Vector3 oneVector = new Vector3(0,0,1);
				Vector2 myPos = Vector2.zero;
				Vector2 so = new Vector2(Screen.width,Screen.height);
				// Ratio of the current screen to the layout's base resolution. With a 2048×1536
				// screen and the default 1024×768 it is (2, 2), so a 50×50 button becomes 100×100
				// pixels when autoResize is set.
				Vector2 autoScale = new Vector2(so.x/mobileControls[mobileControlSelected].autoResizeBaseResolution.x,
				                                so.y/ mobileControls[mobileControlSelected].autoResizeBaseResolution.y);
				// Only custom buttons with a texture get a GUITexture; gt_button stays null for
				// the rest, and the mobile reader skips them.
				if (mobileControls[mobileControlSelected].customButtons.Count > 0) {
					for (int z = 0; z < mobileControls[mobileControlSelected].customButtons.Count; z++) {
						if (mobileControls[mobileControlSelected].customButtons[z].texture != null) {
							mobileControls[mobileControlSelected].customButtons[z].gt_button = new GameObject ().AddComponent<GUITexture> ();
							mobileControls[mobileControlSelected].customButtons[z].gt_button.name = "Custom Button_" + z;
							mobileControls[mobileControlSelected].customButtons[z].gt_button.transform.parent = go.transform;
							mobileControls[mobileControlSelected].customButtons[z].gt_button.transform.localScale = oneVector;
							mobileControls[mobileControlSelected].customButtons[z].gt_button.texture = mobileControls[mobileControlSelected].customButtons[z].texture;
							if (mobileControls[mobileControlSelected].autoResize == true) {
								// pixelInset starts at (0,0), so the texture extends right and up
								// from the transform position, measured in pixels.
								mobileControls[mobileControlSelected].customButtons[z].gt_button.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].customButtons[z].size.x * autoScale.x,
								            mobileControls[mobileControlSelected].customButtons[z].size.y * autoScale.y);
								// Positions are viewport fractions. x is clamped so the right edge
								// stays on screen, and y is flipped so layout values count from
								// the top. Example: a 100 px wide button on a 1000 px screen caps
								// x at 0.9; a y of 0.1 becomes 0.9, then is capped at 1 − 100/800
								// = 0.875 on an 800 px high screen.
								myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].customButtons[z].position.x, 0, 
								                       1 - mobileControls[mobileControlSelected].customButtons[z].size.x * autoScale.x / Screen.width);
								myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].customButtons[z].position.y, 0, 
								                       1 - mobileControls[mobileControlSelected].customButtons[z].size.y * autoScale.y / Screen.height);
							} else {
								// Without autoResize the configured size is used as raw pixels.
								mobileControls[mobileControlSelected].customButtons[z].gt_button.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].customButtons[z].size.x,
								            mobileControls[mobileControlSelected].customButtons[z].size.y);
								myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].customButtons[z].position.x, 0, 
								                       1 - mobileControls[mobileControlSelected].customButtons[z].size.x / Screen.width);
								myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].customButtons[z].position.y, 0, 
								                       1 - mobileControls[mobileControlSelected].customButtons[z].size.y / Screen.height);
							}
							mobileControls[mobileControlSelected].customButtons[z].gt_button.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
						}
					}
				}



				// Each fixed control repeats the custom-button steps with its own icon, size,
				// position and name. A control with no icon gets no GUITexture here, and its gt_
				// field is left as it was.
				if (mobileControls[mobileControlSelected].accelIcon != null) {
					mobileControls[mobileControlSelected].gt_accel = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_accel.name = "AccelInput";
					mobileControls[mobileControlSelected].gt_accel.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_accel.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_accel.texture = mobileControls[mobileControlSelected].accelIcon;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_accel.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].accelSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].accelSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].accelPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].accelSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].accelPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].accelSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_accel.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].accelSize.x,
						            mobileControls[mobileControlSelected].accelSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].accelPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].accelSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].accelPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].accelSize.y / Screen.height);
					}
					mobileControls[mobileControlSelected].gt_accel.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}
				
				if (mobileControls[mobileControlSelected].brakeIcon != null) {
					mobileControls[mobileControlSelected].gt_brake = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_brake.name = "BrakeInput";
					mobileControls[mobileControlSelected].gt_brake.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_brake.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_brake.texture = mobileControls[mobileControlSelected].brakeIcon;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_brake.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].brakeSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].brakeSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].brakePos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].brakeSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].brakePos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].brakeSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_brake.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].brakeSize.x,
						            mobileControls[mobileControlSelected].brakeSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].brakePos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].brakeSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].brakePos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].brakeSize.y / Screen.height);
					}
					mobileControls[mobileControlSelected].gt_brake.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}
				
				if (mobileControls[mobileControlSelected].clutchIcon != null) {
					mobileControls[mobileControlSelected].gt_clutch = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_clutch.name = "ClutchInput";
					mobileControls[mobileControlSelected].gt_clutch.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_clutch.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_clutch.texture = mobileControls[mobileControlSelected].clutchIcon;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_clutch.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].clutchSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].clutchSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].clutchPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].clutchSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].clutchPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].clutchSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_clutch.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].clutchSize.x,
						            mobileControls[mobileControlSelected].clutchSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].clutchPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].clutchSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].clutchPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].clutchSize.y / Screen.height);		
					}
					mobileControls[mobileControlSelected].gt_clutch.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}
				
				if (mobileControls[mobileControlSelected].handBrakeIcon != null) {
					mobileControls[mobileControlSelected].gt_handBrake = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_handBrake.name = "HandBrakeInput";
					mobileControls[mobileControlSelected].gt_handBrake.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_handBrake.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_handBrake.texture = mobileControls[mobileControlSelected].handBrakeIcon;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_handBrake.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].handBrakeSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].handBrakeSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].handBrakePos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].handBrakeSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].handBrakePos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].handBrakeSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_handBrake.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].handBrakeSize.x,
						            mobileControls[mobileControlSelected].handBrakeSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].handBrakePos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].handBrakeSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].handBrakePos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].handBrakeSize.y / Screen.height);
					}
					mobileControls[mobileControlSelected].gt_handBrake.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}
				
				// Steering buttons are built only for ButtonsSteering layouts, so in the other
				// modes no steering-button GUITexture is created here.
				if (mobileControls[mobileControlSelected].lbuttonSteering != null
				   		&& mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering) {
					mobileControls[mobileControlSelected].gt_lbuttonSteering = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_lbuttonSteering.name = "SteerLeftInput";
					mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_lbuttonSteering.texture = mobileControls[mobileControlSelected].lbuttonSteering;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_lbuttonSteering.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].lbuttonSteeringSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].lbuttonSteeringSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].lbuttonSteeringPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].lbuttonSteeringSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].lbuttonSteeringPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].lbuttonSteeringSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_lbuttonSteering.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].lbuttonSteeringSize.x,
						            mobileControls[mobileControlSelected].lbuttonSteeringSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].lbuttonSteeringPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].lbuttonSteeringSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].lbuttonSteeringPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].lbuttonSteeringSize.y / Screen.height);
					}
					mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}
				
				if (mobileControls[mobileControlSelected].rbuttonSteering != null 
				   		&& mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering) {
					mobileControls[mobileControlSelected].gt_rbuttonSteering = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_rbuttonSteering.name = "SteerRightInput";
					mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_rbuttonSteering.texture = mobileControls[mobileControlSelected].rbuttonSteering;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_rbuttonSteering.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].rbuttonSteeringSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].rbuttonSteeringSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].rbuttonSteeringPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].rbuttonSteeringSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].rbuttonSteeringPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].rbuttonSteeringSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_rbuttonSteering.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].rbuttonSteeringSize.x,
						            mobileControls[mobileControlSelected].rbuttonSteeringSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].rbuttonSteeringPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].rbuttonSteeringSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].rbuttonSteeringPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].rbuttonSteeringSize.y / Screen.height);
					}
					mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}
				
				if (mobileControls[mobileControlSelected].nitroIcon != null) {
					mobileControls[mobileControlSelected].gt_nitro = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_nitro.name = "NitroInput";
					mobileControls[mobileControlSelected].gt_nitro.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_nitro.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_nitro.texture = mobileControls[mobileControlSelected].nitroIcon;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_nitro.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].nitroSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].nitroSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].nitroPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].nitroSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].nitroPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].nitroSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_nitro.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].nitroSize.x,
						            mobileControls[mobileControlSelected].nitroSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].nitroPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].nitroSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].nitroPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].nitroSize.y / Screen.height);
					}
					mobileControls[mobileControlSelected].gt_nitro.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}
				
				if (mobileControls[mobileControlSelected].shiftDwnIcon != null) {
					mobileControls[mobileControlSelected].gt_shiftDwn = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_shiftDwn.name = "ShiftDownInput";
					mobileControls[mobileControlSelected].gt_shiftDwn.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_shiftDwn.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_shiftDwn.texture = mobileControls[mobileControlSelected].shiftDwnIcon;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_shiftDwn.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].shiftDownSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].shiftDownSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].shiftDownPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].shiftDownSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].shiftDownPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].shiftDownSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_shiftDwn.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].shiftDownSize.x,
						            mobileControls[mobileControlSelected].shiftDownSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].shiftDownPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].shiftDownSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].shiftDownPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].shiftDownSize.y / Screen.height);
					}
					mobileControls[mobileControlSelected].gt_shiftDwn.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}
				
				if (mobileControls[mobileControlSelected].shiftUpIcon != null) {
					mobileControls[mobileControlSelected].gt_shiftUp = new GameObject ().AddComponent<GUITexture> ();
					mobileControls[mobileControlSelected].gt_shiftUp.name = "ShiftUpInput";
					mobileControls[mobileControlSelected].gt_shiftUp.transform.parent = go.transform;
					mobileControls[mobileControlSelected].gt_shiftUp.transform.localScale = oneVector;
					mobileControls[mobileControlSelected].gt_shiftUp.texture = mobileControls[mobileControlSelected].shiftUpIcon;
					if (mobileControls[mobileControlSelected].autoResize == true) {
						mobileControls[mobileControlSelected].gt_shiftUp.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].shiftUpSize.x * autoScale.x,
						            mobileControls[mobileControlSelected].shiftUpSize.y * autoScale.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].shiftUpPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].shiftUpSize.x * autoScale.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].shiftUpPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].shiftUpSize.y * autoScale.y / Screen.height);
					} else {
						mobileControls[mobileControlSelected].gt_shiftUp.pixelInset
									= new Rect (0, 0, mobileControls[mobileControlSelected].shiftUpSize.x,
						            mobileControls[mobileControlSelected].shiftUpSize.y);
						myPos.x = Mathf.Clamp (mobileControls[mobileControlSelected].shiftUpPos.x, 0, 
						                       1 - mobileControls[mobileControlSelected].shiftUpSize.x / Screen.width);
						myPos.y = Mathf.Clamp (1 - mobileControls[mobileControlSelected].shiftUpPos.y, 0, 
						                       1 - mobileControls[mobileControlSelected].shiftUpSize.y / Screen.height);
					}
					mobileControls[mobileControlSelected].gt_shiftUp.transform.position = new Vector3 (myPos.x, myPos.y, 1);				
				}

			}	
		}
		
		// Seeds the tilt filter with the current reading, so steering starts from the device's
		// actual tilt instead of ramping up from 0. The factor is the fraction moved per call:
		// 1/60 ÷ 1 ≈ 0.0167 with the defaults. This block runs whenever the list is non-empty,
		// whatever the control type.
		if (mobileControls.Count > 0 && mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerX){
			
			mobileControls[mobileControlSelected].lowPassValue = Input.acceleration.x;
			mobileControls[mobileControlSelected].LowPassFilterFactor = mobileControls[mobileControlSelected].AccelerometerUpdateInterval 
				/ mobileControls[mobileControlSelected].LowPassKernelWidthInSeconds;
			
		}else if (mobileControls.Count > 0 && mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerY){
			
			mobileControls[mobileControlSelected].lowPassValue = Input.acceleration.y;	
			mobileControls[mobileControlSelected].LowPassFilterFactor = mobileControls[mobileControlSelected].AccelerometerUpdateInterval 
				/ mobileControls[mobileControlSelected].LowPassKernelWidthInSeconds;
			
		}
		
		// Raw filters are seeded only for the axis reader. Because && binds tighter than ||, the
		// test reads Analogue, or Old_Previus_Version with controllerInputDigital off. The reader
		// recomputes the factor every frame anyway.
		if (steerRawInput.analogRawInputs == true 
		    && (controlType == ControlType.Analogue 
		    || controlType == ControlType.Old_Previus_Version && carInputs.controllerInputDigital == false)) {
			
			steerRawInput.lowPassValue = Input.GetAxis (steeringAxis);
			steerRawInput.LowPassFilterFactor = steerRawInput.updateInterval / steerRawInput.LowPassKernelWidthInSeconds;
			
		}
		
		if (throttleRawInput.analogRawInputs == true 
		    && (controlType == ControlType.Analogue 
		    			|| controlType == ControlType.Old_Previus_Version && carInputs.controllerInputDigital == false)) {
			
			throttleRawInput.lowPassValue = Input.GetAxis (throttleAxis);
			throttleRawInput.LowPassFilterFactor = throttleRawInput.updateInterval / throttleRawInput.LowPassKernelWidthInSeconds;	
			
		}
		
		if (brakeRawInput.analogRawInputs == true 
		    			&& (controlType == ControlType.Analogue 
		    				|| controlType == ControlType.Old_Previus_Version 
		    				&& carInputs.controllerInputDigital == false)) {
			
			brakeRawInput.lowPassValue = Input.GetAxis (brakeAxis);
			brakeRawInput.LowPassFilterFactor = brakeRawInput.updateInterval / brakeRawInput.LowPassKernelWidthInSeconds;	
			
		}
		
		if (clutchRawInput.analogRawInputs == true 
		    && (controlType == ControlType.Analogue 
		    || controlType == ControlType.Old_Previus_Version && carInputs.controllerInputDigital == false) ) {
			
			clutchRawInput.lowPassValue = Input.GetAxis (clutchAxis);
			clutchRawInput.LowPassFilterFactor = clutchRawInput.updateInterval / clutchRawInput.LowPassKernelWidthInSeconds;	
			
		}
		
	}



	/// <summary>
	/// When set, the throttle and brake axes are taken to rest at 0 and only their positive half is
	/// used; otherwise each axis runs from −1 to 1 and is mapped onto 0 to 1.
	/// </summary>
	public bool combinedAxisPedals;
	/// <summary>
	/// When set, the axis reader neither copies the throttle axis into Car.ThrottleInput nor
	/// updates throttleAxisInput, which then keeps its last value; overrideBrakeAxis does the same
	/// for the brake.
	/// </summary>
	public bool overrideThrottleAxis;
	public bool overrideBrakeAxis;
	/// <summary>
	/// Clutch ramp: it falls toward 0 while the clutch control is held and climbs toward 1 when
	/// released. It starts at 0, so it rises during the first clutchReleaseTime seconds.
	/// </summary>
	public float clutchInput;
	/// <summary>
	/// Per-frame touch flags of the mobile reader. They are cleared at its start and set by any
	/// touch over the matching button.
	/// </summary>
	private bool brake;
	private bool throttle; 
	
	/// <summary>
	/// Ramps of the axis reader. The button parts rise and fall with button presses, the axis parts
	/// follow the pedal axes, and the two are summed into Car.Throttle and Car.Brake.
	/// </summary>
	private float throttleButtonInput;
	private float throttleAxisInput;
	private float brakeButtonInput;
	private float brakeAxisInput;
	
	private bool upB;
	/// <summary>
	/// Latches that let a touch shift button shift only once per press while it is held.
	/// </summary>
	private bool lastUpB;
	private bool downB;
	private bool lastDownB;
	private bool handBrake;
	private bool rSteer;
	private bool lSteer;
	private bool clutchs;
	private bool nitro;
	private Transform myTransform;


	/// <summary>
	/// Runs the reader for controlType each frame while time is flowing. When paused or External,
	/// Car is zeroed but nothing is written to carInputs here. With carPilot off no reader runs,
	/// and Car keeps its last values.
	/// </summary>
	void Update() {

		//if traction button are available, is not posibble to use the both things at once.
		if (carInputs.auto3 && useGearShifter){
			useGearShifter = false;
		}

		if( Time.timeScale != 0 && controlType != ControlType.External) {
			if(carInputs.carPilot == true){
				
				// Mathf.Clamp01 passes NaN through, so a NaN handbrake would stay stuck in the
				// ramp; it is reset here before the reader adds to it.
				if(float.IsNaN(Car.Handbrake)){
					Car.Handbrake = 0f;
				}
				
				switch(controlType){
					
					case ControlType.Old_Previus_Version:
				
						if(carInputs.controllerInputDigital == true){
							CarControllerDigitalInputs();
						}else{
							CarControllerAnalogueInput();
						}
						break;
				
					case ControlType.Analogue:
						CarControllerAnalogueInput();
						break;
				
					case ControlType.Keyboard:
						CarControllerDigitalInputs();
						break;			
				
					// Mobile needs at least one layout, because the reader indexes mobileControls
					// directly.
					case ControlType.Mobile:
						if (mobileControls.Count > 0) {
							CarControllerMobile ();
						}
						break;
				}
			}	
		}else{
			// clutchInput and the private button and axis ramps are not reset here, only the Car
			// values.
			Car.Handbrake = 0;
			Car.Brake = 0;
			Car.Throttle = 0;
			Car.ThrottleInput = 0;
			Car.ThrottleInput1 = 0;
			Car.Steering = 0;
		}
	}
	
	/// <summary>
	/// Reader for Input Manager axes and buttons. Steering ramps or filters toward the steering
	/// axis, and throttle and brake combine axis and button parts. Gears, engine start, nitro,
	/// clutch and siren are then handled, and the results are copied to carInputs.
	/// </summary>
	void CarControllerAnalogueInput() {
		// Steering
		Vector3 relative = transform.forward;
		float velo = body.velocity.magnitude;
		Vector3 velo2 = body.velocity * (1/velo);
		// The y of velocity × forward is the sine of the signed angle between the direction of
		// travel and the car's nose about the vertical axis, so driftAngle is that angle in
		// radians. The Clamp keeps Asin inside its domain against rounding.
		float driftAngle =	-Mathf.Asin(Mathf.Clamp(Vector3.Cross(velo2, relative).y, -1, 1));
		float vel1 = 0f;
		// Converts the drift angle to a fraction of carInputs.maxSteerLock, which is treated as
		// degrees. Example: 10° of drift with a 30° lock gives about ±0.33. The steering ramp
		// below is pulled harder toward this reference.
		vel1 = (driftAngle/(carInputs.maxSteerLock * Mathf.Deg2Rad));
			
			// Below 1 unit per second the reference is forced to 0. This also discards the value
			// computed when the speed is zero, where normalising the velocity gives no direction.
			if(velo < 1f){
				vel1 = 0f;
			}
		
		// Keyboard steering
		if(steerRawInput.analogRawInputs == false){
			
			float target = 0f;
			
			// The steering axis is read first and then overridden by the arrow keys. rightKey is
			// tested last, so it wins when both are held.
			target = Input.GetAxis(steeringAxis);
			
			if(Input.GetKey(leftKey)){
				target = -1f;	
			}
			if(Input.GetKey(rightKey)){
				target = 1f;
			}
			
			// Moves Car.Steering toward target at sa2 units per second. The release time applies
			// while the move heads back toward centre (steering still on the far side of zero),
			// and the steer time applies otherwise; both grow with speed.
			if(target < Car.Steering){
				
				float sa2 = Car.Steering > 0 ? 1 / (steerReleaseTime+(veloSteerReleaseTime*velo)) : 1 / (steerTime+(veloSteerTime*velo));
				// When the steering lies beyond the drift reference on the side it is leaving, the
				// gap boosts the rate. Example: steering 0.5, reference 0 and factor 4 give 1 +
				// 0.5 × 4 = 3 times the base rate.
				if(Car.Steering > vel1){
				
					sa2 *= 1 + (Car.Steering-vel1)*steerCorrectionFactor;
				
				}
				Car.Steering -= sa2 * Time.deltaTime;
				
				// Clamps the step so a single frame never overshoots the target.
				if(target > Car.Steering){
					Car.Steering = target;	
				}
				
			}else if(target > Car.Steering){
				
				// Mirror of the branch above, for moves to the right.
				float sa2 = Car.Steering < 0 ? 1 / (steerReleaseTime+(veloSteerReleaseTime*velo)) : 1 / (steerTime+(veloSteerTime*velo));
				if(Car.Steering < vel1){
				
					sa2 *= 1 + (vel1-Car.Steering)*steerCorrectionFactor;
				
				}
				
				Car.Steering += sa2 * Time.deltaTime;
				
				if(target < Car.Steering){
					Car.Steering = target;			
				}
			}
			
			
		}else{//using analogicTouch curve
			
			// The filter factor is recomputed every frame, so inspector edits to updateInterval or
			// the kernel width take effect at once.
			steerRawInput.LowPassFilterFactor = steerRawInput.updateInterval / steerRawInput.LowPassKernelWidthInSeconds;
			
			float myInput = LowPassFilterAccelerometer(Input.GetAxis (steeringAxis), ref steerRawInput.lowPassValue, steerRawInput.LowPassFilterFactor);
			// Inside the dead zone the steering is set straight to 0, with no ramp.
			if (myInput > steerRawInput.deadZone || myInput < -steerRawInput.deadZone){
				
				// Dead-zone rescaling stretches what lies outside the zone back to full range.
				// Example: deadZone 0.1 and a filtered 0.55 give (0.55 − 0.1) / 0.9 = 0.5, which
				// is then multiplied by sensitivity.
				myInput = Mathf.Sign(myInput) * (Mathf.Abs(myInput)- steerRawInput.deadZone)/(1- steerRawInput.deadZone);
				Car.Steering = myInput * steerRawInput.sensitivity;
				
			}else{
				
				Car.Steering = 0;
				
			}
				
		}
			
		// Traditional pedals
		bool clutchPressed = Input.GetButton(clutchButton);
		
		if(combinedAxisPedals){
			
			if(!overrideThrottleAxis){
				Car.ThrottleInput = Mathf.Clamp(Input.GetAxis(throttleAxis), 0, 1);
			}
			
			if(!overrideBrakeAxis){
				// Car.ThrottleInput1 carries the brake pedal value into the brake section below.
				Car.ThrottleInput1 = Mathf.Clamp(Input.GetAxis(brakeAxis), 0, 1);
			}
			
		}else{
			
			if(!overrideThrottleAxis){
				// (axis + 1) / 2 maps a pedal axis that rests at −1 onto 0..1: −1 gives 0, 0 gives
				// 0.5 and 1 gives 1.
				Car.ThrottleInput = Mathf.Clamp((Input.GetAxis(throttleAxis) + 1) / 2, -1,1);
			}	
			
			if(!overrideBrakeAxis){
				Car.ThrottleInput1 = Mathf.Clamp((Input.GetAxis(brakeAxis) + 1) / 2, -1,1);
			}
			
		}
		
		
		
		
		#region Throttle
        
		// Button based on/off throttle input, for controllers that don't have an analog input axis for the throttle  
		bool throttlePressed;
		
		// The throttle button ramps throttleButtonInput up at 1/throttleTime per second while held
		// and down at 1/throttleReleaseTime when released. With the defaults, full throttle takes
		// 1 s and release takes 0.5 s.
		throttlePressed = Input.GetButton(throttleButton);
		
		if(throttlePressed){
			throttleButtonInput += Time.deltaTime / throttleTime;
		}else{
			throttleButtonInput -= Time.deltaTime / throttleReleaseTime;
		}
		throttleButtonInput = Mathf.Clamp01(throttleButtonInput);
		
		// Button based on/off brake input, for controllers that don't have an analog input axis for the brakes
		bool brakePressed;
		
		brakePressed = Input.GetButton(brakeButton);
		
		if(brakePressed){
			// The brake button reuses the throttle ramp times.
			brakeButtonInput += Time.deltaTime / throttleTime;
		}else{
			brakeButtonInput -= Time.deltaTime / throttleReleaseTime;
		}
		brakeButtonInput = Mathf.Clamp01(brakeButtonInput);

		// While carInputs reports a pit approach above IRDSWPManager.pitMaxSpeed, the throttle
		// axis value and the button ramp are zeroed each frame, so the axis part can only fall.
		if (carInputs.GetGoPits () && carInputs.GetCarSpeed() >  IRDSWPManager.pitMaxSpeed) {
			Car.ThrottleInput = 0; 
			throttleButtonInput = 0;
		}
		
		// Throttle
		if(!overrideThrottleAxis){
			if(throttleRawInput.analogRawInputs == false){
				
				// Without raw filtering, throttleAxisInput follows the pedal. It steps up while
				// the pedal value exceeds last frame's combined Car.Throttle and down otherwise,
				// so it hovers around the pedal position. Example: a pedal at 0.5 starting from
				// rest rises at 1 per second and reaches 0.5 after about 0.5 s with the default
				// throttleTime.
				if(Car.ThrottleInput > Car.Throttle){
					throttleAxisInput += Time.deltaTime / throttleTime;
				}else{
					throttleAxisInput -= Time.deltaTime / throttleReleaseTime;
				}

				
			}else{
				
				// The raw path replaces the ramp with the filtered, dead-zoned pedal value times
				// sensitivity.
				throttleRawInput.LowPassFilterFactor = throttleRawInput.updateInterval / throttleRawInput.LowPassKernelWidthInSeconds;
				
				float myInput = LowPassFilterAccelerometer	(Car.ThrottleInput, ref throttleRawInput.lowPassValue, 
				                                           		throttleRawInput.LowPassFilterFactor);
				if (myInput > throttleRawInput.deadZone || myInput < -throttleRawInput.deadZone){
					
					myInput = Mathf.Sign (myInput) * (Mathf.Abs (myInput) - throttleRawInput.deadZone) 
							/(1 - throttleRawInput.deadZone);
					throttleAxisInput = myInput * throttleRawInput.sensitivity;
					
				}else{
					
					throttleAxisInput = 0;				
					
				}
				
			}
		} 

		// Clamped before the sum, so the axis ramp cannot build up beyond 0..1 across frames.
		throttleAxisInput = Mathf.Clamp01(throttleAxisInput);			

		// The axis and button parts add, so either one alone can reach full throttle; the sum is
		// capped at 1.
		Car.Throttle = throttleAxisInput + throttleButtonInput;
		Car.Throttle = Mathf.Clamp01(Car.Throttle);
		
		#endregion
		
		#region Brakes
		if(!overrideBrakeAxis){
			if(brakeRawInput.analogRawInputs == false){
				
				// Unlike the throttle, the unfiltered brake axis is used directly, with no ramp.
				brakeAxisInput = Car.ThrottleInput1;
				
			}else{
				
				brakeRawInput.LowPassFilterFactor = brakeRawInput.updateInterval / brakeRawInput.LowPassKernelWidthInSeconds;
				
				float myInput = LowPassFilterAccelerometer	(Car.ThrottleInput1, ref brakeRawInput.lowPassValue, 
				                                           		brakeRawInput.LowPassFilterFactor);
				
				if (myInput > brakeRawInput.deadZone || myInput < -brakeRawInput.deadZone){
					
					myInput = Mathf.Sign (myInput) * (Mathf.Abs (myInput)- brakeRawInput.deadZone)/(1- brakeRawInput.deadZone);
					brakeAxisInput = myInput * brakeRawInput.sensitivity;
					
				}else{
					
					brakeAxisInput = 0;				
					
				}
				
			}
		}
		// Left unclamped until just before it is sent; nothing in between reads it.
		Car.Brake = brakeAxisInput + brakeButtonInput;
		#endregion
		
		#region Handbrake
		bool handbrake = Input.GetKey(handbrakeKey) || Input.GetButton(handbrakeButton);
		// The handbrake ramps from either the key or the button: up over handbrakeTime while held,
		// and down over handbrakeReleaseTime.
		Car.Handbrake = Mathf.Clamp01(Car.Handbrake + (handbrake ? Time.deltaTime / handbrakeTime : -Time.deltaTime / handbrakeReleaseTime)); 
		#endregion
		
		#region Clutch
		
		if(clutchPressed){
			// Holding the clutch lowers clutchInput, which later scales the clutch axis value.
			clutchInput -= Time.deltaTime / clutchTime;
		}else{
			clutchInput += Time.deltaTime / clutchReleaseTime;
		}
		clutchInput = Mathf.Clamp01(clutchInput);
		
		#endregion
		
		#region Gears
		
		if(!useGearShifter){
			// GetButtonDown fires only on the frame of the press, so one press shifts one gear.
			if(Input.GetButtonDown(shiftUpButton)){
				carInputs.shiftUp();
			}
			
			if(Input.GetButtonDown(shiftDownButton)){
				carInputs.shiftDown();
			}
		}else{
			
			//if manual gear shifter is used define the gear based on the button pressed
			if(drivetrain.automatic == false && gearShifterButtons.Count > 0){
				// With a manual drivetrain, the first held shifter button decides the gear. Index
				// 0 maps to gear 0, any index z ≥ 1 maps to z + 1, and with no button held the
				// gear is 1. Example: holding the button at index 2 selects gear 3. The result is
				// capped at the last gearRatios index and requested every frame.
				int myGear = 1;
				for (int z = 0; z < gearShifterButtons.Count; z++) {
					if (Input.GetButton(gearShifterButtons[z])){
						if (z == 0){
							myGear = z;
						}else{
							myGear = z + 1;
						}
						break;
					}
				}
				if (myGear > drivetrain.gearRatios.Length - 1) {
					myGear = drivetrain.gearRatios.Length-1;
				}
				drivetrain.changeGearToTarget(myGear, 0);
			}
		}
		
		#endregion

		
		// Engine start and the siren react to press edges, while nitro follows the button level
		// every frame unless overrideNitroInput is set.
		if(Input.GetButtonDown(startEngineButton)){
			carInputs.StartEngine();
		}
		
		#region Nitro
		
		if(!overrideNitroInput){
			if(Input.GetButton(nitroButton)){
				carInputs.activateNitro = true;				
			}else{
				carInputs.activateNitro = false;
			}
		}
		#endregion		
		
		
		
		Car.Brake = Mathf.Clamp01(Car.Brake);
		
		// Send input to cars dynamics controller
		if(!carInputs.auto2){
			// Each auto flag on carInputs stops the matching value from being written here; the
			// handbrake and clutch are always written.
			carInputs.inputSteer = Car.Steering;
		}
		if(!carInputs.auto1){
			carInputs.brake = Car.Brake;
		}
		if (!carInputs.auto3){
			carInputs.inputTorque = Car.Throttle;	
		}
		carInputs.handbrake = Car.Handbrake;
		
		// The clutch axis is mapped from −1..1 onto 0..1 as the pedals are. The raw path filters
		// and dead-zones that mapped value, and it leaves tempClutch at 0 inside the dead zone.
		float tempClutch = 0;
		if(clutchRawInput.analogRawInputs == false){
			tempClutch = Mathf.Clamp((Input.GetAxis(clutchAxis) + 1) / 2, -1,1);
		}else{
			
			clutchRawInput.LowPassFilterFactor = clutchRawInput.updateInterval / clutchRawInput.LowPassKernelWidthInSeconds;
			
			float myInput = LowPassFilterAccelerometer(Mathf.Clamp(
				(Input.GetAxis (clutchAxis) + 1) / 2, -1, 1), ref clutchRawInput.lowPassValue, clutchRawInput.LowPassFilterFactor);
			if (myInput > clutchRawInput.deadZone || myInput < -clutchRawInput.deadZone){
					
				myInput = Mathf.Sign(myInput) * (Mathf.Abs(myInput)-clutchRawInput.deadZone)/(1-clutchRawInput.deadZone);
				tempClutch = myInput * clutchRawInput.sensitivity;
					
			}
				
		}
		//make motor starts to rev as fast it press the button ( time to responsiveness of the pedal dont consider )
		carInputs.inputClutch = Mathf.Clamp01(tempClutch * clutchInput);
		
		//police Lights support
		if (Input.GetButtonDown(activateSirenButton)){
			// Toggles the siren on each press.
			if (carInputs.activatePoliceSiren == true){
				carInputs.activatePoliceSiren = false;
			}else{
				carInputs.activatePoliceSiren = true;
			}
			
		}
	}
	
	
	/// <summary>
	/// Key reader: every value ramps over time from key states. The steering ramp matches the
	/// keyboard branch of the axis reader, with the arrow keys as the only source of the target.
	/// </summary>
	void CarControllerDigitalInputs() {
		// Steering
		float target = 0f;
		
		// Steering
		Vector3 relative = myTransform.forward;
		
		float velo = body.velocity.magnitude;
		
		Vector3 velo2 = body.velocity * (1/velo);
		
		float driftAngle =	-Mathf.Asin(Mathf.Clamp(Vector3.Cross(velo2, relative).y, -1, 1));
		
		// Drift reference computed as in the axis reader, and forced to 0 below 1 unit per second.
		float sa1 = (driftAngle/(carInputs.maxSteerLock * Mathf.Deg2Rad));
			
		if(velo < 1f){
			sa1 = 0;
		}
		
		// With no key held the target stays 0, so the steering eases back to centre at the release
		// rate. rightKey wins when both keys are held.
		if(Input.GetKey(leftKey)){
			target = -1f;	
		}
		if(Input.GetKey(rightKey)){
			target = 1f;
		}
		
		if(target < Car.Steering){
			
			float sa2 = Car.Steering > 0 ? 1 / (steerReleaseTime+(veloSteerReleaseTime*velo)) : 1 / (steerTime+(veloSteerTime*velo));
			if(Car.Steering > sa1){
			
				sa2 *= 1 + (Car.Steering-sa1)*steerCorrectionFactor;
			
			}
			Car.Steering -= sa2 * Time.deltaTime;
			
			if(target > Car.Steering){
				Car.Steering = target;	
			}
			
		}else if(target > Car.Steering){
			
			float sa2 = Car.Steering < 0 ? 1 / (steerReleaseTime+(veloSteerReleaseTime*velo)) : 1 / (steerTime+(veloSteerTime*velo));
			if(Car.Steering < sa1){
			
				sa2 *= 1 + (sa1-Car.Steering)*steerCorrectionFactor;
			
			}
			
			Car.Steering += sa2 * Time.deltaTime;
			
			if(target < Car.Steering){
				Car.Steering = target;			
			}
		}
		
		// Throttle
		bool throttlePressed = Input.GetKey(throttleKey);
		bool brakePressed = Input.GetKey(brakesKey);
		bool clutchPressed = Input.GetKey(clutchKey);

		#region Nitro
		if(!overrideNitroInput){
			bool nitroPressed = Input.GetKey(nitroKey);
			if(nitroPressed){
				carInputs.activateNitro = true;				
			}else{
				carInputs.activateNitro = false;
			}
		}
		#endregion		
		
		// altThrottleKey raises Car.ThrottleInput without first lifting a negative value to 0,
		// which throttleKey does. Both raise Car.Throttle at the same rate.
		if(Input.GetKey(altThrottleKey)){
			Car.Throttle += Time.deltaTime / throttleTime;
			Car.ThrottleInput += Time.deltaTime / throttleTime;
		}else if(throttlePressed){
			Car.Throttle += Time.deltaTime / throttleTime;
			if(Car.ThrottleInput < 0){
				Car.ThrottleInput = 0;
			}
			Car.ThrottleInput += Time.deltaTime / throttleTime;
		}else{
			Car.Throttle -= Time.deltaTime / throttleReleaseTime;
		}

		Car.Throttle = Mathf.Clamp01(Car.Throttle);
		
		// The brake ramp uses the normal times while drivetrain.slipRatio is below 0.2, and the
		// traction times otherwise, including when there is no drivetrain. With the defaults, a
		// slipping brake builds at 0.1 per second instead of 1 and releases at 10 per second
		// instead of 2.
		if(brakePressed){
			if(drivetrain != null && drivetrain.slipRatio < 0.2f){
				Car.Brake += Time.deltaTime / throttleTime;
			}else{
				Car.Brake += Time.deltaTime / throttleTimeTraction;
			}
		}else{
			if(drivetrain != null && drivetrain.slipRatio < 0.2f){
				Car.Brake -= Time.deltaTime / throttleReleaseTime;
			}else{
				Car.Brake -= Time.deltaTime / throttleReleaseTimeTraction;
			}
		}
		
		Car.Brake = Mathf.Clamp01(Car.Brake);
		
		// Handbrake
		bool hnd = (Input.GetKey(handbrakeKey));
		
		
		// Only the handbrake key counts here; handbrakeButton is read by the axis reader.
		Car.Handbrake = Mathf.Clamp01(Car.Handbrake + (hnd ? Time.deltaTime / handbrakeTime : -Time.deltaTime / handbrakeReleaseTime));
		
		// Clutch
		if(clutchPressed){
			// Same clutch ramp as in the axis reader, but clutchInput itself is sent as the clutch
			// value, with no axis to scale it.
			clutchInput -= Time.deltaTime / clutchTime;
		}else{
			clutchInput += Time.deltaTime / clutchReleaseTime;
		}
		clutchInput = Mathf.Clamp01(clutchInput);
		
		// Shifting
		if(Input.GetKeyDown(shiftUpKey)){
			// Shifting, engine start and the siren react only on the key-down frame.
			carInputs.shiftUp();
		}
		
		if(Input.GetKeyDown(shiftDownKey)){
			carInputs.shiftDown();
		}
		
		if(Input.GetKeyDown(startEngineKey)){
			carInputs.StartEngine();
		}


		// Send input to cars dynamics controller
		if(!carInputs.auto2){
			// Same auto-flag gating as in the axis reader.
			carInputs.inputSteer = Car.Steering;
		}
		if(!carInputs.auto1){
			carInputs.brake = Car.Brake;
		}
		if (!carInputs.auto3){
			carInputs.inputTorque = Car.Throttle;	
		}
		carInputs.handbrake = Car.Handbrake;
		
		carInputs.inputClutch = clutchInput;
		
		//police Lights support
		if (Input.GetKeyDown(activateSirenKey)){
			if (carInputs.activatePoliceSiren == true){
				carInputs.activatePoliceSiren = false;
			}else{
				carInputs.activatePoliceSiren = true;
			}
		}
	}
	
	/// <summary>
	/// Touch and tilt reader. It clears the per-frame flags, hit-tests every active touch against
	/// the selected layout's buttons and steering sector, and restores the idle alpha of released
	/// buttons. It then ramps throttle, brake, handbrake and clutch as the key reader does, and
	/// steers according to mobileType.
	/// </summary>
	void CarControllerMobile() {
		float steerInput = 0f;
		brake = false;
		throttle = false;
		upB = false;
		downB = false;
		handBrake = false;
		rSteer = false;
		lSteer = false;
		clutchs = false;
		nitro = false;
		
		// IRDSMobileControlers is a class, so writes through layout, such as wasLastTouchStr and
		// lowPassValue, change the stored layout.
		IRDSMobileControlers layout = mobileControls[mobileControlSelected];
		
		// Release all custom buttons
		for (int z = 0; z < layout.customButtons.Count; z++) {
			// Custom buttons start each frame unpressed and at their idle alpha; the touch loop
			// below marks again the ones still held.
			IRDSAditionalButtons button = layout.customButtons[z];
			if (button.gt_button != null) {
				button.pressed = false;
				SetAlpha(button.gt_button, button.alpha);
			}
		}
		
		if (Input.touchCount > 0) {
			bool touchSteeringHit = false;
			
			for (int t = 0; t < Input.touchCount; t++) {
				Touch touch = Input.GetTouch(t);
				Vector2 touchPos = touch.position;
				Vector2 guiPos = touchPos;
				// HitTest takes screen coordinates with y pointing up, while rTouchStrSector is
				// built in OnGUI with y pointing down, so guiPos flips y for the sector test only.
				guiPos.y = Screen.height - guiPos.y;
				
				// Ended touches are skipped; every other phase, including Canceled, still counts
				// as held.
				if (touch.phase == TouchPhase.Ended) {
					continue;
				}
				
				// Custom buttons
				for (int z = 0; z < layout.customButtons.Count; z++) {
					IRDSAditionalButtons button = layout.customButtons[z];
					if (button.gt_button != null && button.gt_button.HitTest(touchPos)) {
						button.pressed = true;
						SetAlpha(button.gt_button, button.alphaDown);
						// SendMessage runs on every frame the button is held, not only on the
						// press. A non-null paramFunction is passed as the argument, and a missing
						// receiver is ignored.
						if (button.targetObject != null && button.targetFunction.Length > 0) {
							if (button.paramFunction != null) {
								button.targetObject.SendMessage(button.targetFunction, button.paramFunction, SendMessageOptions.DontRequireReceiver);
							} else {
								button.targetObject.SendMessage(button.targetFunction, SendMessageOptions.DontRequireReceiver);
							}
						}
					}
				}
				
				// Flags are only ever set inside this loop, so any touch that holds a button keeps
				// it pressed, whichever touch it is.
				if (layout.gt_shiftUp != null && layout.gt_shiftUp.HitTest(touchPos)) {
					upB = true;
					SetAlpha(layout.gt_shiftUp, layout.shiftUpAlphaDown);
				}
				
				if (layout.gt_shiftDwn != null && layout.gt_shiftDwn.HitTest(touchPos)) {
					downB = true;
					SetAlpha(layout.gt_shiftDwn, layout.shiftDownAlphaDown);
				}
				
				if (layout.gt_accel != null && layout.gt_accel.HitTest(touchPos)) {
					throttle = true;
					SetAlpha(layout.gt_accel, layout.accelAlphaDown);
				}
				
				if (layout.gt_brake != null && layout.gt_brake.HitTest(touchPos)) {
					brake = true;
					SetAlpha(layout.gt_brake, layout.brakeAlphaDown);
				}
				
				if (layout.gt_handBrake != null && layout.gt_handBrake.HitTest(touchPos)) {
					handBrake = true;
					SetAlpha(layout.gt_handBrake, layout.handBrakeAlphaDown);
				}
				
				if (layout.gt_nitro != null && layout.gt_nitro.HitTest(touchPos)) {
					nitro = true;
					SetAlpha(layout.gt_nitro, layout.nitroAlphaDown);
				}
				
				if (layout.gt_clutch != null && layout.gt_clutch.HitTest(touchPos)) {
					clutchs = true;
					SetAlpha(layout.gt_clutch, layout.clutchAlphaDown);
				}
				
				// Touch steering sector
				if (layout.touchSteering != null && layout.rTouchStrSector.Contains(guiPos)
				    	&& layout.mobileType == MobileType.TouchSteering) {
					// rTouchStrSector is assigned in OnGUI, so this test uses the rectangle from
					// the most recent GUI pass. The first frame a touch lands in the sector
					// records its position as the wheel centre.
					touchSteeringHit = true;
					if (layout.wasLastTouchStr == false) {
						layout.wasLastTouchStr = true;
						layout.touchSteeringFirstHitPos = touch.position;
					}
					// Horizontal drag from that centre, divided by touchSteeringLength, gives the
					// input. Example: length 90 and a 45-pixel drag to the right give 0.5, clamped
					// to ±1.
					steerInput = Mathf.Clamp((touch.position.x - layout.touchSteeringFirstHitPos.x) / layout.touchSteeringLength, -1, 1);
				}
				
				// Steering buttons set full lock directly. Within one frame, a later touch
				// overrides an earlier value, and the left button, tested after the right, wins
				// for the same touch.
				if (layout.gt_rbuttonSteering != null && layout.gt_rbuttonSteering.HitTest(touchPos)) {
					steerInput = 1f;
					rSteer = true;
					SetAlpha(layout.gt_rbuttonSteering, layout.rbuttonSteeringAlphaDown);
				}
				
				if (layout.gt_lbuttonSteering != null && layout.gt_lbuttonSteering.HitTest(touchPos)) {
					steerInput = -1f;
					lSteer = true;
					SetAlpha(layout.gt_lbuttonSteering, layout.lbuttonSteeringAlphaDown);
				}
			}
			
			// Clearing the latch once no touch holds the button lets the next press shift again.
			if (!upB) {
				lastUpB = false;
			}
			if (!downB) {
				lastDownB = false;
			}
			
			// When no touch is in the sector, the drag origin is dropped, so the next touch starts
			// a new centre and OnGUI stops drawing the wheel.
			if (!touchSteeringHit && layout.mobileType == MobileType.TouchSteering) {
				layout.wasLastTouchStr = false;
				steerInput = 0f;
			}
			
		} else {
			// With no touches, the main outputs are zeroed outright rather than ramped down;
			// clutchInput still ramps below.
			layout.wasLastTouchStr = false;
			steerInput = 0f;
			Car.Steering = 0;
			Car.Brake = 0;
			Car.Throttle = 0;
			Car.Handbrake = 0;
			lastDownB = false;
			lastUpB = false;
		}
		
		// Restore the alpha of released buttons
		if (layout.gt_shiftUp != null && !upB) {
			// Restores the idle alpha of every fixed button that no touch held this frame.
			SetAlpha(layout.gt_shiftUp, layout.shiftUpAlpha);
		}
		if (layout.gt_shiftDwn != null && !downB) {
			SetAlpha(layout.gt_shiftDwn, layout.shiftDownAlpha);
		}
		if (layout.gt_accel != null && !throttle) {
			SetAlpha(layout.gt_accel, layout.accelAlpha);
		}
		if (layout.gt_brake != null && !brake) {
			SetAlpha(layout.gt_brake, layout.brakeAlpha);
		}
		if (layout.gt_handBrake != null && !handBrake) {
			SetAlpha(layout.gt_handBrake, layout.handBrakeAlpha);
		}
		if (layout.gt_nitro != null && !nitro) {
			SetAlpha(layout.gt_nitro, layout.nitroAlpha);
		}
		if (layout.gt_clutch != null && !clutchs) {
			SetAlpha(layout.gt_clutch, layout.clutchAlpha);
		}
		if (layout.gt_rbuttonSteering != null && !rSteer) {
			SetAlpha(layout.gt_rbuttonSteering, layout.rbuttonSteeringAlpha);
		}
		if (layout.gt_lbuttonSteering != null && !lSteer) {
			SetAlpha(layout.gt_lbuttonSteering, layout.lbuttonSteeringAlpha);
		}
		
		#region Nitro
		// Nitro follows the touch state each frame unless overrideNitroInput is set.
		if(!overrideNitroInput){
			carInputs.activateNitro = nitro;
		}
		#endregion
		
		// Throttle
		if(throttle){
			// Throttle, brake, handbrake and clutch use the same ramps as the key reader, driven
			// here by the touch flags.
			Car.Throttle += Time.deltaTime / throttleTime;
			if(Car.ThrottleInput < 0){
				Car.ThrottleInput = 0;
			}
			Car.ThrottleInput += Time.deltaTime / throttleTime;
		}else{
			Car.Throttle -= Time.deltaTime / throttleReleaseTime;
		}
		Car.Throttle = Mathf.Clamp01(Car.Throttle);
		
		// Brakes
		if(brake){
			if(drivetrain != null && drivetrain.slipRatio < 0.2f){
				Car.Brake += Time.deltaTime / throttleTime;
			}else{
				Car.Brake += Time.deltaTime / throttleTimeTraction;
			}
		}else{
			if(drivetrain != null && drivetrain.slipRatio < 0.2f){
				Car.Brake -= Time.deltaTime / throttleReleaseTime;
			}else{
				Car.Brake -= Time.deltaTime / throttleReleaseTimeTraction;
			}
		}
		Car.Brake = Mathf.Clamp01(Car.Brake);
		
		// Handbrake
		Car.Handbrake = Mathf.Clamp01(Car.Handbrake + (handBrake ? Time.deltaTime / handbrakeTime : -Time.deltaTime / handbrakeReleaseTime));
		
		// Clutch
		if(clutchs){
			clutchInput -= Time.deltaTime / clutchTime;
		}else{
			clutchInput += Time.deltaTime / clutchReleaseTime;
		}
		clutchInput = Mathf.Clamp01(clutchInput);
		
		// Shifting, once per press
		if(upB && !lastUpB){
			// Shifts once per press; the latch set here blocks repeats until the button is
			// released.
			carInputs.shiftUp();
			lastUpB = true;
		}
		if(downB && !lastDownB){
			carInputs.shiftDown();
			lastDownB = true;
		}
		
		// Steering
		switch(layout.mobileType){
			
			// Tilt steering filters one acceleration axis, applies the dead zone and scales by
			// steerSensitivity. Inside the dead zone, Car.Steering keeps last frame's value.
			case MobileType.AccelerometerX:
			case MobileType.AccelerometerY:
				if (layout.mobileType == MobileType.AccelerometerX){
					steerInput = LowPassFilterAccelerometer(Input.acceleration.x, ref layout.lowPassValue, layout.LowPassFilterFactor);
				}else if (layout.mobileType == MobileType.AccelerometerY){
					steerInput = LowPassFilterAccelerometer(Input.acceleration.y, ref layout.lowPassValue, layout.LowPassFilterFactor);
				}
				if (steerInput > layout.accelerometerDeadZone || steerInput < -layout.accelerometerDeadZone){
					steerInput = Mathf.Sign(steerInput) * (Mathf.Abs(steerInput) - layout.accelerometerDeadZone) / (1 - layout.accelerometerDeadZone);
					Car.Steering = steerInput * layout.steerSensitivity;
				}
				break;
			
			case MobileType.TouchSteering:
			case MobileType.ButtonsSteering:
				// With accelerometerSettings set, touch or button steering goes straight through
				// the dead-zone mapping with no ramp and is reset to 0 inside the zone. Otherwise
				// CarControllerDigitalMobileInputs ramps it.
				if (layout.accelerometerSettings == true){
					if (steerInput > layout.accelerometerDeadZone || steerInput < -layout.accelerometerDeadZone){
						steerInput = Mathf.Sign(steerInput) * (Mathf.Abs(steerInput) - layout.accelerometerDeadZone) / (1 - layout.accelerometerDeadZone);
						Car.Steering = steerInput * layout.steerSensitivity;
					}else{
						Car.Steering = 0;
					}
				}else{
					CarControllerDigitalMobileInputs(steerInput);
				}
				break;
		}
		
		// Send input to cars dynamics controller
		if(!carInputs.auto2){
			// Same auto-flag gating as the other readers; the mobile path handles no engine start
			// or siren input.
			carInputs.inputSteer = Car.Steering;
		}
		if(!carInputs.auto1){
			carInputs.brake = Car.Brake;
		}
		if (!carInputs.auto3){
			carInputs.inputTorque = Car.Throttle;	
		}
		carInputs.handbrake = Car.Handbrake;
		carInputs.inputClutch = clutchInput;
	}
	
	/// <summary>
	/// Ramps Car.Steering toward myInput with the same speed-dependent rates and drift correction
	/// as the key reader. myInput may be fractional, as with touch drag, and the ramp stops exactly
	/// at it.
	/// </summary>
	void CarControllerDigitalMobileInputs(float myInput) {
		Vector3 relative = myTransform.forward;
		
		float velo = body.velocity.magnitude;
		
		Vector3 velo2 = body.velocity * (1/velo);
		
		float driftAngle =	-Mathf.Asin(Mathf.Clamp(Vector3.Cross(velo2, relative).y, -1, 1));
		
		// Drift reference as in the other readers, forced to 0 below 1 unit per second.
		float sa1 = (driftAngle/(carInputs.maxSteerLock * Mathf.Deg2Rad));
		
		if(velo < 1f){
			sa1 = 0;
		}
		
		float target = myInput;
		
		if(target < Car.Steering){
			
			float sa2 = Car.Steering > 0 ? 1 / (steerReleaseTime+(veloSteerReleaseTime*velo)) : 1 / (steerTime+(veloSteerTime*velo));
			if(Car.Steering > sa1){
				sa2 *= 1 + (Car.Steering-sa1)*steerCorrectionFactor;
			}
			Car.Steering -= sa2 * Time.deltaTime;
			
			if(target > Car.Steering){
				Car.Steering = target;	
			}
			
		}else if(target > Car.Steering){
			
			float sa2 = Car.Steering < 0 ? 1 / (steerReleaseTime+(veloSteerReleaseTime*velo)) : 1 / (steerTime+(veloSteerTime*velo));
			if(Car.Steering < sa1){
				sa2 *= 1 + (sa1-Car.Steering)*steerCorrectionFactor;
			}
			
			Car.Steering += sa2 * Time.deltaTime;
			
			if(target < Car.Steering){
				Car.Steering = target;			
			}
		}
	}
	
	/// <summary>
	/// Color is a struct, so the colour is copied, changed and assigned back; assigning
	/// element.color.a directly would not compile.
	/// </summary>
	private void SetAlpha(GUITexture element, float alpha) {
		Color color = element.color;
		color.a = alpha;
		element.color = color;
	}

	/// <summary>
	/// Exponential smoothing: each call moves lowPassValue by the fraction LowPassFilterFactor
	/// toward input and returns the result. With factor 1/60 and a step from 0 to 1, one call gives
	/// about 0.017 and 60 calls about 0.63. It runs once per frame, so the settling time in seconds
	/// depends on the frame rate.
	/// </summary>
	private float LowPassFilterAccelerometer (float input, ref float lowPassValue, float LowPassFilterFactor) {
		lowPassValue = Mathf.Lerp(lowPassValue, input, LowPassFilterFactor);
		return lowPassValue;
	}
	/// <summary>
	/// Serialized settings and runtime state of one mobile layout. InitializeInputs builds
	/// GUITextures from the icons, sizes and positions, and the mobile reader and OnGUI read the
	/// gt_ fields and the touch-steering state.
	/// </summary>
	[System.Serializable]
	public class IRDSMobileControlers {
		
		public string layoutName = "New Layout";
		
		/// <summary>
		/// When set, sizes are scaled by the screen size divided by autoResizeBaseResolution.
		/// </summary>
		public bool autoResize;
		public Vector2 autoResizeBaseResolution = new Vector2(1024,768);
		
		/// <summary>
		/// The alpha fields are the GUITexture colour alpha when idle and when touched. All
		/// fixed-button defaults are 0.35, so a press shows no change until they are edited.
		/// </summary>
		public Texture2D accelIcon;
		public MobileType mobileType= 	MobileType.TouchSteering;
		public float accelAlpha =  0.35f;
		public float accelAlphaDown = 0.35f;
		public float brakeAlpha = 0.35f;
		public float brakeAlphaDown = 0.35f;
		public Texture2D brakeIcon;
		public float handBrakeAlpha = 0.35f;
		public float handBrakeAlphaDown = 0.35f;
		public Texture2D handBrakeIcon;
		public float shiftUpAlpha = 0.35f;
		public float shiftUpAlphaDown = 0.35f;
		public Texture2D shiftUpIcon;
		public float shiftDownAlpha = 0.35f;
		public float shiftDownAlphaDown = 0.35f;
		public Texture2D shiftDwnIcon;
		/// <summary>
		/// Alpha of the steering wheel that OnGUI draws; it has no pressed variant.
		/// </summary>
		public float touchSteeringAlpha = 0.35f;
		public Texture2D touchSteering;
		public float rbuttonSteeringAlpha = 0.35f;
		public float rbuttonSteeringAlphaDown = 0.35f;
		public Texture2D rbuttonSteering;
		public float lbuttonSteeringAlpha = 0.35f;
		public float lbuttonSteeringAlphaDown = 0.35f;
		public Texture2D lbuttonSteering;
		public float clutchAlpha= 0.35f;
		public float clutchAlphaDown = 0.35f;
		public Texture2D clutchIcon;
		public float nitroAlpha = 0.35f;
		public float nitroAlphaDown = 0.35f;
		public Texture2D nitroIcon;
		//TOUCH AREAS
		public bool testSector;
		/// <summary>
		/// testSector makes OnGUI draw the touch-steering texture over the whole sector.
		/// accelerometerSettings switches touch and button steering from ramping to direct
		/// dead-zone mapping.
		/// </summary>
		public bool accelerometerSettings;
		/// <summary>
		/// Button positions are viewport fractions with y counted from the top and are clamped on
		/// build. Sizes are in pixels and are scaled when autoResize is set.
		/// </summary>
		public Vector2 clutchPos = Vector2.zero;   
		public Vector2 clutchSize = new Vector2(50,50);
		public Vector2 nitroPos = Vector2.zero;
		public Vector2 nitroSize = new Vector2(50,50);


		
		public Vector2 accelPos = Vector2.zero;  
		public Vector2 accelSize = new Vector2(50,50);
		public Vector2 brakePos = Vector2.zero;
		public Vector2 brakeSize = new Vector2(50,50);
		public Vector2 handBrakePos = Vector2.zero;
		public Vector2 handBrakeSize = new Vector2(50,50);
		public Vector2 shiftUpPos = Vector2.zero;
		public Vector2 shiftUpSize = new Vector2(50,50);
		public Vector2 shiftDownPos = Vector2.zero;
		public Vector2 shiftDownSize = new Vector2(50,50);
		public Vector2 touchSteeringPos = Vector2.zero;
		public Vector2 touchSteeringSize = new Vector2(50,50);
		/// <summary>
		/// Unlike the button positions, the sector position and size are fractions of the screen,
		/// which OnGUI multiplies by Screen.width and Screen.height.
		/// </summary>
		public Vector2 touchSteeringSectorPos = Vector2.zero;
		public Vector2 touchSteeringSectorSize = new Vector2(250,250);
		/// <summary>
		/// touchSteeringMaxAngle is the wheel rotation in degrees at full steering input, and
		/// touchSteeringLength is the drag in pixels that reaches full input.
		/// </summary>
		public float touchSteeringMaxAngle = 90;
		public float touchSteeringLength = 90;
		public Vector2 rbuttonSteeringPos = Vector2.zero;
		public Vector2 rbuttonSteeringSize = new Vector2(50,50); 
		public Vector2 lbuttonSteeringPos = Vector2.zero; 
		public Vector2 lbuttonSteeringSize = new Vector2(50,50);

		
		//usefull for controlings inputs 
		public Rect rAccel;
		public Rect rBrake;
		public Rect rHandBrake;
		public Rect rShiftUp;
		public Rect rShiftDown;
		public Rect rTouchStr;
		/// <summary>
		/// Sector rectangle in GUI pixels, rebuilt by OnGUI on every GUI pass and tested by the
		/// mobile reader.
		/// </summary>
		public Rect rTouchStrSector;
		/// <summary>
		/// Screen position of the first touch in the sector, in Unity's y-up touch coordinates;
		/// wasLastTouchStr tells whether it belongs to a touch still in the sector.
		/// </summary>
		public Vector2 touchSteeringFirstHitPos = -Vector2.one;
		public bool wasLastTouchStr;
		public Rect rRBtnStr;
		public Rect rLBtnStr;
		public Rect rClutch;
		public Rect rNitro;

		//if is accelerometer , this  are the values used
		public float accelerometerDeadZone = 0.01f;
		/// <summary>
		/// Tilt filter settings. The factor is AccelerometerUpdateInterval divided by
		/// LowPassKernelWidthInSeconds and is set once in InitializeInputs, unlike the raw axis
		/// factors, and lowPassValue is the running filtered tilt.
		/// </summary>
		public float AccelerometerUpdateInterval = 1.0f / 60.0f;
		public float LowPassKernelWidthInSeconds = 1.0f;
		public float LowPassFilterFactor;
		//final lowPAssValue
		public float lowPassValue;

		/// <summary>
		/// Scales tilt steering and direct touch steering after the dead zone; the ramped touch
		/// path does not use it.
		/// </summary>
		public float steerSensitivity = 1;

		[SerializeField]
		public List<IRDSAditionalButtons> customButtons = new List<IRDSAditionalButtons>();
		/// <summary>
		/// GUITextures created by InitializeInputs. Null checks on them decide which buttons the
		/// mobile reader tests and restores.
		/// </summary>
		public GUITexture gt_accel;
		public GUITexture gt_brake;
		public GUITexture gt_handBrake;
		public GUITexture gt_shiftUp;
		public GUITexture gt_shiftDwn;
		public GUITexture gt_touchSteering;
		public GUITexture gt_rbuttonSteering;
		public GUITexture gt_lbuttonSteering;
		public GUITexture gt_clutch;
		public GUITexture gt_nitro;
		
	}
	/// <summary>
	/// Filter and shaping settings for one analogue axis in the axis reader: updateInterval ÷
	/// LowPassKernelWidthInSeconds gives the smoothing factor, deadZone is cut off and the rest
	/// rescaled, and sensitivity multiplies the result.
	/// </summary>
	[System.Serializable]
	public class IRDSAnalogueRawInputs {
		public bool analogRawInputs;
		public float updateInterval = 1.0f / 60.0f;
		public float deadZone = 0.01f;
		public float LowPassKernelWidthInSeconds = 1.0f;
		public float LowPassFilterFactor;
		public float lowPassValue;
		public float sensitivity = 1;
	}
	
	/// <summary>
	/// One extra on-screen button that sends a message to targetObject while touched.
	/// </summary>
	[System.Serializable]
	public class IRDSAditionalButtons {
		public GUITexture gt_button;
		public Texture2D texture;
		public string targetFunction = string.Empty;
		public GameObject targetObject;
		/// <summary>
		/// Declared as object, which Unity's serializer does not store, so it stays null unless
		/// code assigns it at runtime. When it is null, the message is sent without an argument.
		/// </summary>
		public object paramFunction;
		public ParameterType parameterType;
		public Vector2 size = Vector2.zero;
		public Vector2 position = Vector2.zero;
		public float alpha = 0.35f;
		/// <summary>
		/// Unlike the fixed buttons, custom buttons default to full alpha while pressed.
		/// </summary>
		public float alphaDown = 1.0f;
		/// <summary>
		/// Set by the mobile reader on each frame a touch holds the button.
		/// </summary>
		public bool pressed;
	}


	/// <summary>
	/// Draws the touch-steering wheel for a player-driven Mobile car with a valid layout index.
	/// Only the TouchSteering type draws anything, and the sector rectangle the mobile reader tests
	/// against is rebuilt here on every GUI pass.
	/// </summary>
	public void OnGUI() {
		if (mobileControlSelected < mobileControls.Count && carInputs.carPilot == true && controlType == ControlType.Mobile) {
			Color originalColor = GUI.color;
			switch (mobileControls [mobileControlSelected].mobileType) {
		
				case MobileType.TouchSteering:
					
					// Sector position and size are screen fractions converted to pixels, with x
					// and y clamped to keep the sector on screen. Example: on a 1000 px wide
					// screen, pos.x 0.8 and size.x 0.3 give 800, which is capped at 700, with a
					// width of 300.
					mobileControls[mobileControlSelected].rTouchStrSector = new Rect (
						Mathf.Clamp (Screen.width * mobileControls[mobileControlSelected].touchSteeringSectorPos.x, 0, Screen.width - Screen.width * mobileControls[mobileControlSelected].touchSteeringSectorSize.x), 
				        Mathf.Clamp(Screen.height * mobileControls[mobileControlSelected].touchSteeringSectorPos.y, 0, Screen.height - Screen.height * mobileControls[mobileControlSelected].touchSteeringSectorSize.y), 
				        (Screen.width * mobileControls[mobileControlSelected].touchSteeringSectorSize.x), 
				        (Screen.height * mobileControls[mobileControlSelected].touchSteeringSectorSize.y));
					// Debug view of the sector, drawn with the steering texture.
					if (mobileControls[mobileControlSelected].testSector == true) {
						GUI.DrawTexture (mobileControls[mobileControlSelected].rTouchStrSector, mobileControls[mobileControlSelected].touchSteering);
					}
					if ((mobileControls[mobileControlSelected].touchSteering != null) && mobileControls[mobileControlSelected].wasLastTouchStr == true) {
						 
						// The wheel is centred on the first touch. Subtracting half the width and
						// adding half the height (y up) gives its top-left corner in touch
						// coordinates.
						mobileControls[mobileControlSelected].touchSteeringPos = new Vector2 (
					 mobileControls[mobileControlSelected].touchSteeringFirstHitPos.x -
					 mobileControls[mobileControlSelected].touchSteeringSize.x / 2, 
					 mobileControls[mobileControlSelected].touchSteeringFirstHitPos.y + 
					 mobileControls[mobileControlSelected].touchSteeringSize.y / 2);
							GUI.color = new Color (1, 1, 1, mobileControls [mobileControlSelected].touchSteeringAlpha);
						
						// Screen.height − y converts that corner into GUI coordinates, where y
						// grows downward.
						mobileControls [mobileControlSelected].rTouchStr = new Rect (
						mobileControls [mobileControlSelected].touchSteeringPos.x,
						Screen.height - mobileControls [mobileControlSelected].touchSteeringPos.y,
						mobileControls [mobileControlSelected].touchSteeringSize.x, 
						mobileControls [mobileControlSelected].touchSteeringSize.y);
						
						// This pivot works out to the first touch point in GUI coordinates.
						Vector2 touchPos = new Vector2 (
						                       mobileControls [mobileControlSelected].touchSteeringPos.x + 
						                       mobileControls [mobileControlSelected].touchSteeringSize.x / 2,
						                       Screen.height - mobileControls [mobileControlSelected].touchSteeringPos.y + 
						                       mobileControls [mobileControlSelected].touchSteeringSize.y / 2);
						// Rotates the next draw by carInputs.inputSteer, the value last sent,
						// times touchSteeringMaxAngle degrees; 0.5 with 90 gives 45°.
						GUIUtility.RotateAroundPivot (carInputs.inputSteer * 
						                              mobileControls [mobileControlSelected].touchSteeringMaxAngle, touchPos);
						GUI.DrawTexture (mobileControls [mobileControlSelected].rTouchStr, mobileControls [mobileControlSelected].touchSteering);
					
					}
					break;
				
			}
			// Restores the GUI.color that was changed for the wheel's alpha.
			GUI.color = originalColor;
		}
	}
}
