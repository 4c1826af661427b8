/*
 * The engine, clutch, gearbox, turbo, nitro and fuel tank of a car of the racing system. Each fixed
 * step the engine's torque comes from its speed and the throttle plate (a power curve peaking at
 * maxRPM, raised by the turbo's boost and by nitro, with an idle control and a rev limiter); a clutch
 * couples it through gearRatios[gear] × finalDriveRatio to the powered wheels (driveTorque out,
 * angularVelocity in), or, in simple-physics mode, to IRDSSimplePhysics through the two delegates.
 * Gears: 0 reverse, 1 neutral, 2 first and up; a gear change asked for (gearWanted) takes ShiftSpeed
 * seconds with the clutch open. The engine starts stopped: StartEngine (or startEngine set) cranks it
 * for engineCrankTime, then it fires up for engineStartingTime; it stalls below a quarter of its idle
 * speed and stops when the fuel (the mass of fuelTankBody, kg) runs out.
 * Units: maxPower and originalPower in watts, currentPower in horsepower, rpm in revolutions per
 * minute, PSI and turboAirPresure in psi of boost, gearSpeed in m/s at maxRPM, nitroFuel in seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class IRDSDrivetrain : MonoBehaviour
{
	public delegate void OnEngineSpeedUpdate(out float wheelsAngularVelocity, float engineAngularVelo);
	public delegate void OnEngineTorque(float eTorque, float eRatio);

	/// <summary>The driven wheels (the rear ones when left empty).</summary>
	public IRDSWheel[] poweredIRDSWheels;
	public float[] gearRatios = { -3.1f, 0f, 3.0f, 2.0f, 1.45f, 1.1f, 0.88f };
	public float finalDriveRatio = 4.3f;
	/// <summary>Peak power in watts, at maxRPM.</summary>
	public float maxPower = 150000f;
	public float maxRPM = 7000f;
	/// <summary>Idle speed while the engine runs, 0 while it is stopped.</summary>
	public float minRPM = 900f;
	/// <summary>The turbo's full boost in psi; 0 for none.</summary>
	public float PSI = 0f;
	/// <summary>Seconds a gear change takes.</summary>
	public float ShiftSpeed = 0.4f;
	public bool automatic = true;
	public bool automaticClucth = true;
	/// <summary>Blip the throttle on downshifts to match the new gear's speed.</summary>
	public bool autoHeel_ToeBrakeTech;
	// The automatic gearbox's thresholds (IRDSCarControllInput), as shares of gearSpeed and of the throttle
	// (gearSpeed has no wheel slip, so a car at full throttle in first tops out below it).
	public float shiftUpRpmPercent = 0.85f;
	public float maxRPMPercentageToShiftUp = 0.97f;
	public float minThrottleToShiftup = 0.1f;
	public float shiftDownRpmPercent = 0.55f;
	public float minRPMPercentageToShiftDown = 0.35f;
	public float maxThrottleToShiftDown = 0.5f;
	public float engineCrankTime = 0.6f;
	public float engineStartingTime = 0.4f;
	/// <summary>The tank, carried by the car; its Rigidbody's mass is the fuel left.</summary>
	public GameObject fuelTank;
	public Rigidbody fuelTankBody;
	public bool fuelConsume = true;
	public float fuelConsumptionMultiplier = 1f;
	public float nitroFuel = 5f;

	// Inputs.
	[HideInInspector] public float throttle;
	/// <summary>The clutch pedal, 0 released to 1 pressed (a minimum pedal with the automatic clutch).</summary>
	[HideInInspector] public float clutchInput;
	[HideInInspector] public bool useNitro;
	/// <summary>Asks the engine to start; true while it cranks and fires up.</summary>
	[HideInInspector] public bool startEngine;
	[HideInInspector] public bool useSimplePhysics;
	public int gear = 1;
	[HideInInspector] public int gearWanted = 1;
	public OnEngineSpeedUpdate onEngineSpeedUpdate;
	public OnEngineTorque onEngineTorqueUpdate;

	// State.
	[HideInInspector] public float rpm;
	[HideInInspector] public float[] gearSpeed;
	[HideInInspector] public float lastTimeShifted;
	[HideInInspector] public float throttlePlatePosition;
	/// <summary>Torque produced as a share of what the engine could give at this speed, 0 to 1.</summary>
	[HideInInspector] public float EngineLoad;
	[HideInInspector] public float currentPower;
	[HideInInspector] public float originalPower;
	[HideInInspector] public float turboAirPresure;
	/// <summary>The boost (and the rpm) last seen with the throttle open, for the blow-off valve.</summary>
	[HideInInspector] public float lastTurboAirPresure;
	[HideInInspector] public float lastRpm;
	/// <summary>Mean of the powered wheels' absolute slip ratios.</summary>
	[HideInInspector] public float slipRatio;
	[HideInInspector] public bool shiftingSoundSignal;
	[HideInInspector] public bool shiftingUpSoundSignal;
	[HideInInspector] public bool shiftingDownSoundSignal;

	const float RpmToRad = 2f * Mathf.PI / 60f;
	const float EngineInertia = 0.25f;    // kg m²
	const float StarterTorque = 60f;      // N m, up to CrankRPM
	const float CrankRPM = 350f;
	const float StallShare = 0.25f;       // of the idle speed
	const float NitroBoost = 1.5f;
	const float Atmosphere = 14.7f;       // psi
	const float FuelPerJoule = 7e-8f;     // kg, about 250 g per kWh
	const float IdleFuel = 2e-4f;         // kg/s
	const float DefaultFuel = 75f;        // kg in a tank made here

	Rigidbody body;
	bool running;
	bool shifting;
	bool nitroOn;
	float idleRPM;
	float engineSpeed;                    // rad/s
	float clutchTorque;
	float startTime = -1f;
	float shiftStart;
	float shiftDuration;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
		if (fuelTank == null && fuelTankBody != null)
		{
			fuelTank = fuelTankBody.gameObject;
		}
		if (fuelTank == null)
		{
			fuelTank = new GameObject("FuelTank");
			fuelTank.transform.parent = transform;
			fuelTank.transform.localPosition = Vector3.zero;
		}
		if (fuelTankBody == null)
		{
			fuelTankBody = fuelTank.GetComponent<Rigidbody>();
		}
		if (fuelTankBody == null)
		{
			fuelTankBody = fuelTank.AddComponent<Rigidbody>();
			fuelTankBody.mass = DefaultFuel;
		}
		if (fuelTankBody != body)
		{
			fuelTankBody.isKinematic = true;
			fuelTankBody.useGravity = false;
		}
		UpdateGearSpeeds();
	}

	void Start()
	{
		if (body == null)
		{
			body = GetComponent<Rigidbody>();
		}
		originalPower = maxPower;
		idleRPM = minRPM > 0f ? minRPM : 800f;
		minRPM = running ? idleRPM : 0f;
		UpdateGearSpeeds();
	}

	/// <summary>The rear wheels drive when none are given (chosen at the first step, when every wheel knows its place).</summary>
	void FindPoweredWheels()
	{
		List<IRDSWheel> rear = new List<IRDSWheel>();
		IRDSWheel[] all = GetComponentsInChildren<IRDSWheel>();
		foreach (IRDSWheel w in all)
		{
			if (!w.isFront)
			{
				rear.Add(w);
			}
		}
		poweredIRDSWheels = rear.Count > 0 ? rear.ToArray() : all;
	}

	public void StartEngine()
	{
		if (!running)
		{
			startEngine = true;
		}
	}

	public int GetGear()
	{
		return gear;
	}

	public void SetGear(int newGear)
	{
		gear = gearWanted = Mathf.Clamp(newGear, 0, gearRatios.Length - 1);
		shifting = false;
	}

	public void ShiftUp()
	{
		changeGearToTarget(gearWanted + 1, ShiftSpeed);
	}

	public void ShiftDown()
	{
		changeGearToTarget(gearWanted - 1, ShiftSpeed);
	}

	/// <summary>Changes to that gear after shiftTime seconds (at once for 0); the gear asked for already is kept.</summary>
	public void changeGearToTarget(int target, float shiftTime)
	{
		target = Mathf.Clamp(target, 0, gearRatios.Length - 1);
		if (target == gearWanted)
		{
			return;
		}
		gearWanted = target;
		shifting = target != gear;
		if (!shifting)
		{
			return;
		}
		shiftStart = lastTimeShifted = Time.time;
		shiftDuration = Mathf.Max(shiftTime, 0f);
		if (shiftDuration == 0f)
		{
			CompleteShift();
		}
	}

	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		if (poweredIRDSWheels == null || poweredIRDSWheels.Length == 0)
		{
			FindPoweredWheels();
		}
		UpdateGearSpeeds();
		Shift();
		bool cranking, firing;
		Starter(out cranking, out firing);
		Nitro(dt);
		Couple(Torque(cranking, firing), dt);
		rpm = engineSpeed / RpmToRad;
		Turbo(dt);
		Fuel(dt);
		if (running && rpm < StallShare * idleRPM)
		{
			Stop();
		}
	}

	void UpdateGearSpeeds()
	{
		if (gearSpeed == null || gearSpeed.Length != gearRatios.Length)
		{
			gearSpeed = new float[gearRatios.Length];
		}
		float radius = WheelRadius();
		for (int i = 0; i < gearRatios.Length; i++)
		{
			float ratio = Mathf.Abs(Ratio(i));
			gearSpeed[i] = ratio > 0f ? maxRPM * RpmToRad / ratio * radius : 0f;
		}
	}

	float WheelRadius()
	{
		return poweredIRDSWheels != null && poweredIRDSWheels.Length > 0 && poweredIRDSWheels[0] != null ? poweredIRDSWheels[0].radius : 0.34f;
	}

	float Ratio(int g)
	{
		return g >= 0 && g < gearRatios.Length ? gearRatios[g] * finalDriveRatio : 0f;
	}

	/// <summary>Starts a change asked for through gearWanted, and ends it when its time is up.</summary>
	void Shift()
	{
		gearWanted = Mathf.Clamp(gearWanted, 0, gearRatios.Length - 1);
		gear = Mathf.Clamp(gear, 0, gearRatios.Length - 1);
		if (gearWanted == gear)
		{
			shifting = false;
			return;
		}
		if (!shifting)
		{
			shifting = true;
			shiftStart = lastTimeShifted = Time.time;
			shiftDuration = ShiftSpeed;
		}
		if (Time.time - shiftStart >= shiftDuration)
		{
			CompleteShift();
		}
	}

	void CompleteShift()
	{
		bool up = gearWanted > gear;
		gear = gearWanted;
		shifting = false;
		lastTimeShifted = Time.time;
		shiftingSoundSignal = true;
		if (up)
		{
			shiftingUpSoundSignal = true;
		}
		else
		{
			shiftingDownSoundSignal = true;
		}
	}

	void Starter(out bool cranking, out bool firing)
	{
		cranking = false;
		firing = running;
		if (!startEngine || running || !HasFuel())
		{
			startEngine = false;
			startTime = -1f;
			return;
		}
		if (startTime < 0f)
		{
			startTime = Time.time;
		}
		float t = Time.time - startTime;
		cranking = t < engineCrankTime;
		firing = !cranking;
		if (t >= engineCrankTime + engineStartingTime)
		{
			running = true;
			minRPM = idleRPM;
			startEngine = false;
			startTime = -1f;
		}
	}

	void Stop()
	{
		running = false;
		minRPM = 0f;
	}

	bool HasFuel()
	{
		return fuelTankBody == null || fuelTankBody.mass > 0.001f;
	}

	void Nitro(float dt)
	{
		bool on = useNitro && nitroFuel > 0f && running && throttle > 0.1f;
		if (on)
		{
			nitroFuel = Mathf.Max(nitroFuel - dt, 0f);
		}
		if (on != nitroOn)
		{
			nitroOn = on;
			maxPower = on ? originalPower * NitroBoost : originalPower;
		}
	}

	/// <summary>The engine's net torque at its present speed, N m.</summary>
	float Torque(bool cranking, bool firing)
	{
		float top = maxRPM * RpmToRad;
		float x = engineSpeed / top;
		// Power maxPower × (x + x² - x³): torque maxPower / top × (1 + x - x²).
		float full = Mathf.Max(maxPower / top * (1f + x - x * x), 0f) * (1f + turboAirPresure / Atmosphere);
		float losses = 1.25f * originalPower / top * (0.08f + 0.2f * x);
		float plate = 0f;
		if (firing)
		{
			plate = Mathf.Max(Mathf.Clamp01(throttle), Mathf.Clamp01((idleRPM - rpm) / (0.25f * idleRPM)));
			if (autoHeel_ToeBrakeTech && shifting && gearWanted < gear && engineSpeed < Ratio(gearWanted) * WheelSpeed())
			{
				plate = 1f;
			}
			plate *= Mathf.Clamp01((maxRPM - rpm) / (0.03f * maxRPM));
		}
		throttlePlatePosition = plate;
		float torque = plate * full - (1f - plate) * losses;
		if (cranking && rpm < CrankRPM)
		{
			torque += StarterTorque;
		}
		EngineLoad = firing && full > 0f ? Mathf.Clamp01(torque / full) : 0f;
		currentPower = Mathf.Max(torque * engineSpeed, 0f) / 745.7f;
		return torque;
	}

	/// <summary>Mean angular velocity of the powered wheels, rad/s.</summary>
	float WheelSpeed()
	{
		float sum = 0f;
		int n = 0;
		if (poweredIRDSWheels != null)
		{
			foreach (IRDSWheel w in poweredIRDSWheels)
			{
				if (w == null)
				{
					continue;
				}
				sum += w.angularVelocity;
				n++;
			}
		}
		return n > 0 ? sum / n : 0f;
	}

	/// <summary>Clutch engagement, 0 open to 1 closed.</summary>
	float Engagement()
	{
		float pedal = clutchInput;
		if (automaticClucth)
		{
			pedal = Mathf.Max(pedal, 1f - Mathf.Clamp01((rpm - 1.1f * idleRPM) / (1.2f * idleRPM)));
			clutchInput = 0f;
		}
		return 1f - Mathf.Clamp01(pedal);
	}

	/// <summary>Turns the engine against the driveline through a dry clutch: it holds them together when
	/// the torque that takes both to one speed in this step is within its capacity, else slips at its
	/// capacity; the torque goes to the wheels through the gear.</summary>
	void Couple(float torque, float dt)
	{
		float ratio = shifting ? 0f : Ratio(gear);
		float engaged = Engagement();
		bool wheels = poweredIRDSWheels != null && poweredIRDSWheels.Length > 0;
		float driveline = 0f, load = 0f, inertia = 0f;
		if (ratio == 0f || (!useSimplePhysics && !wheels))
		{
			engaged = 0f;
		}
		else if (useSimplePhysics)
		{
			// The car's mass at the wheels stands for the driveline.
			inertia = (body != null ? body.mass : 1000f) * WheelRadius() * WheelRadius() / (ratio * ratio);
			if (onEngineSpeedUpdate != null)
			{
				if (onEngineTorqueUpdate != null)
				{
					onEngineTorqueUpdate(clutchTorque, ratio);
				}
				float wheelSpeed;
				onEngineSpeedUpdate(out wheelSpeed, engineSpeed);
				driveline = wheelSpeed * ratio;
			}
			else
			{
				driveline = engineSpeed;
			}
		}
		else
		{
			driveline = WheelSpeed() * ratio;
			foreach (IRDSWheel w in poweredIRDSWheels)
			{
				if (w == null)
				{
					continue;
				}
				inertia += Mathf.Max(w.effectiveInertia, w.inertia);
				load += w.Fx * w.radius;
			}
			inertia /= ratio * ratio;
			load /= ratio;
		}
		clutchTorque = 0f;
		if (engaged > 0f && inertia > 0f)
		{
			float capacity = engaged * 1.5f * 1.25f * maxPower / (maxRPM * RpmToRad) * (1f + PSI / Atmosphere);
			float together = (engineSpeed - driveline + dt * (torque / EngineInertia + load / inertia)) / (dt * (1f / EngineInertia + 1f / inertia));
			clutchTorque = Mathf.Clamp(together, -capacity, capacity);
		}
		engineSpeed = Mathf.Max(engineSpeed + dt * (torque - clutchTorque) / EngineInertia, 0f);
		if (useSimplePhysics)
		{
			if (onEngineTorqueUpdate != null)
			{
				onEngineTorqueUpdate(clutchTorque, ratio);
			}
			slipRatio = 0f;
			return;
		}
		if (!wheels)
		{
			return;
		}
		int count = poweredIRDSWheels.Length;
		float slip = 0f;
		foreach (IRDSWheel w in poweredIRDSWheels)
		{
			if (w == null)
			{
				continue;
			}
			w.driveTorque = clutchTorque * ratio / count;
			slip += Mathf.Abs(w.slipRatio);
		}
		slipRatio = slip / count;
	}

	void Turbo(float dt)
	{
		if (PSI <= 0f)
		{
			turboAirPresure = 0f;
			return;
		}
		float spool = Mathf.Clamp01((rpm - 0.25f * maxRPM) / (0.45f * maxRPM));
		float target = PSI * throttlePlatePosition * spool;
		turboAirPresure += (target - turboAirPresure) * Mathf.Clamp01(dt * (target > turboAirPresure ? 1.5f : 4f));
		if (throttlePlatePosition >= 0.5f)
		{
			lastTurboAirPresure = turboAirPresure;
			lastRpm = rpm;
		}
	}

	/// <summary>Burns fuel with the power made, and hangs the fuel's weight on the car.</summary>
	void Fuel(float dt)
	{
		if (fuelTankBody == null)
		{
			return;
		}
		if (fuelConsume && running)
		{
			float used = (IdleFuel + FuelPerJoule * currentPower * 745.7f) * fuelConsumptionMultiplier * dt;
			fuelTankBody.mass = Mathf.Max(fuelTankBody.mass - used, 0f);
			if (!HasFuel())
			{
				Stop();
			}
		}
		if (body != null && fuelTankBody != body)
		{
			body.AddForceAtPosition(Physics.gravity * fuelTankBody.mass, fuelTankBody.transform.position);
		}
	}
}
