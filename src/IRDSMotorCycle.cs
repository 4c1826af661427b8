/*
 * Makes a two-wheeled vehicle behave like a motorcycle. Each physics step it raises angular drag
 * at speed, and while both wheels touch ground it applies a roll torque that rights the bike plus
 * a lean torque driven by steering input. Each frame it narrows the front wheel's and visuals'
 * steering limit as speed rises. Start expects the root's IRDSCarControllInput to supply one front
 * and one rear wheel.
 */
using UnityEngine;

public class IRDSMotorCycle : MonoBehaviour {

	public float maxSpeedSteerAngle = 150;
	public float maxSteerAngle = 30;
	public float minSteerAngle = 1;
	public float minLeanForceMultiplier = 5;
	public float maxLeamForceMultiplier = 35;
	public float maxLeanSpeed = 150;
	public float minStabilizerForceMultplier = 1;
	public float maxStabilizerForceMultplier = 2;

	float curSpeed;
	float steerAngle;

	IRDSCarControllInput carInput;

	IRDSWheel wheelFront;
	IRDSWheel wheelRear;
	IRDSCarVisuals carVisuals;
	Rigidbody myRigidbody;

	// Use this for initialization
	void Start () {
		myRigidbody = GetComponent<Rigidbody>();
		carInput = transform.root.GetComponent<IRDSCarControllInput>();
		carVisuals = transform.root.GetComponent<IRDSCarVisuals>();

		foreach(IRDSWheel wheel in carInput.GetIRDSWheels()){
			if(wheel.isFront){
				wheelFront = wheel;
				steerAngle = wheelFront.GetMaxSteeringAngle();
			}else{
				wheelRear = wheel;
			}
		}
	}

	void FixedUpdate(){
		// Scaled by 3.6 from m/s to km/h, so the speed thresholds below are in km/h.
		curSpeed = carInput.GetCarSpeed() * 3.6f;

		bool frontWheelOnGround = wheelFront.GetOnGround();

		
		if(curSpeed > 50 && frontWheelOnGround){
			myRigidbody.angularDrag = 8;
		}else if(curSpeed > 50 && !frontWheelOnGround){
			myRigidbody.angularDrag = 3;
		}

		if(frontWheelOnGround && wheelRear.GetOnGround()){
			// Signed roll in degrees between world up and the bike's up, measured around its
			// forward axis.
			float angle = AngleSigned(Vector3.up,transform.up,transform.forward); 
			if(angle != 0){
				// Righting is strongest when slow and not steering; above 50 the factor goes
				// negative and Lerp clamps it to the minimum.
				float stabilizerEffectiveness = Mathf.Lerp(minStabilizerForceMultplier,maxStabilizerForceMultplier,
				                                           (1-curSpeed/50)*(1-Mathf.Abs(carInput.GetSteerInput())));
				myRigidbody.AddRelativeTorque(Vector3.forward * myRigidbody.mass * stabilizerEffectiveness * (-angle/10));

				if(Mathf.Abs(angle) < 45 && curSpeed > 10){
					float leanForceMultiplier = Mathf.Lerp(-(minLeanForceMultiplier),-(maxLeamForceMultiplier),(1-(Mathf.Abs(angle)/45)-(1-((curSpeed+15)/(maxLeanSpeed)))));
					myRigidbody.AddRelativeTorque(Vector3.forward * myRigidbody.mass * leanForceMultiplier * carInput.GetSteerInput());
				}

				myRigidbody.angularDrag = Mathf.Lerp(1,8,Mathf.Abs(angle)/(60));
			}else{
				myRigidbody.angularDrag = Mathf.Lerp(1,8,Mathf.Abs(angle)/(60));
			}
		}else{

		}
	}
	
	// Update is called once per frame
	void Update () {
		wheelFront.SetMaxSteeringAngle(steerAngle);
		carVisuals.SetVisualSteeringMaxAngle(steerAngle);

		// At speed 0 the limit is 30; at 75 it is 15.5; at 150 or more it clamps to 1.
		steerAngle = Mathf.Lerp(minSteerAngle,maxSteerAngle,1-(curSpeed/maxSpeedSteerAngle));
	}
	
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
    }
}
