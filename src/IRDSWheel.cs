/*
 * One wheel of a car of the racing system: a raycast spring-damper suspension, the wheel's spin and
 * a tyre model (a simplified Pacejka "magic formula" over the a[] and b[] coefficients). Each fixed
 * step it finds the ground under the wheel, sizes the normal force from the spring, the damper and
 * suspensionForceInput (anti-roll bars), integrates the wheel's spin from driveTorque (set by
 * IRDSDrivetrain on the powered wheels), brake, handbrake and the tyre's own force, and applies the
 * normal, longitudinal and lateral forces to the car's Rigidbody at the contact point, scaled by the
 * surface's friction. Tyres warm up with sliding and, when wear is on, lose grip (b[2] falls).
 * Units: metres, newtons, seconds and kilograms; angularVelocity in rad/s, rotation in radians,
 * slipRatio and maxSlip as a fraction of the ground speed, slipAngle and maxAngle in degrees.
 * The physics uses the car body's axes and the wheel's position only, so the visuals may turn the
 * wheel's transform (camber) freely.
 */
using System;
using UnityEngine;

public class IRDSWheel : MonoBehaviour
{
	/// <summary>How IRDSCarVisuals places the wheel model (the physics is the same for all).</summary>
	public enum SuspensionType
	{
		Old, Basic, MacPherson, Double_Whishbone
	}

	/// <summary>A straight suspension: the wheel moves along the car's up axis.</summary>
	[Serializable]
	public class BasicSuspension
	{
		[NonSerialized] internal Vector3 origin;

		/// <summary>The wheel centre in the car's frame (its parent's) for a compression from 0 to 1.</summary>
		public Vector3 GetWheelPosition(float compression, float suspensionTravel)
		{
			return origin + Vector3.up * (compression * suspensionTravel);
		}
	}

	/// <summary>A strut with a lower arm: the hub swings inwards on the arm's arc and the strut tilts.</summary>
	[Serializable]
	public class MacPhersonSuspension
	{
		const float ArmLength = 0.35f, StrutLength = 0.55f;

		/// <summary>The strut's tilt about the car's forward axis, from the last GetWheelPosition.</summary>
		public Quaternion mountrot = Quaternion.identity;

		/// <summary>x and z: the wheel centre in the car's frame; y: its offset below the wheel's mount.</summary>
		public Vector3 GetWheelPosition(float compression, float suspensionTravel, Vector3 wheelLocalPosition, bool isLeft)
		{
			float y = (compression - 1f) * suspensionTravel;
			float inward = Arc(ArmLength, y + suspensionTravel * 0.5f);
			float side = isLeft ? 1f : -1f;
			mountrot = Quaternion.Euler(0f, 0f, side * Mathf.Atan2(inward, StrutLength) * Mathf.Rad2Deg);
			return new Vector3(wheelLocalPosition.x + side * inward, y, wheelLocalPosition.z);
		}
	}

	/// <summary>Two wishbones: the shorter upper one pulls the top of the wheel inwards as it moves.</summary>
	[Serializable]
	public class WishBoneSuspension
	{
		const float LowerArm = 0.4f, UpperArm = 0.28f, KnuckleHeight = 0.3f;

		/// <summary>The knuckle's tilt about the car's forward axis, from the last GetWheelPosition.</summary>
		public Quaternion mountrot = Quaternion.identity;

		/// <summary>x and z: the wheel centre in the car's frame; y: its offset below the wheel's mount.</summary>
		public Vector3 GetWheelPosition(float compression, Vector3 wheelLocalPosition, float suspensionTravel, bool isLeft)
		{
			float y = (compression - 1f) * suspensionTravel;
			float lower = Arc(LowerArm, y + suspensionTravel * 0.5f);
			float upper = Arc(UpperArm, y + suspensionTravel * 0.5f);
			float side = isLeft ? 1f : -1f;
			mountrot = Quaternion.Euler(0f, 0f, -side * Mathf.Atan2(upper - lower, KnuckleHeight) * Mathf.Rad2Deg);
			return new Vector3(wheelLocalPosition.x + side * lower, y, wheelLocalPosition.z);
		}
	}

	/// <summary>How far an arm of that length pulls its end inwards when it swings by height.</summary>
	static float Arc(float length, float height)
	{
		return length - Mathf.Sqrt(Mathf.Max(length * length - height * height, 0f));
	}

	// Tuning.
	public float radius = 0.34f;
	public float suspensionTravel = 0.2f;
	/// <summary>Degrees at full steering; 0 for a wheel that does not steer.</summary>
	public float maxSteeringAngle = 0f;
	/// <summary>The wheel's own moment of inertia, kg m².</summary>
	public float inertia = 1.2f;
	/// <summary>Brake torque at brake 1, N m (the handbrake gives twice that on the rear wheels).</summary>
	public float brakeFrictionTorque = 1500f;
	/// <summary>Static camber of the wheel model, degrees.</summary>
	public float CamberAngle = 0f;
	public SuspensionType suspensionType = SuspensionType.Basic;
	public BasicSuspension basicSuspension = new BasicSuspension();
	public MacPhersonSuspension macPhersonSuspension = new MacPhersonSuspension();
	public WishBoneSuspension wishBoneSuspension = new WishBoneSuspension();
	public GameObject model;
	public GameObject modelCalliper;
	/// <summary>Lateral coefficients (slip angle in degrees, load in kN, force in N): a0 shape, a1 a2 peak,
	/// a3 a4 cornering stiffness, a6 a7 curvature.</summary>
	public float[] a = { 1.3f, -25f, 1125f, 1750f, 5f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };
	/// <summary>Longitudinal coefficients (slip in percent, load in kN, force in N): b0 shape, b1 b2 peak,
	/// b3 b4 b5 slip stiffness, b6 b7 b8 curvature.</summary>
	public float[] b = { 1.5f, -20f, 1160f, 0f, 285f, 0f, 0f, 0f, 0f, 0f, 0f };
	/// <summary>Whether sliding wears the tyre (b[2] falls from originalB2).</summary>
	public bool wear = true;

	// Set by the car each step.
	/// <summary>"FL", "FR", "RL" or "RR", set by IRDSCarControllInput.</summary>
	[HideInInspector] public string wheelPosition = "";
	/// <summary>This wheel's share of the car's weight (0 to 1), set before SetSuspension.</summary>
	[HideInInspector] public float massFraction = 0.25f;
	/// <summary>-1 to 1.</summary>
	[HideInInspector] public float steering;
	[HideInInspector] public float brake;
	[HideInInspector] public float handbrake;
	/// <summary>N m from the drivetrain.</summary>
	[HideInInspector] public float driveTorque;
	/// <summary>Extra suspension force from the anti-roll bars, N.</summary>
	[HideInInspector] public float suspensionForceInput;

	// State.
	[HideInInspector] public float angularVelocity;
	[HideInInspector] public float rotation;
	/// <summary>0 fully extended (or in the air) to 1 fully compressed.</summary>
	[HideInInspector] public float compression;
	/// <summary>Rate of change of compression, per second.</summary>
	[HideInInspector] public float compresionRatio;
	[HideInInspector] public float slipRatio;
	[HideInInspector] public float slipAngle;
	/// <summary>Sliding speed of the contact patch over the ground, m/s.</summary>
	[HideInInspector] public float slipVelo;
	/// <summary>Velocity of the contact point (of the hub in the air), m/s.</summary>
	[HideInInspector] public Vector3 wheelVelo;
	/// <summary>Tyre forces along the wheel's heading and to its right, N.</summary>
	[HideInInspector] public float Fx;
	[HideInInspector] public float Fy;
	/// <summary>Peak friction coefficients at the present load and surface: lateral, longitudinal.</summary>
	[HideInInspector] public float friction;
	[HideInInspector] public float friction1;
	/// <summary>Slip ratio and slip angle where the tyre's force peaks at the present load.</summary>
	[HideInInspector] public float maxSlip = 0.1f;
	[HideInInspector] public float maxAngle = 7f;
	/// <summary>0 cold to 1 at working temperature (up to 2); tyreHot is the part above 1.</summary>
	[HideInInspector] public float tyreTemp;
	[HideInInspector] public float tyreHot;
	[HideInInspector] public float originalB2;
	/// <summary>The surface's dynamic friction (1 without a material).</summary>
	[HideInInspector] public float materialFriction = 1f;
	/// <summary>The surface among IRDSSkidmarks' materials: -1 none, -2 grass, -3 sand, -4 grass and sand,
	/// -5 other, 0 and up its index in physicsMaterials.</summary>
	[HideInInspector] public int materialIndex = -1;
	/// <summary>The wheel centre at full extension in the car's frame (its parent's).</summary>
	[HideInInspector] public Vector3 wheelLocalPosition;
	/// <summary>The wheel transform's own local angles, kept for the visuals.</summary>
	[HideInInspector] public Vector3 tireAngles;
	[HideInInspector] public bool isFront;
	[HideInInspector] public bool isLeft;

	public bool oldSuspension
	{
		get
		{
			return suspensionType == SuspensionType.Old;
		}
	}

	const float LowSpeed = 1f;            // m/s: the least speed slips are measured against
	const float RestCompression = 0.5f;   // compression under the static load
	const float DampingRatio = 0.4f;
	const float BumpStop = 10f;           // spring rate multiplier beyond full compression
	const float RollingResistance = 0.015f;
	const float HandbrakeFactor = 2f;
	const float WearPerMetre = 1e-4f;     // share of originalB2 lost per metre slid
	const float MinWear = 0.3f;

	Rigidbody body;
	Transform bodyTransform;
	IRDSSkidmarks skid;
	RaycastHit hit;
	Collider lastCollider;
	bool onGround;
	float normalForce;
	float springRate;
	float damperRate;
	float lastCompression;
	float longSpeed;
	float Bx, Cx, Dx, Ex, By, Cy, Dy, Ey;
	/// <summary>The wheel's inertia with its tyre's grip over the last step, kg m² (for the drivetrain's clutch).</summary>
	[NonSerialized] internal float effectiveInertia;

	void Awake()
	{
		Setup();
		// The grip at the wheel's share of the car's weight, until the tyre touches the ground (never, on
		// a car in the racing system's simple physics, which turns its wheels off): the AI reads it.
		if (body != null)
		{
			float load = body.mass * -Physics.gravity.y * 0.25f;
			Coefficients(Load(load));
			friction = Dy / load;
			friction1 = Dx / load;
		}
	}

	void Start()
	{
		Setup();
		if (springRate == 0f)
		{
			SetSuspension();
		}
		skid = FindObjectOfType(typeof(IRDSSkidmarks)) as IRDSSkidmarks;
	}

	/// <summary>Finds the car's body and the wheel's place on it (again in Start, for a wheel put in place
	/// after it was added).</summary>
	void Setup()
	{
		body = null;
		for (Transform t = transform; t != null && body == null; t = t.parent)
		{
			body = t.GetComponent<Rigidbody>();
		}
		if (body != null)
		{
			bodyTransform = body.transform;
			Vector3 local = bodyTransform.InverseTransformPoint(transform.position);
			isFront = local.z > 0f;
			isLeft = local.x < 0f;
		}
		originalB2 = Coef(b, 2);
		tireAngles = transform.localEulerAngles;
		wheelLocalPosition = transform.localPosition + transform.localRotation * (Vector3.down * suspensionTravel);
		if (basicSuspension != null)
		{
			basicSuspension.origin = wheelLocalPosition;
		}
		Coefficients(Load(massFraction * (body != null ? body.mass : 1000f) * 9.81f));
	}

	/// <summary>Sizes the spring and damper for this wheel's share of the car's weight (an even share
	/// among the car's wheels when massFraction is not a share).</summary>
	public void SetSuspension()
	{
		if (body == null)
		{
			Setup();
		}
		float mass = body != null ? body.mass : 1000f;
		if (!(massFraction > 0f && massFraction <= 1f))
		{
			massFraction = 1f / Mathf.Max(1, body != null ? body.GetComponentsInChildren<IRDSWheel>().Length : 4);
		}
		springRate = massFraction * mass * -Physics.gravity.y / (RestCompression * Mathf.Max(suspensionTravel, 0.01f));
		damperRate = 2f * DampingRatio * Mathf.Sqrt(springRate * massFraction * mass);
	}

	public RaycastHit GetHit()
	{
		return hit;
	}

	public RaycastHit GetRayHit()
	{
		return hit;
	}

	/// <summary>N.</summary>
	public float GetNormalForce()
	{
		return normalForce;
	}

	public bool GetOnGround()
	{
		return onGround;
	}

	public float GetMaxSteeringAngle()
	{
		return maxSteeringAngle;
	}

	public void SetMaxSteeringAngle(float angle)
	{
		maxSteeringAngle = angle;
	}

	public Transform GetIRDSWheelTransform()
	{
		return transform;
	}

	/// <summary>The transform that carries the model's camber: the wheel's own.</summary>
	public Transform GetCamberTransform()
	{
		return transform;
	}

	void FixedUpdate()
	{
		if (body == null)
		{
			return;
		}
		float dt = Time.fixedDeltaTime;
		Vector3 up = bodyTransform.up;
		Vector3 heading = Quaternion.AngleAxis(steering * maxSteeringAngle, up) * bodyTransform.forward;
		Vector3 mount = transform.position;
		float brakeTorque = brake * brakeFrictionTorque + (isFront ? 0f : handbrake * brakeFrictionTorque * HandbrakeFactor);
		onGround = FindGround(mount, up);
		if (onGround)
		{
			Contact(up, heading, brakeTorque, dt);
		}
		else
		{
			hit = new RaycastHit();
			compression = 0f;
			normalForce = Fx = Fy = 0f;
			slipRatio = slipAngle = slipVelo = longSpeed = 0f;
			materialIndex = -1;
			wheelVelo = body.GetPointVelocity(mount);
			effectiveInertia = inertia;
			angularVelocity = Brake(angularVelocity + dt * driveTorque / inertia, dt * brakeTorque / inertia);
		}
		compresionRatio = (compression - lastCompression) / dt;
		lastCompression = compression;
		rotation = Mathf.Repeat(rotation + angularVelocity * dt, 2f * Mathf.PI);
		Temperature(dt);
	}

	/// <summary>The nearest solid collider under the wheel that is not part of the car.</summary>
	bool FindGround(Vector3 mount, Vector3 up)
	{
		RaycastHit[] hits = Physics.RaycastAll(mount + up * radius, -up, suspensionTravel + 2f * radius);
		bool found = false;
		float best = float.MaxValue;
		for (int i = 0; i < hits.Length; i++)
		{
			Collider c = hits[i].collider;
			if (c == null || c.isTrigger || c.attachedRigidbody == body || hits[i].distance >= best)
			{
				continue;
			}
			best = hits[i].distance;
			hit = hits[i];
			found = true;
		}
		return found;
	}

	void Contact(Vector3 up, Vector3 heading, float brakeTorque, float dt)
	{
		// Suspension: the hub sits suspensionTravel × (1 - compression) below the mount.
		float raw = 1f - (hit.distance - 2f * radius) / Mathf.Max(suspensionTravel, 0.01f);
		compression = Mathf.Clamp01(raw);
		Rigidbody ground = hit.rigidbody;
		Vector3 velocity = body.GetPointVelocity(hit.point);
		if (ground != null)
		{
			velocity -= ground.GetPointVelocity(hit.point);
		}
		float spring = springRate * suspensionTravel * (compression + BumpStop * Mathf.Max(raw - 1f, 0f));
		normalForce = Mathf.Max(0f, spring - damperRate * Vector3.Dot(velocity, up) + suspensionForceInput);
		SortMaterial();

		// Tyre: slips in the ground's plane.
		Vector3 n = hit.normal;
		Vector3 forward = (heading - n * Vector3.Dot(heading, n)).normalized;
		Vector3 right = Vector3.Cross(n, forward);
		wheelVelo = velocity;
		longSpeed = Vector3.Dot(velocity, forward);
		float latSpeed = Vector3.Dot(velocity, right);
		Coefficients(Load(normalForce));
		float grip = materialFriction * TemperatureGrip();
		friction = normalForce > 0f ? grip * Dy / normalForce : 0f;
		friction1 = normalForce > 0f ? grip * Dx / normalForce : 0f;
		// Slips are measured against at least the speed below which the tyre's stiffness would undo more
		// than the slip in one step, for this wheel's share of the car as the contact point feels it
		// (its mass and its turning); slower, the tyre acts as a damper.
		float share = Mathf.Max(massFraction, 0.05f) / dt;
		float speed = Mathf.Max(Mathf.Max(Mathf.Abs(longSpeed), LowSpeed), grip * Bx * Cx * Dx * 100f / (share * EffectiveMass(hit.point, forward)));
		float sideSpeed = Mathf.Max(Mathf.Max(Mathf.Abs(longSpeed), LowSpeed), grip * By * Cy * Dy * Mathf.Rad2Deg / (share * EffectiveMass(hit.point, right)));
		slipAngle = Mathf.Atan(latSpeed / sideSpeed) * Mathf.Rad2Deg;

		// Spin: one implicit step, the tyre's force taken as linear in the wheel's speed around the present slip.
		float kappa = (angularVelocity * radius - longSpeed) / speed;
		float fx, fy, fxUp, fxDown;
		TyreForces(kappa, slipAngle, grip, out fx, out fy);
		TyreForces(kappa + 0.002f, slipAngle, grip, out fxUp, out fy);
		TyreForces(kappa - 0.002f, slipAngle, grip, out fxDown, out fy);
		float stiffness = Mathf.Max((fxUp - fxDown) / 0.004f, 0f) * radius / speed;
		effectiveInertia = inertia + dt * radius * stiffness;
		float free = angularVelocity + dt * (driveTorque - fx * radius) / effectiveInertia;
		angularVelocity = Brake(free, dt * (brakeTorque + RollingResistance * normalForce * radius) / effectiveInertia);

		// Forces at the new spin.
		float slide = angularVelocity * radius - longSpeed;
		slipRatio = slide / speed;
		slipVelo = Mathf.Sqrt(slide * slide + latSpeed * latSpeed);
		TyreForces(slipRatio, slipAngle, grip, out Fx, out Fy);
		Vector3 force = up * normalForce + forward * Fx + right * Fy;
		body.AddForceAtPosition(force, hit.point);
		if (ground != null && !ground.isKinematic)
		{
			ground.AddForceAtPosition(-force, hit.point);
		}
	}

	/// <summary>The mass a force along direction at point meets, the body's turning included.</summary>
	float EffectiveMass(Vector3 point, Vector3 direction)
	{
		Vector3 arm = Quaternion.Inverse(bodyTransform.rotation * body.inertiaTensorRotation) * Vector3.Cross(point - body.worldCenterOfMass, direction);
		Vector3 moments = body.inertiaTensor;
		float turning = 0f;
		for (int i = 0; i < 3; i++)
		{
			if (moments[i] > 0f)
			{
				turning += arm[i] * arm[i] / moments[i];
			}
		}
		return 1f / (1f / body.mass + turning);
	}

	/// <summary>A friction torque: slows the wheel by up to that much, never past standstill.</summary>
	static float Brake(float w, float dw)
	{
		return Mathf.Abs(w) <= dw ? 0f : w - Mathf.Sign(w) * dw;
	}

	/// <summary>Load in kN, kept within the range the coefficients are made for.</summary>
	static float Load(float newtons)
	{
		return Mathf.Clamp(newtons * 0.001f, 0.05f, 15f);
	}

	static float Coef(float[] c, int i)
	{
		return c != null && i < c.Length ? c[i] : 0f;
	}

	/// <summary>The magic formula's B, C, D, E for both directions at a load, and where each peaks.</summary>
	void Coefficients(float load)
	{
		Cx = Coef(b, 0);
		Dx = Mathf.Max(load * (Coef(b, 1) * load + Coef(b, 2)), 0f);
		float stiff = (Coef(b, 3) * load * load + Coef(b, 4) * load) * Mathf.Exp(-Coef(b, 5) * load);
		Bx = Cx * Dx != 0f ? stiff / (Cx * Dx) : 0f;
		Ex = Coef(b, 6) * load * load + Coef(b, 7) * load + Coef(b, 8);
		Cy = Coef(a, 0);
		Dy = Mathf.Max(load * (Coef(a, 1) * load + Coef(a, 2)), 0f);
		float a4 = Coef(a, 4);
		stiff = Coef(a, 3) * Mathf.Sin(2f * Mathf.Atan(a4 != 0f ? load / a4 : 0f));
		By = Cy * Dy != 0f ? stiff / (Cy * Dy) : 0f;
		Ey = Coef(a, 6) * load + Coef(a, 7);
		maxSlip = Mathf.Max(Peak(Bx, Cx, Ex) * 0.01f, 0.005f);
		maxAngle = Mathf.Max(Peak(By, Cy, Ey), 0.5f);
	}

	/// <summary>y = D sin(C atan(Bx - E(Bx - atan Bx))).</summary>
	static float MagicFormula(float x, float B, float C, float D, float E)
	{
		float bx = B * x;
		return D * Mathf.Sin(C * Mathf.Atan(bx - E * (bx - Mathf.Atan(bx))));
	}

	/// <summary>The x where the magic formula peaks: where C atan(...) reaches 90 degrees.</summary>
	static float Peak(float B, float C, float E)
	{
		if (B <= 0f)
		{
			return 0f;
		}
		if (C <= 1f)
		{
			return 3f / B;
		}
		float target = Mathf.Tan(Mathf.PI * 0.5f / C);
		float lo = 0f, hi = 100f;
		for (int i = 0; i < 24; i++)
		{
			float mid = (lo + hi) * 0.5f;
			if (mid - E * (mid - Mathf.Atan(mid)) < target)
			{
				lo = mid;
			}
			else
			{
				hi = mid;
			}
		}
		return (lo + hi) * 0.5f / B;
	}

	/// <summary>Combined slip: each direction's curve read at the total slip measured in peaks, its share
	/// of the force by its share of the slip.</summary>
	void TyreForces(float kappa, float alpha, float grip, out float fx, out float fy)
	{
		float sx = kappa / maxSlip, sy = alpha / maxAngle;
		float total = Mathf.Sqrt(sx * sx + sy * sy);
		if (total < 1e-6f)
		{
			fx = fy = 0f;
			return;
		}
		fx = grip * MagicFormula(total * maxSlip * 100f, Bx, Cx, Dx, Ex) * sx / total;
		fy = -grip * MagicFormula(total * maxAngle, By, Cy, Dy, Ey) * sy / total;
	}

	/// <summary>Cold tyres grip a little less, overheated ones less again.</summary>
	float TemperatureGrip()
	{
		return Mathf.Clamp(0.95f + 0.05f * Mathf.Clamp01(tyreTemp) - 0.1f * tyreHot, 0.8f, 1f);
	}

	void Temperature(float dt)
	{
		float heat = onGround ? 0.005f * slipVelo + 0.0006f * Mathf.Abs(longSpeed) : 0f;
		tyreTemp = Mathf.Clamp(tyreTemp + dt * (heat - 0.02f * tyreTemp), 0f, 2f);
		tyreHot = Mathf.Max(tyreTemp - 1f, 0f);
		if (wear && onGround && b != null && b.Length > 2 && originalB2 > 0f)
		{
			b[2] = Mathf.Max(b[2] - originalB2 * WearPerMetre * (1f + tyreHot) * slipVelo * dt, originalB2 * MinWear);
		}
	}

	/// <summary>materialFriction and materialIndex from the collider under the wheel.</summary>
	void SortMaterial()
	{
		Collider c = hit.collider;
		PhysicMaterial m = c.sharedMaterial;
		materialFriction = m != null ? m.dynamicFriction : 1f;
		if (c != lastCollider)
		{
			lastCollider = c;
			if (skid == null)
			{
				skid = FindObjectOfType(typeof(IRDSSkidmarks)) as IRDSSkidmarks;
			}
		}
		if (skid == null)
		{
			materialIndex = -1;
		}
		else if (m == null)
		{
			materialIndex = -5;
		}
		else if (skid.grassSandPhysicMaterial != null && m == skid.grassSandPhysicMaterial.physicsMaterials)
		{
			materialIndex = -4;
		}
		else if (skid.grassPhysicMaterial != null && m == skid.grassPhysicMaterial.physicsMaterials)
		{
			materialIndex = -2;
		}
		else if (skid.sandPhysicMaterial != null && m == skid.sandPhysicMaterial.physicsMaterials)
		{
			materialIndex = -3;
		}
		else
		{
			materialIndex = (skid.trackPhysicMaterial != null && m == skid.trackPhysicMaterial.physicsMaterials) || m.dynamicFriction == 1f ? -1 : -5;
			for (int i = 0; skid.physicsMaterials != null && i < skid.physicsMaterials.Count; i++)
			{
				if (skid.physicsMaterials[i].physicsMaterials == m)
				{
					materialIndex = i;
					break;
				}
			}
		}
	}
}
