using UnityEngine;

/************************************************
This is a simplified Vehicle Physics script, to be used with 
the Drivetrain script. Instead of simulating each wheel, it
applies engine, steering, brake and grip forces directly to
the car body. It is better suited for consoles or mobile
platforms, where the extra computation power is needed elsewhere.
It disables the wheel scripts and their wheel colliders.
************************************************/
public class IRDSSimplePhysics : MonoBehaviour 
{   
	public enum DrivetrainType
	{
		FWD, RWD, AWD
	};
	
	public DrivetrainType drivetrainType = DrivetrainType.RWD;
	
	[HideInInspector] //automagically linked to rigidbody
	public Rigidbody body;
	
	Transform myTransform;
	float engineTorque;
	float ratio;
	float wheelRadius = 0.31f; //not very accurate for RWD/AWD but I'll take that for the speed
	
	private IRDSDrivetrain drivetrain;
	private IRDSCarControllInput carInputs;
	
	private float currentTireForce;
	
	private float wheelSpinSpeed;
	private float engineWheelSpeedDiff;
	
	Vector3 velo = Vector3.zero;
	Vector3 engineForce = Vector3.zero;
	Vector3 impulse = Vector3.zero;
	
	Vector3 vector3F = Vector3.forward;
	
	[HideInInspector]
	public PhysicMaterial contactMaterial;
	private Rigidbody[] bodies;
	private Vector3 tempVec;
	private Vector3 flatVelo;
	private Vector3 flatDir;
	private float slideSpeed;
	private float actualGrip;
	Vector3 dir;
	
	public float steerSpeed = 3f;
	public float lateralGripHighSpeed = 1f;
	public float lateralGripLowSpeed = 1f;
	public float antiSpinMultiplier = 1f;
	public float minSpeedToSteer = 0.2f;
	public float brakeTorque = 150f;
	public float longitudinalMaxForce = 150f;
	
	[HideInInspector]
	public float steering;
	[HideInInspector]
	public bool onGround;
	float myAccel;
	float lastSpeed;
	float speed;
	float mySpeed;
	[HideInInspector]
	public float brake;
	[HideInInspector]
	public float rotation;
	Vector3 localspeed;
	public float longSlip;
	[HideInInspector]
	public float lateralSlip;
	private float halfMaxTireForce;
	Vector3 vector3R = Vector3.right;
	void Awake()
	{
		if (!this.enabled)
			return; 
		
		drivetrain = (IRDSDrivetrain)GetComponent(typeof(IRDSDrivetrain));
		carInputs = (IRDSCarControllInput)GetComponent(typeof(IRDSCarControllInput));
		body = (Rigidbody)GetComponent(typeof(Rigidbody));
		myTransform = transform;
		carInputs.useSimplePhysics = true;
		drivetrain.useSimplePhysics = true;
		
		for (int i = 0; i < (carInputs.wheels.Length); i++)
		{
			carInputs.wheels[i].enabled = false;
			try
			{
				carInputs.wheels[i].GetComponent<WheelCollider>().enabled = false;
			}
			catch
			{
				continue;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		halfMaxTireForce = longitudinalMaxForce / 2f;
		
		if (drivetrain)
		{
			drivetrain.onEngineSpeedUpdate = new IRDSDrivetrain.OnEngineSpeedUpdate(this.EngingeSpeedUpdate);
			drivetrain.onEngineTorqueUpdate = new IRDSDrivetrain.OnEngineTorque(this.GetTorqueAndRatio);
		}
		
		if (carInputs)
		{
			carInputs.onInputsUpdate = new IRDSCarControllInput.OnInputsUpdate(this.GetInputs);
		}
		
		if (lateralGripHighSpeed > 1.0f)
			lateralGripHighSpeed = 1.0f;
	}
	
	public void EngingeSpeedUpdate(out float wheelsAngularVelocity,float engineAngularVelo)
	{
		wheelSpinSpeed = engineAngularVelo / ratio;
		float myWheelSpeed = Mathf.Max(localspeed.z,1) / wheelRadius;
		
		if (ratio == 0)
			wheelSpinSpeed = 0;
		
		engineWheelSpeedDiff = (wheelSpinSpeed - myWheelSpeed) / Mathf.Max(wheelSpinSpeed, 1);
		
		longSlip += engineWheelSpeedDiff;
		
		if (longSlip > 20)
			longSlip = 20;
		
		if (longSlip < 0)
			longSlip = 0;
		
		wheelsAngularVelocity = wheelSpinSpeed - (myWheelSpeed*engineWheelSpeedDiff);
	}
	
	public void GetTorqueAndRatio(float eTorque, float eRatio)
	{
		engineTorque = eTorque;
		ratio = eRatio;
	}
	
	public void GetInputs(float steeringInput, float throttleInput, float brakeInput, float handBrakeInput)
	{
		steering = steeringInput;
		brake = Mathf.Clamp01(brakeInput+handBrakeInput);
	}
	
	//this function is called be me and it is the simplified physics, used to calculate 
	//values and use in the fixed update on every tick
	void SuperSimplePhysicsUpdate()
	{
		velo = body.velocity;
		localspeed = myTransform.InverseTransformDirection(body.velocity);
		
		#region simplified-physicsupdate
		//overly simplified physics because I want a smoother car motion
		
		//set flat velocity (only forward/backwards motion)
		tempVec = new Vector3(velo.x, 0, velo.z);
		flatVelo = tempVec;
		
		//set forward motion
		dir = myTransform.TransformDirection(vector3F);
		
		//set actual direction, as normalized forward
		tempVec = new Vector3(dir.x, 0, dir.z);
		flatDir = Vector3.Normalize(tempVec);
		
		//calculate the side motion to dampen out sliding while turning
		Vector3 r = myTransform.TransformDirection (vector3R);
		slideSpeed = Vector3.Dot(r, flatVelo);
		
		speed = mySpeed = (flatVelo).magnitude;
		
		if (engineTorque > longitudinalMaxForce && mySpeed > 0.2f)
		{
			if (longSlip > 20)
				longSlip = 20;
			
			engineTorque = longitudinalMaxForce;		
		}
		else
		{
			if (mySpeed <= 0.2f) //to avoid extremely-long standing still slowdown
				engineTorque *= 2f;
			
			if (longSlip > 20)
				longSlip = 20;
			
			if (longSlip > 0)
				longSlip -= 1.5f;
			
			if (longSlip < 0)
				longSlip = 0;
		}
		
		//calculate current tire force, using tire tread coefficient as force offset
		float mul = contactMaterial != null ? contactMaterial.dynamicFriction : 1f;
		
		currentTireForce = ((engineTorque) * (1-Mathf.Clamp(engineWheelSpeedDiff,0,0.1f)) * mul);
		
		if (currentTireForce < 0)
			currentTireForce = 1;
		
		//calculate the engine force along the flat forward direction
		if (ratio != 0)
			engineForce = flatDir * currentTireForce * ratio / wheelRadius;
		else
			engineForce = Vector3.zero;
		
		lateralSlip = Mathf.Abs(slideSpeed / 3f);
		actualGrip = Mathf.Lerp(lateralGripLowSpeed,lateralGripHighSpeed,mySpeed * 0.02f) * mul;
		impulse = r * -((slideSpeed/Time.deltaTime) * body.mass * actualGrip);
		
		//end simplified physics
		#endregion
	}
	
	//the wheels' contact: the car is on the ground while any wheel touches solid ground that is not the
	//car itself, and takes the surface under the first such wheel as its contact material
	void WheelsContact()
	{
		onGround = false;
		contactMaterial = null;
		Vector3 up = myTransform.up;
		for (int i = 0; i < carInputs.wheels.Length; i++)
		{
			IRDSWheel wheel = carInputs.wheels[i];
			RaycastHit[] hits = Physics.RaycastAll(wheel.transform.position + up * wheel.radius, -up, wheel.suspensionTravel + 2 * wheel.radius);
			float nearest = float.MaxValue;
			foreach (RaycastHit hit in hits)
			{
				if (hit.collider.isTrigger || hit.collider.attachedRigidbody == body || hit.distance >= nearest)
					continue;
				nearest = hit.distance;
				if (!onGround)
					contactMaterial = hit.collider.sharedMaterial;
			}
			if (nearest < float.MaxValue)
				onGround = true;
		}
	}
	
	// FixedUpdate is called once per physics step
	void FixedUpdate () {
		WheelsContact();
		SuperSimplePhysicsUpdate(); //run each FixedUpdate to only calculate each tick
		if (!onGround)
			return;
		
		float myTimeDelta = Time.deltaTime; //run on fixedUpdate to be frame rate independent, but relative to the whole second (non fixed)
		float myFixedFactor = (0.02f / Time.fixedDeltaTime); //this will upscale everything to be as if we were at the 0.02f fixed update time
		
		//apply simplified forces
		body.AddForce(engineForce * myFixedFactor);
		
		//for steering, we rotate by the same amount as turn, this way the other forces apply normally
		if (mySpeed > minSpeedToSteer)
		{
			Quaternion turn = Quaternion.Euler(new Vector3(0f, Mathf.Sign(localspeed.z) * steerSpeed * steering, 0f));
			body.MoveRotation(body.rotation*turn);
		}
		
		if (brake > 0)
		{
			//apply brake force, if not too slow
			if (body.velocity.sqrMagnitude > 1)
			{				
				float dir = Mathf.Sign(localspeed.z); //set direction by getting local speed Z
				
				float target = brakeTorque * brake;
				
				//slightly slip the drivetrain for force feedback (helps out with drivetrain modules)
				if (target > halfMaxTireForce)
				{
					longSlip = (target-halfMaxTireForce)*Mathf.Clamp01(speed/10f)/halfMaxTireForce;
					
					if (longSlip > 20)
						longSlip = 20;
					
					target = halfMaxTireForce;
				}
				
				//apply force
				body.AddForce(dir * -flatDir   *   target * 10 * body.mass * Time.deltaTime * myFixedFactor);
			}
		}
		
		//only slow down car if speed is lower than 1 meter/second in case we're not applying brake force, since
		//we clamp to zero if speed if below 1
		if (body.velocity.sqrMagnitude <= 1)
		{
			if (brake > 0)
			{			
				//apply angular dampening
				body.AddTorque(-body.angularVelocity * body.mass * 10);
			
				body.AddForce(-body.velocity/myTimeDelta * body.mass * brake);
			}
		}
		
		if (body.velocity.sqrMagnitude > 1 || brake == 0)
		{
			//apply some angular dampening here to avoid spins when reaching too high speeds
			body.AddTorque(-new Vector3(0,body.angularVelocity.y, 0) * body.mass * 10 * antiSpinMultiplier);
			
			//apply sliding force
			body.AddForce(impulse);
		}
		
		float thatSpeed = Mathf.Sign(ratio) *  mySpeed * 1.6f * Time.deltaTime;	
		rotation += thatSpeed;
	}
}
