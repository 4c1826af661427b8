/*
 * Builds the car prefabs that IRDSPlaceCars loads: the player's from "Cars", named as
 * IRDSLevelLoadVariables gives them ("Car{n}Level0"), the AI drivers' from "AICars" (and "SimpleAICars"): a Rigidbody body with its box collider and a dentable body mesh,
 * the cabin's collider (the car's middle, which picks up a capture-the-flag flag),
 * four IRDSWheel (the front ones steer) with their models (whose bounds give the AI the front axle's
 * middle), the racing system's scripts on the root
 * (in the order a fixed step needs them: navigation, inputs, AI, drivetrain), the camera views,
 * the brake light, the backfire point, the bumpers that dent, and the centre of mass; the engine
 * starts by itself (AutoStartEngine) and a car left on its roof rights itself (CarSelfRighting).
 * The cars differ in power and colour only.
 */
using UnityEngine;

public static class CarPrefab {

	/// <summary>The number of cars under "Cars".</summary>
	public const int Count = 4;

	static readonly float[] power = { 150000f, 165000f, 175000f, 190000f };
	static readonly Color[] paint = { Color.red, Color.blue, Color.green, Color.yellow };

	public static string Name (int n) {
		return "Car" + n + "Level0";
	}

	public static string AIName (int n) {
		return "Car" + n + "AI";
	}

	/// <summary>The player's version, under "Cars": it also checks the ground it drives on
	/// (RoadCheck) and carries the cargo that must not be hit (FrailPackage).</summary>
	public static Object Build (int n) {
		GameObject car = Make(n, false);
		// Under the body: it touches only what the car stands on (the ground, the off-road strip).
		BoxCollider road = SceneKit.Add<BoxCollider>("RoadCheck", car.transform);
		road.isTrigger = true;
		road.size = new Vector3(1.6f, 0.4f, 3.8f);
		road.gameObject.AddComponent<RoadCheck>();
		BoxCollider cargo = SceneKit.Add<BoxCollider>("Cargo", car.transform);
		// A long crate on the roof rack, above the other cars' cabins and just past both bumpers:
		// a wall or a roll hits it.
		cargo.transform.localPosition = new Vector3(0f, 1.9f, 0f);
		cargo.size = new Vector3(1.4f, 0.4f, 4.6f);
		cargo.gameObject.AddComponent<FrailPackage>();
		return car;
	}

	/// <summary>The AI drivers' version, under "AICars" (IRDSLevelLoadVariables.carsFolders).</summary>
	public static Object BuildAI (int n) {
		GameObject car = Make(n, false);
		car.name = AIName(n);
		return car;
	}

	/// <summary>An AI driver's car in the racing system's simple-physics mode (IRDSSimplePhysics pushes the
	/// body, which slides on slick colliders, and the wheels only show), under "SimpleAICars", a folder the races load beside "AICars".</summary>
	public static Object BuildSimplePhysics (int n) {
		return Make(n, true);
	}

	static GameObject Make (int n, bool simplePhysics) {
		GameObject car = new GameObject(Name(n));
		car.tag = "Player";
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = 1200f;
		body.angularDrag = 0.05f;

		GameObject shell = GameObject.CreatePrimitive(PrimitiveType.Cube);
		shell.name = "Body";
		shell.transform.SetParent(car.transform, false);
		shell.transform.localPosition = new Vector3(0f, 0.8f, 0f);
		shell.transform.localScale = new Vector3(1.8f, 0.7f, 4.2f);
		Material material = new Material(Resources.Load<Material>("CarPaint"));
		material.color = paint[n % paint.Length];
		shell.GetComponent<MeshRenderer>().sharedMaterial = material;
		BoxCollider cabin = SceneKit.Add<BoxCollider>("Cabin", car.transform);
		cabin.transform.localPosition = new Vector3(0f, 1.4f, -0.2f);
		cabin.size = new Vector3(1.5f, 0.5f, 2f);
		Transform centerOfMass = SceneKit.Node("CenterOfMass", car.transform).transform;
		centerOfMass.localPosition = new Vector3(0f, 0.45f, 0.1f);

		IRDSWheel[] wheels = {
			Wheel(car.transform, "WheelFL", "FL", new Vector3(-0.8f, 0.45f, 1.35f), 32f),
			Wheel(car.transform, "WheelFR", "FR", new Vector3(0.8f, 0.45f, 1.35f), 32f),
			Wheel(car.transform, "WheelRL", "RL", new Vector3(-0.8f, 0.45f, -1.3f), 0f),
			Wheel(car.transform, "WheelRR", "RR", new Vector3(0.8f, 0.45f, -1.3f), 0f)
		};

		View(car.transform, "ExteriorViewFar", new Vector3(0f, 1.5f, 0f), 7f, 2.5f);
		View(car.transform, "ExteriorViewNear", new Vector3(0f, 1.2f, 0f), 5f, 1.8f);
		View(car.transform, "Hood", new Vector3(0f, 1.3f, 0.6f), 0f, 0f);
		GameObject brakeLight = SceneKit.Node("BrakeLight", car.transform, typeof(MeshRenderer));
		brakeLight.transform.localPosition = new Vector3(0f, 0.9f, -2.1f);
		brakeLight.GetComponent<MeshRenderer>().enabled = false;
		SceneKit.Node("BackFire", car.transform, typeof(IRDSBackFireFinder)).transform.localPosition = new Vector3(0.5f, 0.4f, -2.15f);
		Transform frontBumper = SceneKit.Node("FrontBumper", car.transform).transform;
		frontBumper.localPosition = new Vector3(0f, 0.6f, 2.05f);
		Transform rearBumper = SceneKit.Node("RearBumper", car.transform).transform;
		rearBumper.localPosition = new Vector3(0f, 0.6f, -2.05f);

		car.AddComponent<IRDSNavigateTWaypoints>();
		IRDSCarControllInput input = car.AddComponent<IRDSCarControllInput>();
		car.AddComponent<IRDSCarControllerAI>();
		input.wheels = wheels;
		input.centerOfMass = centerOfMass;
		input.body = body;
		IRDSDrivetrain drivetrain = car.AddComponent<IRDSDrivetrain>();
		drivetrain.maxPower = power[n % power.Length];
		drivetrain.poweredIRDSWheels = new IRDSWheel[] { wheels[2], wheels[3] };
		car.AddComponent<IRDSAerodynamicResistance>();
		car.AddComponent<IRDSPlayerControls>();
		IRDSSoundController sound = car.AddComponent<IRDSSoundController>();
		sound.engine = Clip("Engine");
		sound.skid = Clip("Skid");
		sound.crashLowSpeedSound = Clip("CrashLow");
		sound.crashHighSpeedSound = Clip("CrashHigh");
		sound.backFire = Clip("BackFire");
		sound.tireBump = Clip("TireBump");
		sound.gears = Clip("Gears");
		sound.startEngine = Clip("StartEngine");
		IRDSCarVisuals visuals = car.AddComponent<IRDSCarVisuals>();
		visuals.brakeLightsTransform = new Transform[] { brakeLight.transform };
		visuals.onOffBrakeLightsRenderers = true;
		IRDSCarDamage damage = car.AddComponent<IRDSCarDamage>();
		damage.optionalMeshList = shell.transform;
		damage.optionalTransformList = new Transform[] { frontBumper, rearBumper };
		damage.minForce = 1f;
		damage.demolutionRange = 1.2f;
		// Above what the cars reach on these tracks (m/s), for LevelClass.OpponentsImprov to tune.
		car.AddComponent<EVP.VehicleController>().maxSpeedForward = 60f;
		car.AddComponent<AutoStartEngine>();
		car.AddComponent<CarSelfRighting>();
		if (simplePhysics) {
			car.name = AIName(n) + "Simple";
			car.AddComponent<IRDSSimplePhysics>();
			// The fuel's weight hangs at the centre of mass, so it does not tip the body (its wheels only show).
			drivetrain.fuelTank = centerOfMass.gameObject;
			PhysicMaterial slick = new PhysicMaterial("Slick");
			slick.dynamicFriction = slick.staticFriction = 0f;
			slick.frictionCombine = PhysicMaterialCombine.Minimum;
			shell.GetComponent<BoxCollider>().sharedMaterial = slick;
			cabin.sharedMaterial = slick;
			// It rides on slick balls in the wheels' places, so its body clears the joins of the ground's pieces.
			foreach (IRDSWheel wheel in wheels) {
				SphereCollider ball = wheel.gameObject.AddComponent<SphereCollider>();
				ball.radius = 0.45f;
				ball.sharedMaterial = slick;
			}
		}
		return car;
	}

	static IRDSWheel Wheel (Transform car, string name, string position, Vector3 mount, float steering) {
		IRDSWheel wheel = SceneKit.Add<IRDSWheel>(name, car);
		wheel.transform.localPosition = mount;
		wheel.wheelPosition = position;
		wheel.maxSteeringAngle = steering;
		wheel.model = SceneKit.Node("Model", wheel.transform, typeof(MeshFilter), typeof(MeshRenderer));
		wheel.model.GetComponent<MeshFilter>().sharedMesh = WheelMesh();
		wheel.model.transform.localScale = new Vector3(0.25f, 0.34f, 0.34f);
		return wheel;
	}

	/// <summary>A cylinder's mesh, without its collider: the wheel's shape is IRDSWheel's ray.</summary>
	static Mesh WheelMesh () {
		GameObject cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		Mesh mesh = cylinder.GetComponent<MeshFilter>().sharedMesh;
		Object.DestroyImmediate(cylinder);
		return mesh;
	}

	static void View (Transform car, string name, Vector3 position, float distance, float height) {
		IRDSCameraPosition view = SceneKit.Add<IRDSCameraPosition>(name, car);
		view.transform.localPosition = position;
		view.distance = distance;
		view.height = height;
		view.heightDamping = 3f;
		view.rotationDamping = 3f;
	}

	static AudioClip Clip (string name) {
		return Resources.Load<AudioClip>("Sounds/" + name);
	}
}
