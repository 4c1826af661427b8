/*
 * Drives the per-frame look of a car from its controller, drivetrain and optional simple-physics
 * state: steering wheel turn, brake light glow and flares, wheel model pose, skid marks, tire
 * smoke, surface particles, and exhaust backfire and nitro bursts. Awake finds the scene's
 * IRDSSkidmarks and picks legacy or Shuriken emitters for the track, grass and sand surfaces.
 * Start uses that skid reference to spawn the exhaust systems, size the per-wheel history arrays
 * and cache the brake light renderers and flares. Update then runs each step in a fixed order
 * while time is not paused, taking either the full wheel path or the simple-physics path according
 * to useSimplePhysics.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controls car visuals.
/// </summary>
public class IRDSCarVisuals : MonoBehaviour 
{
	/// <summary>
	/// The steering wheel game object.
	/// </summary>
	public GameObject steeringIRDSWheel;
	/// <summary>
	/// The steering wheel max angle.
	/// </summary>
	public float steeringIRDSWheelMaxAngle;
	/// <summary>
	/// The brake lights transform array.
	/// </summary>
	public Transform[] brakeLightsTransform;
	/// <summary>
	/// The skidmarks width.
	/// </summary>
	public float frontTiresSkidmarksWidth = 0.275f;
	/// <summary>
	/// The rear skidmarks width.
	/// </summary>
	public float rearTiresSkidmarksWidth = 0.275f;
	/// <summary>
	/// The horizontal skidmarks offset.
	/// </summary>
	public float frontTiresSkidmarkOffset;
	/// <summary>
	/// The rear horizontal skidmarks offset.
	/// </summary>
	public float rearTiresSkidmarkOffset;
	/// <summary>
	/// Lateral offset per wheel for skid marks and surface particles, signed by side in Start:
	/// right wheels get the positive offset and left wheels the negative one, both scaled by the
	/// car's world x scale. Start replaces this array with one sized to the controller's wheel
	/// count.
	/// </summary>
	private float[] skidMarkOffset = new float[4];
	/// <summary>
	/// The skid smoke threshold.
	/// </summary>
	public float skidSmokeThreshold = 0.15f;
	/// <summary>
	/// The skid mark threshold.
	/// </summary>
	public float skidMarkThreshold = 0.1f;
	/// <summary>
	/// The skid effects threshold.
	/// </summary>
	public float skidEffectsThreshold = 0.5f;
	/// <summary>
	/// The exhaust's particle systems: [0] the backfire's, [1] the nitro's when it has its own.
	/// </summary>
	private List<ParticleSystem[]> exhaustParticles;
	/// <summary>
	/// The use back fire light.
	/// </summary>
	public bool useBackFireLight = true;
	/// <summary>
	/// The backfire lights.
	/// </summary>
	public Light[] backFireLights;
	/// <summary>
	/// The particle multiplier.
	/// </summary>
	public float particleMultiplier = 1f;
	/// <summary>
	/// The light multiplier.
	/// </summary>
	public float lightMultiplier = 1f;
	/// <summary>
	/// The light range.
	/// </summary>
	public float lightRange = 3.6f;
	/// <summary>
	/// The color of the lights.
	/// </summary>
	public Color backFireLightColor = new Color32(255,177,000,255);
	/// <summary>
	/// The brake lights flare.
	/// </summary>
	private LensFlare[] brakeLightsFlare;
	/// <summary>
	/// The lights flare.
	/// </summary>
	private LensFlare[] LightsFlare;
	/// <summary>
	/// The brake lights intensity rate.
	/// </summary>
	public float brakeIntensityRate = .2f;
	/// <summary>
	/// The car controller.
	/// </summary>
	private IRDSCarControllInput carController;
	/// <summary>
	/// The drivetrain.
	/// </summary>
	private IRDSDrivetrain drivetrain;
	/// <summary>
	/// The last skids.
	/// </summary>
	private int[] lastSkid;
	/// <summary>
	/// The last smokes.
	/// </summary>
	private Vector3[] lastSmoke;
	/// <summary>
	/// The last grasses.
	/// </summary>
	private Vector3[] lastGrass;
	/// <summary>
	/// The last powders.
	/// </summary>
	private Vector3[] lastPowder;
	/// <summary>
	/// The last last positions.
	/// </summary>
	public List<List<Vector3[]>> lastPosition;
	/// <summary>
	/// The last emit times.
	/// </summary>
	private float[] lastEmitTime;
	/// <summary>
	/// The last emit times smokes.
	/// </summary>
	private float[] lastEmitTimeSmoke;
	/// <summary>
	/// The last emits others.
	/// </summary>
	private float[] lastEmitTimeOthers;
	/// <summary>
	/// The tire smokes.
	/// </summary>
	public ParticleSystem[] tireSmoke;
	/// <summary>
	/// The use tire smoke.
	/// </summary>
	public bool useTireSmoke;
	/// <summary>
	/// The wheel visuals.
	/// </summary>
	public IRDSWheel[] wheels;
	/// <summary>
	/// The skidmarks.
	/// </summary>
	private IRDSSkidmarks skid;
	/// <summary>
	/// The brake lights index.
	/// </summary>
	private int[] brakeLightsIndex;
	/// <summary>
	/// Whether the brake lights are switched by enabling their renderers.
	/// </summary>
	public bool onOffBrakeLightsRenderers;
	/// <summary>
	/// The brake light renderers.
	/// </summary>
	public Renderer[] brakeLightRenderers;
	/// <summary>
	/// The sound controller.
	/// </summary>
	private IRDSSoundController soundController;
	/// <summary>
	/// The last back fire time.
	/// </summary>
	private float lastBackFireTime;
	/// <summary>
	/// The brake intensity.
	/// </summary>
	private float brakeIntensity;
	/// <summary>
	/// The last steering.
	/// </summary>
	private float lastSteering;
	/// <summary>
	/// The use simple physics.
	/// </summary>
	public bool useSimplePhysics;
	/// <summary>
	/// The simple physics.
	/// </summary>
	private IRDSSimplePhysics simplePhysics;
	private Camera mainCamera;
	/// <summary>
	/// The backfire particle system.
	/// </summary>
	public ParticleSystem backfireSystem;
	/// <summary>
	/// The nitro particle system.
	/// </summary>
	public ParticleSystem nitroParticleSystem;
	/// <summary>
	/// The activate nitro effect.
	/// </summary>
	public bool activateNitroEffect = true;
	/// <summary>
	/// The activate back fire effect.
	/// </summary>
	public bool activateBackFireEffect = true;
	/// <summary>
	/// The use back fire for nitro.
	/// </summary>
	public bool useBackFireForNitro = true;
	/// <summary>
	/// The use nitro light.
	/// </summary>
	public bool useNitroLight = true;
	/// <summary>
	/// The nitro particle multiplier.
	/// </summary>
	public float nitroParticleMultiplier = 1f;
	/// <summary>
	/// The nitro light multiplier.
	/// </summary>
	public float nitroLightMultiplier = 1f;
	/// <summary>
	/// The nitro light range.
	/// </summary>
	public float nitroLightRange = 3.6f;
	/// <summary>
	/// The color of the nitro lights.
	/// </summary>
	public Color nitroLightColor = new Color32(255,177,000,255);
	/// <summary>
	/// The nitro lights.
	/// </summary>
	public Light[] nitroLights;
	/// <summary>
	/// The property name of the intensity material value.
	/// </summary>
	public string propertyName = "_Intensity"; 
	/// <summary>
	/// The use legacy particles, if false will lookup for
	/// the materials shurikenproperties form the IRDSSkidmarks instance.
	/// </summary>
	public bool[] useLegacyParticle = new bool[3];
	#region Public Functions
	/// <summary>
	/// Gets the skidmarks instance.
	/// </summary>
	/// <returns>The skidmarks.</returns>
	public IRDSSkidmarks GetSkidmarks() 
	{
		return skid;
	}
	/// <summary>
	/// Gets the visual steering wheel max angle.
	/// </summary>
	/// <returns>The visual steering max angle.</returns>
	public float GetVisualSteeringMaxAngle() 
	{
		return steeringIRDSWheelMaxAngle;
	}
	/// <summary>
	/// Sets the visual steering wheel max angle.
	/// </summary>
	/// <param name="newVal">New value.</param>
	public void SetVisualSteeringMaxAngle(float newVal) 
	{
		// Stored as is, with no range check; steeringWheelRotation multiplies it by the smoothed
		// input in [-1, 1], so the steering wheel turns up to this many degrees each way.
		steeringIRDSWheelMaxAngle = newVal;
	}
	#endregion
	#region Mono overrides
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake() 
	{
		// Takes the first IRDSSkidmarks found in the scene; when there is none, skid stays null
		// and the skid, smoke and surface particle paths below are skipped.
		skid = FindObjectOfType(typeof(IRDSSkidmarks)) as IRDSSkidmarks;
		// Guards against an inspector array that was cleared, because the three slots are read by
		// index: [0] track, [1] grass, [2] sand.
		if(useLegacyParticle == null || useLegacyParticle.Length == 0) 
		{
			useLegacyParticle = new bool[3];
		}
		if(skid != null) 
		{
			// A surface uses Shuriken only when its first emitter is set to non-legacy and has a
			// Shuriken system; in any other case, including an empty emitter list, the legacy path
			// is chosen. The same test repeats for grass and sand.
			if(skid.trackPhysicMaterial.newParticlesEmitters.Count != 0 && !skid.trackPhysicMaterial.newParticlesEmitters[0].useLegacy && skid.trackPhysicMaterial.newParticlesEmitters[0].shuriken != null) 
			{
				useLegacyParticle[0] = false;
			}
			else
			{
				useLegacyParticle[0] = true;
			}
			if(skid.grassPhysicMaterial.newParticlesEmitters.Count != 0 && !skid.grassPhysicMaterial.newParticlesEmitters[0].useLegacy && skid.grassPhysicMaterial.newParticlesEmitters[0].shuriken != null) 
			{
				useLegacyParticle[1] = false;
			}
			else
			{
				useLegacyParticle[1] = true;
			}
			if(skid.sandPhysicMaterial.newParticlesEmitters.Count != 0 && !skid.sandPhysicMaterial.newParticlesEmitters[0].useLegacy && skid.sandPhysicMaterial.newParticlesEmitters[0].shuriken != null) 
			{
				useLegacyParticle[2] = false;
			}
			else
			{
				useLegacyParticle[2] = true;
			}
		}
		// May be null; tireModelVisualsSimplePhysics reads it without a check, so useSimplePhysics
		// needs this component on the same object.
		simplePhysics = GetComponent<IRDSSimplePhysics>();
	}
	/// <summary>
	/// Inits the particle systems.
	/// </summary>
	void Start()
	{
		// Restores the default material property that brakeLight writes when the inspector field
		// was cleared.
		if(propertyName == string.Empty) 
		{
			propertyName ="_Intensity";
		}
		// Each IRDSBackFireFinder under the car marks one exhaust outlet; each outlet gets its own
		// backfire system and, when nitro uses separate systems, a second nitro system at the same
		// pose.
		IRDSBackFireFinder[] backfires = transform.GetComponentsInChildren<IRDSBackFireFinder>();
		exhaustParticles = new List<ParticleSystem[]>();
		// Slot 0 always holds the backfire systems; slot 1 exists only when nitro has its own
		// systems, and BackFireVisual reads it only under that same flag.
		exhaustParticles.Add(new ParticleSystem[backfires.Length]);
		if(!useBackFireForNitro) 
		{
			exhaustParticles.Add(new ParticleSystem[backfires.Length]);
		}
		// Light arrays are sized to the outlet count even when lights are off, leaving null
		// entries; BackFireVisual touches them only when the matching light flag is set.
		backFireLights = new Light[backfires.Length];
		nitroLights = new Light[backfires.Length];
		int bindex = 0;
		// Initiate backfire particles values.
		if(exhaustParticles.Count != 0)
		{
			foreach(IRDSBackFireFinder backfire in backfires) 
			{
				GameObject prefab;
				if(backfireSystem == null) 
				{
					// Without an assigned system, a prefab is loaded from Resources by path and
					// spawned at the outlet's world position and rotation.
					prefab = Instantiate(Resources.Load("Efectos/BackFireParticles"),backfire.transform.position,backfire.transform.rotation) as GameObject;
				}
				else
				{
					prefab = Instantiate(backfireSystem.transform.gameObject,backfire.transform.position,backfire.transform.rotation) as GameObject;
				}
				if(useBackFireLight) 
				{
					// A point light parented to the spawned system, 0.2 units along its local z,
					// starting disabled at zero intensity until the first burst.
					GameObject flare = new GameObject();
					flare.AddComponent<Light>();
					flare.transform.parent = prefab.transform;
					flare.transform.localPosition = new Vector3(0f,0f,0.2f);
					flare.transform.localEulerAngles = Vector3.zero;
					backFireLights[bindex] = flare.GetComponent<Light>();
					backFireLights[bindex].type = LightType.Point;
					backFireLights[bindex].range = lightRange;
					backFireLights[bindex].color = backFireLightColor;
					backFireLights[bindex].intensity = 0f;
					backFireLights[bindex].enabled = false;
				}
				// Expects the spawned object to carry a ParticleSystem on its root. Reparenting to
				// the car keeps the world pose set at spawn, so the flame then follows the car.
				exhaustParticles[0][bindex] = prefab.GetComponent<ParticleSystem>();
				exhaustParticles[0][bindex].transform.parent = transform;
				bindex++;
			}
			// Iniciate nitro particles values.
			if(!useBackFireForNitro) 
			{
				// The outlet index restarts so nitro systems and lights line up with the backfire
				// ones outlet by outlet.
				bindex = 0;
				foreach(IRDSBackFireFinder backfire in backfires) 
				{
					GameObject prefab;
					if(nitroParticleSystem == null) 
					{
						prefab = Instantiate(Resources.Load("Efectos/BackFireParticles"),backfire.transform.position,backfire.transform.rotation) as GameObject;
					}
					else
					{
						prefab = Instantiate(nitroParticleSystem.transform.gameObject,backfire.transform.position,backfire.transform.rotation) as GameObject;
					}
					if(useNitroLight) 
					{
						GameObject flare = new GameObject();
						flare.AddComponent<Light>();
						flare.transform.parent = prefab.transform;
						flare.transform.localPosition = new Vector3(0f,0f,0.2f);
						flare.transform.localEulerAngles = Vector3.zero;
						nitroLights[bindex] = flare.GetComponent<Light>();
						nitroLights[bindex].type = LightType.Point;
						nitroLights[bindex].range = nitroLightRange;
						nitroLights[bindex].color = nitroLightColor;
						nitroLights[bindex].intensity = 0f;
						nitroLights[bindex].enabled = false;
					}
					exhaustParticles[1][bindex] = prefab.GetComponent<ParticleSystem>();
					
					exhaustParticles[1][bindex].transform.parent = transform;
					bindex++;
				}	
			}
		}
		// The controller's wheel count sizes the per-wheel history arrays below, so this component
		// needs an IRDSCarControllInput on the same object.
		carController = GetComponent(typeof(IRDSCarControllInput)) as IRDSCarControllInput;
		skidMarkOffset = new float[carController.wheels.Length];
		soundController = GetComponent(typeof(IRDSSoundController)) as IRDSSoundController;
		drivetrain = GetComponent(typeof(IRDSDrivetrain)) as IRDSDrivetrain;
		lastSkid = new int[carController.wheels.Length];
		lastSmoke = new Vector3[carController.wheels.Length];
		lastGrass = new Vector3[carController.wheels.Length];
		lastPowder = new Vector3[carController.wheels.Length];
		lastEmitTime = new float[carController.wheels.Length];
		lastEmitTimeOthers = new float[carController.wheels.Length];
		lastEmitTimeSmoke = new float[carController.wheels.Length];
		// Indexed as [surface][emitter][wheel], mirroring skid.physicsMaterials and each
		// material's emitter list, so tireModelVisuals can keep the last emit position per wheel
		// for each custom emitter. Stays empty when there is no skidmarks object.
		lastPosition = new List<List<Vector3[]>>();
		if(skid != null) 
		{
			for(int surfaceIndex = 0; surfaceIndex < skid.physicsMaterials.Count; surfaceIndex++) 
			{
				lastPosition.Add(new List<Vector3[]>());
				for(int emitterIndex = 0; emitterIndex < skid.physicsMaterials[surfaceIndex].newParticlesEmitters.Count; emitterIndex++) 
				{
					lastPosition[surfaceIndex].Add(new Vector3[carController.wheels.Length]);
				}
			}
		}
		for (int i = 0; i < carController.wheels.Length; i++) {
			// -1 means no skid strip in progress, so the first AddSkidMark for this wheel is
			// passed -1 instead of an earlier mark index, and tireModelVisuals measures its first
			// gap with the frame time.
			lastSkid[i] = -1;
			lastSmoke[i] = Vector3.zero;
			lastGrass[i] = Vector3.zero;
			lastPowder[i] = Vector3.zero;
			lastEmitTime[i] = 0f;
			lastEmitTimeOthers[i] = 0f;
			lastEmitTimeSmoke[i] = 0f;
		}
		// Also fills brakeLightRenderers and brakeLightsFlare, which brakeLight reads every frame.
		brakeLightsIndex = getBrakeLights();
		bindex = 0;
		if(skid != null && skid.trackPhysicMaterial != null && skid.trackPhysicMaterial.newParticlesEmitters != null && skid.trackPhysicMaterial.newParticlesEmitters.Count > 0)
		{
			// Tire smoke systems are created only when the track's first emitter is non-legacy
			// with a tire smoke prefab; otherwise tireSmoke keeps its inspector value.
			if(skid.trackPhysicMaterial.newParticlesEmitters[0].shurikenTire != null && !skid.trackPhysicMaterial.newParticlesEmitters[0].useLegacy) 
			{
				tireSmoke = new ParticleSystem[carController.wheels.Length];
			}
			// useTireSmoke is set from the array length alone.
			if(tireSmoke.Length > 0) 
			{
				useTireSmoke = true;
			}
			else
			{
				useTireSmoke = false;
			}
			foreach(IRDSWheel w in carController.GetIRDSWheels())
			{
				// Picks the offset by corner and flips it for left wheels. With
				// frontTiresSkidmarkOffset 0.1 and an x scale of 2, the front right wheel gets 0.2
				// and the front left -0.2; rear wheels use rearTiresSkidmarkOffset the same way.
				skidMarkOffset[bindex] = !w.isLeft && w.isFront? frontTiresSkidmarkOffset * transform.lossyScale.x:
					w.isLeft && w.isFront? frontTiresSkidmarkOffset * -1 * transform.lossyScale.x : w.isLeft && !w.isFront ? rearTiresSkidmarkOffset * -1 * transform.lossyScale.x: rearTiresSkidmarkOffset * transform.lossyScale.x;
				if(skid.trackPhysicMaterial.newParticlesEmitters[0].shurikenTire != null && !skid.trackPhysicMaterial.newParticlesEmitters[0].useLegacy) 
				{
					tireSmoke[bindex] = Instantiate(skid.trackPhysicMaterial.newParticlesEmitters[0].shurikenTire);
					// Parented to the wheel model's parent rather than the model, so it does not
					// spin with the tire; tireModelVisuals copies the model's suspension height
					// onto it each frame.
					tireSmoke[bindex].transform.parent = w.model.transform.parent;
					// Width scales with the car's x scale: 0.275 at scale 2 gives 0.55.
					float width =  w.isFront? frontTiresSkidmarksWidth * transform.lossyScale.x : rearTiresSkidmarksWidth * transform.lossyScale.x;
					// Left wheels turn the system -90 degrees and push it half a width to +x;
					// right wheels mirror both, so the two sides are mirror images.
					if(w.isLeft) 
					{
						tireSmoke[bindex].transform.localEulerAngles = new Vector3(0f,-90f,0);
						tireSmoke[bindex].transform.localPosition = new Vector3(width / 2,0,0);
						
					}else{
						tireSmoke[bindex].transform.localEulerAngles = new Vector3(0f,90f,0);
						tireSmoke[bindex].transform.localPosition = new Vector3(-(width / 2),0,0);
					}
					// Scales the emitter object to the tire: radius on x and y, tread width on z.
					tireSmoke[bindex].transform.localScale = new Vector3(w.radius,w.radius,width);
				}
				bindex++;
			}
		}
		// Replaces any inspector wheel list with the controller's, which the visual loops iterate.
		wheels = carController.GetIRDSWheels();
	}
	/// <summary>
	/// Update car visual.
	/// </summary>
	void Update()
	{
		// A zero time scale means paused; skipping everything leaves steering, lights, wheel poses
		// and exhaust effects frozen in their last state.
		if(Time.timeScale != 0f) 
		{
			steeringWheelRotation();
			brakeLight(carController.GetBrakeInput());
			if(useSimplePhysics) 
			{
				tireModelVisualsSimplePhysics();
			}
			else
			{
				tireModelVisuals();
			}
			BackFireVisual();
		}
	}
	#endregion
	#region Wheel Functions
	/// <summary>
	/// Steering wheel rotation.
	/// </summary>
	void steeringWheelRotation() {
		// Spining the steering wheel to rotate front.
		if(steeringIRDSWheel != null) 
		{
			// When the player drives, the steering wheel follows the raw input with smoothing;
			// under the pilot it follows the first wheel's actual steering instead.
			if(!carController.carPilot) 
			{
				if(carController.inputSteer > lastSteering) 
				{
					// Moves toward the input by the difference, capped at 0.03 per frame. From 0
					// with full input 1, each frame adds 0.03, so full lock is reached after about
					// 34 frames; a gap of 0.01 closes in one step of 0.00999.
					lastSteering += Mathf.Clamp(Mathf.Abs(lastSteering - carController.inputSteer) * 0.999f, 0f,0.03f);
				}
				else if(carController.inputSteer < lastSteering) 
				{
					lastSteering -= Mathf.Clamp(Mathf.Abs(lastSteering - carController.inputSteer) * 0.999f, 0f,0.03f);
				}
				else if(carController.inputSteer == 0f)
				{
					lastSteering = 0f;
				}
				lastSteering = Mathf.Clamp(lastSteering,-1f,1f);
				// Only the local z angle changes, keeping the model's x and y tilt. With a max
				// angle of 450 and lastSteering 0.5, z becomes -225 degrees; positive steering
				// turns it negative.
				steeringIRDSWheel.transform.localEulerAngles = new Vector3(steeringIRDSWheel.transform.localEulerAngles.x,steeringIRDSWheel.transform.localEulerAngles.y,-(lastSteering * steeringIRDSWheelMaxAngle));
				
			}
			else
			{
				// Blends from the previous angle toward the first wheel's steering with t =
				// fixedDeltaTime * 40, e.g. 0.8 for a 0.02 s fixed step, then stores that steering
				// as the next frame's start point.
				steeringIRDSWheel.transform.localEulerAngles = new Vector3(steeringIRDSWheel.transform.localEulerAngles.x,steeringIRDSWheel.transform.localEulerAngles.y,Mathf.Lerp(-lastSteering * steeringIRDSWheelMaxAngle,-(carController.GetIRDSWheels()[0].steering * steeringIRDSWheelMaxAngle),Time.fixedDeltaTime * 40f));
				lastSteering = carController.GetIRDSWheels()[0].steering;
			}
		}
	}
	/// <summary>
	/// Brake light material intensity
	/// </summary>
	/// <param name="brakeInput">Brake input.</param>
	public void brakeLight(float brakeInput) 
	{
		// bi walks brakeLightsIndex in step with i; both run over brakeLightsTransform.
		int bi = 0;
		if(brakeInput > 0) 
		{
			// Intensity rises by brakeIntensityRate per frame while braking and falls by the same
			// rate when brake input is exactly zero; negative input leaves it unchanged. With the
			// default 0.2 it takes 25 frames to reach the cap of 5.
			brakeIntensity += brakeIntensityRate;
		}
		else if(brakeInput == 0)
		{
			brakeIntensity -= brakeIntensityRate;
		}
		brakeIntensity = Mathf.Clamp(brakeIntensity,0f,5f);
		// Any positive intensity turns the lights on, either by enabling renderers or by writing
		// the intensity into the material slot found by getBrakeLights. Flares are enabled only
		// when off, so repeated frames do not reassign them.
		if(brakeIntensity > 0f)
		{
			if(brakeLightsTransform.Length != 0) 
			{
				for(int i = 0;i < brakeLightsTransform.Length; i++) 
				{
					if(onOffBrakeLightsRenderers) 
					{
						if(brakeLightRenderers[i]) 
						{
							brakeLightRenderers[i].enabled = true;
						}
					}
					else
					{
					// brakeLightRenderers and brakeLightsIndex both have one entry per brake light
					// transform from getBrakeLights; a missing renderer is skipped.
					if(brakeLightRenderers[i] && brakeLightRenderers[i].materials.Length > 0 && brakeLightRenderers[i].materials[brakeLightsIndex[bi]])
						{
						brakeLightRenderers[i].materials[brakeLightsIndex[bi]].SetFloat(propertyName,brakeIntensity);
						}
					}
					bi ++;
				}
				// Emit brakelights flares.
				if(brakeLightsFlare.Length != 0) 
				{
					for(int i = 0; i < brakeLightsFlare.Length; i++) 
					{
						if(!brakeLightsFlare[i].enabled) 
						{
							brakeLightsFlare[i].enabled = true;		
						}
					}
				}
			}
		}
		else if(brakeIntensity == 0f)
		{
			// Only at exactly zero after the clamp are the lights switched off and the material
			// set to 0; this repeats every frame the car is not braking.
			bi = 0;
			if(brakeLightsTransform.Length != 0) {
				for(int i = 0;i < brakeLightsTransform.Length; i++) 
				{
					if(onOffBrakeLightsRenderers) 
					{
						if(brakeLightRenderers[i]) 
						{
							brakeLightRenderers[i].enabled = false;
						}
					}
					else
					{
					if(brakeLightRenderers[i] && brakeLightRenderers[i].materials.Length > 0 && brakeLightRenderers[i].materials[brakeLightsIndex[bi]])
						{
							brakeLightRenderers[i].materials[brakeLightsIndex[bi]].SetFloat(propertyName,brakeIntensity);
						}
					}
					bi ++;
				}
				if(brakeLightsFlare.Length != 0) 
				{
					for(int i = 0; i < brakeLightsFlare.Length; i++) 
					{
						if(brakeLightsFlare[i].enabled) 
						{
							brakeLightsFlare[i].enabled = false;
						}
					}
				}
			}
		}
	}
	#endregion
	#region Wheel Visuals Functions
	/// <summary>
	/// Wheel visualize.
	/// </summary>
	void tireModelVisuals()
	{
		// Sound flags are cleared each frame and set again by any wheel on grass or sand, so the
		// controller sees true when at least one wheel is on that surface this frame.
		carController.grassSound = false;
		carController.gravelSound = false;
		for (int i = 0; i < wheels.Length; i++) 
		{
			bool smoke = false;
			// Effects need a skidmarks object and compressed suspension; a wheel with zero
			// compression is treated as off the ground and its skid strip ends.
			if(skid && wheels[i].compression != 0) 
			{
				float deltaTime = 0f;
				// During a strip the gap is the time since the last mark; at a strip's start it is
				// one frame. posOffset shifts the mark along the wheel's velocity by the distance
				// covered in that gap.
				if(lastSkid[i] != -1) 
				{
					deltaTime = Time.time - lastEmitTime[i];
				}
				else
				{
					deltaTime = Time.deltaTime;
				}
				Vector3 posOffset = wheels[i].wheelVelo * deltaTime;
				Vector3 point = Vector3.zero;
				Vector3 normal = Vector3.zero;
				Collider contactCollider;
				// Contact data comes from the old suspension's hit or from the ray hit, by the
				// wheel's mode; without a collider nothing is emitted this frame and lastSkid is
				// left as is.
				if(wheels[i].oldSuspension)
				{
					contactCollider = wheels[i].GetHit().collider;
					point = wheels[i].GetHit().point ;
					normal = wheels[i].GetHit().normal;
				} else 
				{
					contactCollider = wheels[i].GetRayHit().collider ;
					point = wheels[i].GetRayHit().point ;
					normal = wheels[i].GetRayHit().normal ;
				}
				if(contactCollider) 
				{
					float width = wheels[i].isFront? frontTiresSkidmarksWidth * transform.lossyScale.x : rearTiresSkidmarksWidth * transform.lossyScale.x;
					// A surface counts as track when it has no physic material and the default
					// settings ask for track particles, or when its material's dynamic friction is
					// exactly 1.
					if(contactCollider.sharedMaterial == null && skid.defaulNoPhysicMaterial.useTrackParticles || (contactCollider.sharedMaterial != null && contactCollider.sharedMaterial.dynamicFriction == 1f)) 
					{
						// The first track material seen is stored on the skidmarks object. The
						// break leaves the whole wheel loop, so this wheel and the ones after it
						// skip their effects and pose updates until the next frame; once stored,
						// this branch no longer matches.
						if(skid.trackPhysicMaterial.physicsMaterials == null && contactCollider.sharedMaterial != null && contactCollider.sharedMaterial.dynamicFriction == 1f) 
						{
						// Grab track physic material for track skidmarks.
						skid.trackPhysicMaterial.physicsMaterials = contactCollider.sharedMaterial;
						break;
						}
						// skidmark is slip ratio relative to the wheel's peak slip; above 0.8 it
						// adds tire-edge smoke. slip turns slip velocity into effect strength: at
						// slipVelo 10, 10 * 0.07 - 0.5 = 0.2, so effects run; at 7 or less it is
						// zero or below and the strip ends.
						float skidmark = Mathf.Abs(wheels[i].slipRatio / wheels[i].maxSlip);
						float slip = Mathf.Abs(wheels[i].slipVelo) * 0.07f - skidEffectsThreshold;
						if(slip > 0f) 
						{
							// Marks are added only after more than one fixed step has passed, so a
							// high frame rate does not add several marks per physics step.
							if (deltaTime > Time.fixedDeltaTime) 
							{
								// Skidmarks adaption.
								float adaptment = Mathf.Clamp(Mathf.Abs(Vector3.Dot(wheels[i].wheelVelo.normalized, wheels[i].GetIRDSWheelTransform().forward)), 0.35f, 1f);
								// Width narrows when the wheel slides sideways: the dot of
								// velocity and wheel forward is 1 rolling straight and near 0
								// sideways, clamped to 0.35, so a full slide leaves a mark 35% as
								// wide. Strength is slip minus skidMarkThreshold, e.g. 0.2 - 0.1 =
								// 0.1, and the returned index is passed in with the next mark.
								lastSkid[i] = skid.AddSkidMark(point + (posOffset) + wheels[i].transform.right * skidMarkOffset[i], normal, slip - skidMarkThreshold, lastSkid[i],width * adaptment);
								lastEmitTime[i] = Time.time;
							}
							Vector3 smokepos;
							if(skidmark > .8f) 
							{
								// Emit smoke particles.
								smoke = true;
								// Smoke comes from the bottom of the tire model at a random spot
								// across the tread width.
								smokepos = wheels[i].model.transform.position - wheels[i].model.transform.up * wheels[i].radius + wheels[i].model.transform.right * Random.Range(-width / 2, width / 2);
								if(useLegacyParticle[0]) 
								{							
									lastSmoke[i] = skid.addSmoke(smokepos,normal, slip - skidSmokeThreshold, wheels[i].wheelVelo,wheels[i].slipVelo,lastSmoke[i], lastEmitTimeSmoke[i], wheels[i].radius,true,false);
								}
								else
								{
									// The tire smoke system starts only when stopped, with the
									// wheel driven and the car's speed at 12 or less; the pose
									// code below stops it again.
									if(useTireSmoke && tireSmoke[i].isStopped && wheels[i].driveTorque > 0f && carController.GetCarSpeed() <= 12f) 
									{
										tireSmoke[i].Play();
									}
									lastSmoke[i] = skid.addSmoke(smokepos,normal, slip - skidSmokeThreshold, wheels[i].wheelVelo,wheels[i].slipVelo,lastSmoke[i], lastEmitTimeSmoke[i], wheels[i].radius,true,true);
								}
							}
							// Ground-level smoke is emitted at the contact point on every slipping
							// frame, not only above the 0.8 ratio.
							smokepos = point + wheels[i].model.transform.right * Random.Range(-width / 2, width / 2);
							if(useLegacyParticle[0]) 
							{
								lastSmoke[i] = skid.addSmoke(smokepos,normal, slip - skidSmokeThreshold, wheels[i].wheelVelo,wheels[i].slipVelo,lastSmoke[i], lastEmitTimeSmoke[i], wheels[i].radius,false,false);
							}
							else
							{
								lastSmoke[i] = skid.addSmoke(smokepos,normal, slip - skidSmokeThreshold, wheels[i].wheelVelo,wheels[i].slipVelo,lastSmoke[i], lastEmitTimeSmoke[i], wheels[i].radius,false,true);
							}
							lastEmitTimeSmoke[i] = Time.time;
						}
						else
						{
							lastSkid[i] = -1;
						}
						
					}
					else
					{
						// Off-track surfaces never leave skid marks; surface particles run instead
						// while the wheel turns faster than 0.1.
						lastSkid[i] = -1;
						// Others effects adaption.
						if(Mathf.Abs(wheels[i].angularVelocity) > 0.1f) 
						{
							// Strength is the distance of 0.07 * slip velocity from 0.7: rolling
							// with no slip gives 0.7, slipVelo 10 gives 0, slipVelo 20 gives 0.7
							// again.
							float others = Mathf.Abs(wheels[i].slipVelo * 0.07f - 0.7f);
							Vector3 othersPos = point + (wheels[i].transform.right * skidMarkOffset[i]) + (wheels[i].model.transform.right * Random.Range(-width / 2, width / 2));
							// decide wich particles to use acording to the physic material properties.
							switch (wheels[i].materialIndex) {
							// materialIndex picks the effect: -1 none, -2 grass, -3 sand, -4 grass
							// and sand, -5 a surface not yet mapped, and 0 or more an entry in
							// skid.physicsMaterials with its own emitters.
							case -1: // Default physic material nothing found anything. Noupdate
								break;
							case -2: // Grass particles
								carController.grassSound = true;
								if(useLegacyParticle[1]) 
								{
									lastGrass[i] = skid.addGrass(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastGrass[i],lastEmitTimeOthers[i],false);
								}
								else
								{
									lastGrass[i] = skid.addGrass(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastGrass[i],lastEmitTimeOthers[i],true);
								}
								break;
							case -3: // Sand particles
								carController.gravelSound = true;
								if(useLegacyParticle[2]) 
								{
									lastPowder[i] = skid.addPowder(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastPowder[i],lastEmitTimeOthers[i],false);
								}
								else
								{
									lastPowder[i] = skid.addPowder(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastPowder[i],lastEmitTimeOthers[i],true);
								}

								break;
							case -4: // Grass and Sand Grass Greater particles
								carController.grassSound = true;
								if(useLegacyParticle[1]) 
								{
									lastGrass[i] = skid.addGrass(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastGrass[i],lastEmitTimeOthers[i],false);
								}
								else
								{
									lastGrass[i] = skid.addGrass(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastGrass[i],lastEmitTimeOthers[i],true);
								}
								carController.gravelSound = true;
								if(useLegacyParticle[2]) 
								{
									lastPowder[i] = skid.addPowder(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastPowder[i],lastEmitTimeOthers[i],false);
								}
								else
								{
									lastPowder[i] = skid.addPowder(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastPowder[i],lastEmitTimeOthers[i],true);
								}
								break;
							case -5: // User particle system not matter the physics maretial
								// For an unmapped surface with no physic material, the default
								// settings decide grass and/or sand; with a material, its
								// lower-cased name fills an empty grass, sand or combined slot,
								// and nothing is emitted this frame.
								bool noPhysics = contactCollider.sharedMaterial == null;
								if(noPhysics)
								{
									if(skid.defaulNoPhysicMaterial.useGrassParticles) 
									{
										carController.grassSound = true;
										if(useLegacyParticle[1]) 
										{
											lastGrass[i] = skid.addGrass(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastGrass[i],lastEmitTimeOthers[i],false);
										}
										else
										{
											lastGrass[i] = skid.addGrass(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastGrass[i],lastEmitTimeOthers[i],true);
										}
									}
									if(skid.defaulNoPhysicMaterial.useSandParticles) 
									{
										carController.gravelSound = true;
										if(useLegacyParticle[2]) 
										{
											lastPowder[i] = skid.addPowder(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastPowder[i],lastEmitTimeOthers[i],false);
										}
										else
										{
											lastPowder[i] = skid.addPowder(othersPos,normal,others,wheels[i].wheelVelo, wheels[i].GetIRDSWheelTransform(),lastPowder[i],lastEmitTimeOthers[i],true);
										}
									}
								}
								else if(skid.grassSandPhysicMaterial.physicsMaterials == null && contactCollider.sharedMaterial.name.ToLower().Contains("grass") && contactCollider.sharedMaterial.name.ToLower().Contains("sand")) 
								{
									skid.grassSandPhysicMaterial.physicsMaterials = contactCollider.sharedMaterial;
								}
								else 
								{
									if(skid.grassPhysicMaterial.physicsMaterials == null && contactCollider.sharedMaterial.name.ToLower().Contains("grass") && !contactCollider.sharedMaterial.name.ToLower().Contains("sand")) 
									{
									skid.grassPhysicMaterial.physicsMaterials = contactCollider.sharedMaterial;
									}
									if(skid.sandPhysicMaterial.physicsMaterials == null && contactCollider.sharedMaterial.name.ToLower().Contains("sand") && !contactCollider.sharedMaterial.name.ToLower().Contains("grass")) 
									{
									skid.sandPhysicMaterial.physicsMaterials = contactCollider.sharedMaterial;
									}
								}
								break;
							default:
								// Each emitter of the material runs: legacy when flagged and its
								// emitter is set, otherwise Shuriken when present. Each keeps its
								// own last position per wheel in
								// lastPosition[material][emitter][wheel].
								for(int itCount = 0; itCount < skid.physicsMaterials[wheels[i].materialIndex].newParticlesEmitters.Count; itCount++) 
								{
									if(skid.physicsMaterials[wheels[i].materialIndex].newParticlesEmitters[itCount].useLegacy && skid.physicsMaterials[wheels[i].materialIndex].newParticlesEmitters[itCount].emitter != null) 
									{
										lastPosition[wheels[i].materialIndex][itCount][i] = skid.addParticle(othersPos,normal,others,wheels[i].wheelVelo,wheels[i],lastPosition[wheels[i].materialIndex][itCount][i],lastEmitTimeOthers[i],wheels[i].materialIndex, itCount,false);
									}
									else if(skid.physicsMaterials[wheels[i].materialIndex].newParticlesEmitters[itCount].shuriken != null) 
									{
										lastPosition[wheels[i].materialIndex][itCount][i] = skid.addParticle(othersPos,normal,others,wheels[i].wheelVelo,wheels[i],lastPosition[wheels[i].materialIndex][itCount][i],lastEmitTimeOthers[i],wheels[i].materialIndex, itCount,true);
									}
								}
								break;
								
							}
							// All surface emitters of a wheel share this one last emit time.
							lastEmitTimeOthers[i] = Time.time;
							lastSkid[i] = - 1;
						}
						else
						{
							lastEmitTimeOthers[i] = -1f;
							lastSkid[i] = - 1;
						}
					}
				}
			}
			else
			{
				lastSkid[i] = - 1;
			}
			
			// Stays zero when the model is missing, so the calliper is then placed at its parent's
			// origin.
			Vector3 localPosition = Vector3.zero;
			bool isLeft = wheels[i].isLeft;
			// Camber is mirrored so the two sides tilt symmetrically: left uses the angle as is,
			// right negates it.
			float camber = isLeft ? wheels[i].CamberAngle : -wheels[i].CamberAngle;
			// Change each wheel visual according to the selected suspension type.
			if(wheels[i].model != null) 
			{
				if (useTireSmoke) {
				tireSmoke[i].transform.localPosition = new Vector3(tireSmoke[i].transform.localPosition.x,wheels[i].model.transform.localPosition.y,tireSmoke[i].transform.localPosition.z);
				// The emitter follows the model's suspension height and rolls 4 degrees per frame,
				// in a direction set by side and spin direction.
				tireSmoke[i].transform.localEulerAngles = new Vector3(0, tireSmoke[i].transform.localEulerAngles.y, tireSmoke[i].transform.localEulerAngles.z + (4 * ((isLeft) ? -1 : 1) * Mathf.Sign(wheels[i].angularVelocity)));
					// Tire smoke stops on any frame without tire-edge smoke or when speed is above
					// 12, the reverse of its start condition.
					if(!smoke || carController.GetCarSpeed() > 12f) 
					{
						if(tireSmoke[i].isPlaying) 
						{
							tireSmoke[i].Stop();
						}
					}
				}
				// Spin is the wheel's rotation converted from radians; yaw is max steering angle
				// times steering, e.g. 30 * 0.5 = 15 degrees.
				wheels[i].model.transform.localEulerAngles = new Vector3(Mathf.Rad2Deg * wheels[i].rotation, wheels[i].maxSteeringAngle * wheels[i].steering,0);
				// Adding spring height.
				switch(wheels[i].suspensionType) 
				{
				case IRDSWheel.SuspensionType.Old:
					// Eases the model height toward (compression - 1) * travel at rate 35 per
					// second: compression 1 gives 0, compression 0.5 with travel 0.2 gives -0.1.
					localPosition = new Vector3(0, Mathf.Lerp(wheels[i].model.transform.localPosition.y, (wheels[i].compression - 1) * wheels[i].suspensionTravel, Time.deltaTime * 35), 0);
					wheels[i].model.transform.localPosition = localPosition;
					wheels[i].GetCamberTransform().localEulerAngles = new Vector3(wheels[i].tireAngles.x,wheels[i].tireAngles.y,wheels[i].tireAngles.z + camber);
					break;
				case IRDSWheel.SuspensionType.Basic:
					Vector3 pos = wheels[i].basicSuspension.GetWheelPosition(wheels[i].compression, wheels[i].suspensionTravel);
					// Turns the linkage position into a model offset relative to the wheel's rest
					// height and travel.
					localPosition = new Vector3(0, pos.y - wheels[i].wheelLocalPosition.y - wheels[i].suspensionTravel, 0);
					wheels[i].model.transform.localPosition = localPosition;
					wheels[i].GetIRDSWheelTransform().localEulerAngles = new Vector3(wheels[i].tireAngles.x,wheels[i].tireAngles.y,wheels[i].tireAngles.z + camber);
					break;
				case IRDSWheel.SuspensionType.MacPherson:
					// Resetting the angles first each frame keeps the mount rotation from
					// stacking: the *= below applies it once on top of pure camber.
					wheels[i].GetIRDSWheelTransform().localEulerAngles = new Vector3(0,0,camber);
					Vector3 result = wheels[i].macPhersonSuspension.GetWheelPosition(wheels[i].compression, wheels[i].suspensionTravel, wheels[i].wheelLocalPosition, wheels[i].isLeft);
					// Only x and z are taken relative to the rest position; y from the linkage is
					// used directly.
					localPosition = new Vector3(result.x - wheels[i].wheelLocalPosition.x, result.y, result.z - wheels[i].wheelLocalPosition.z);
					wheels[i].model.transform.localPosition = localPosition;
					wheels[i].GetIRDSWheelTransform().localRotation *= wheels[i].macPhersonSuspension.mountrot;
					break;
				case IRDSWheel.SuspensionType.Double_Whishbone:
					wheels[i].GetIRDSWheelTransform().localEulerAngles = new Vector3(0,0,camber);
					Vector3 middle = wheels[i].wishBoneSuspension.GetWheelPosition(wheels[i].compression, wheels[i].wheelLocalPosition, wheels[i].suspensionTravel, wheels[i].isLeft);
					localPosition = new Vector3(middle.x - wheels[i].wheelLocalPosition.x, middle.y, middle.z - wheels[i].wheelLocalPosition.z);
					wheels[i].model.transform.localPosition = localPosition;
					wheels[i].GetIRDSWheelTransform().localRotation *= wheels[i].wishBoneSuspension.mountrot;
					break;
				}
			}
			if(wheels[i].modelCalliper != null) 
			{
				// The calliper follows the suspension offset and steering but not the tire's spin,
				// with camber on its z axis.
				wheels[i].modelCalliper.transform.localPosition = localPosition;
				float steering = wheels[i].maxSteeringAngle * wheels[i].steering;
				wheels[i].modelCalliper.transform.localEulerAngles = new Vector3(wheels[i].modelCalliper.transform.localEulerAngles.x,steering,camber);
			}
		}
	}
	/// <summary>
	/// Wheels the model visualize using simple physics.
	/// </summary>
	void tireModelVisualsSimplePhysics()
	{
		carController.grassSound = false;
		carController.gravelSound = false;
		for (int i = 0; i < wheels.Length; i++) 
		{
			// Ground contact comes from the body-level simple physics, so all wheels emit or end
			// their strips together.
			if(skid != null && simplePhysics.onGround) 
			{
				// The gap is always measured from the last mark, even when no strip is in
				// progress.
				float deltaTime = Time.time - lastEmitTime[i];
				Vector3 posOffset = wheels[i].wheelVelo * deltaTime;
				PhysicMaterial contactMaterial = null;
				Vector3 point = Vector3.zero;
				Vector3 normal = Vector3.zero;
				contactMaterial = simplePhysics.contactMaterial;
				Transform wheelTransform = wheels[i].GetIRDSWheelTransform();
				// With no ray hit here, the contact point is the wheel's lowest point along its
				// own up axis and the normal is the car's up.
				point = wheelTransform.position - wheelTransform.up * wheels[i].radius;
				normal = transform.up;
				if(contactMaterial != null) 
				{
					
					float width = wheels[i].isFront? frontTiresSkidmarksWidth * transform.lossyScale.x : rearTiresSkidmarksWidth * transform.lossyScale.x;
					// Unlike the full path, any material counts as track when the default settings
					// ask for track particles.
					if(skid.defaulNoPhysicMaterial.useTrackParticles || contactMaterial.dynamicFriction == 1f) 
					{
						if(skid.trackPhysicMaterial.physicsMaterials == null && contactMaterial.dynamicFriction == 1f) 
						{
							// Grab track physic material for track skidmarks.
							skid.trackPhysicMaterial.physicsMaterials = contactMaterial;
							// As in tireModelVisuals, this leaves the wheel loop for the frame
							// once the first track material is stored.
							break;
						}
						// Strength is the mean of longitudinal and lateral slip, clamped to 0 to
						// 20. With 1.0 and 0.6 it is 0.8, and slip is 0.8 - 0.5 = 0.3.
						float skidmark = Mathf.Clamp((simplePhysics.longSlip + simplePhysics.lateralSlip) / 2f,0,20);
						float slip = skidmark - skidEffectsThreshold;
						if(slip > 0f) 
						{
							if (deltaTime > Time.fixedDeltaTime) 
							{
								// Skidmarks adaption.
								float adaptment = Mathf.Clamp(Mathf.Abs(Vector3.Dot(wheels[i].wheelVelo.normalized, wheelTransform.forward)), 0.35f, 1f);
								lastSkid[i] = skid.AddSkidMark(point + (posOffset) + wheels[i].transform.right * skidMarkOffset[i], normal, slip - skidMarkThreshold, lastSkid[i],width * adaptment);
								lastEmitTime[i] = Time.time;
							}
							Vector3 smokepos;
							// With a non-negative skidEffectsThreshold, any frame that gets here
							// has skidmark above zero, so tire-edge smoke runs on every slipping
							// frame.
							if(skidmark > 0f) 
							{
								// Emit smoke particles.
								smokepos = wheels[i].model.transform.position - wheels[i].model.transform.up * wheels[i].radius + wheels[i].model.transform.right * Random.Range(-width / 2, width / 2);
								if(useLegacyParticle[0]) 
								{							
									// Smoke is driven by the body's velocity and the averaged slip
									// instead of per-wheel values.
									lastSmoke[i] = skid.addSmoke(smokepos,normal, slip - skidSmokeThreshold, simplePhysics.body.velocity,skidmark,lastSmoke[i], lastEmitTimeSmoke[i], wheels[i].radius,true,false);
								}
								else
								{
									if(useTireSmoke && tireSmoke[i].isStopped && wheels[i].driveTorque > 0f && carController.GetCarSpeed() <= 12f) 
									{
										tireSmoke[i].Play();
									}
									lastSmoke[i] = skid.addSmoke(smokepos,normal, slip - skidSmokeThreshold, simplePhysics.body.velocity,skidmark,lastSmoke[i], lastEmitTimeSmoke[i], wheels[i].radius,true,true);
								}
							}
							smokepos = point + wheels[i].model.transform.right * Random.Range(-width / 2, width / 2);
							if(useLegacyParticle[0]) 
							{
								lastSmoke[i] = skid.addSmoke(smokepos,normal, slip - skidSmokeThreshold, simplePhysics.body.velocity,skidmark,lastSmoke[i], lastEmitTimeSmoke[i], wheels[i].radius,false,false);
							}
							else
							{
								lastSmoke[i] = skid.addSmoke(smokepos,normal, slip - skidSmokeThreshold, simplePhysics.body.velocity,skidmark,lastSmoke[i], lastEmitTimeSmoke[i], wheels[i].radius,false,true);
							}
							lastEmitTimeSmoke[i] = Time.time;
						}
						else
						{
							lastSkid[i] = -1;
						}
						
					}
					else
					{
						lastSkid[i] = -1;
						// Others effects adaption.
						if(Mathf.Abs(wheels[i].angularVelocity) > 0.1f) 
						{
							// Same curve as the full path, on the averaged slip: no slip gives
							// 0.7, slip 0.7 gives 0.
							float others = Mathf.Abs(Mathf.Clamp((simplePhysics.longSlip + simplePhysics.lateralSlip) / 2f,0,20) - 0.7f);
							// Surfaces are matched by reference to the grass, sand and combined
							// slots on the skidmarks object; a material in none of them emits
							// nothing here.
							Vector3 othersPos = point + (wheels[i].transform.right * skidMarkOffset[i]) + (wheels[i].model.transform.right * Random.Range(-width / 2, width / 2));
							// decide wich particles to use acording to the physic material properties.
							if(simplePhysics.contactMaterial == skid.grassPhysicMaterial.physicsMaterials)
							{
								carController.grassSound = true;
								if(useLegacyParticle[1]) 
								{
									lastGrass[i] = skid.addGrass(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastGrass[i],lastEmitTimeOthers[i],false);
								}
								else
								{
									lastGrass[i] = skid.addGrass(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastGrass[i],lastEmitTimeOthers[i],true);
								}
							}
							else if(simplePhysics.contactMaterial == skid.sandPhysicMaterial.physicsMaterials)
							{	
								carController.gravelSound = true;
								if(useLegacyParticle[2]) 
								{
									lastPowder[i] = skid.addPowder(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastPowder[i],lastEmitTimeOthers[i],false);
								}
								else
								{
									lastPowder[i] = skid.addPowder(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastPowder[i],lastEmitTimeOthers[i],true);
								}
							}
							else if(simplePhysics.contactMaterial == skid.grassSandPhysicMaterial.physicsMaterials) // Grass and Sand
							{	
								carController.grassSound = true;
								if(useLegacyParticle[1]) 
								{
									lastGrass[i] = skid.addGrass(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastGrass[i],lastEmitTimeOthers[i],false);
								}
								else
								{
									lastGrass[i] = skid.addGrass(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastGrass[i],lastEmitTimeOthers[i],true);
								}
								carController.gravelSound = true;
								if(useLegacyParticle[2]) 
								{
									lastPowder[i] = skid.addPowder(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastPowder[i],lastEmitTimeOthers[i],false);
								}
								else
								{
									lastPowder[i] = skid.addPowder(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastPowder[i],lastEmitTimeOthers[i],true);
								}
							}
							else if(contactMaterial == null) 
							{
								bool noPhysics = contactMaterial == null;
								if(noPhysics)
								{
									if(skid.defaulNoPhysicMaterial.useGrassParticles) 
									{
										carController.grassSound = true;
										if(useLegacyParticle[1]) 
										{
											lastGrass[i] = skid.addGrass(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastGrass[i],lastEmitTimeOthers[i],false);
										}
										else
										{
											lastGrass[i] = skid.addGrass(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastGrass[i],lastEmitTimeOthers[i],true);
										}
									}
									if(skid.defaulNoPhysicMaterial.useSandParticles) 
									{
										carController.gravelSound = true;
										if(useLegacyParticle[2]) 
										{
											lastPowder[i] = skid.addPowder(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastPowder[i],lastEmitTimeOthers[i],false);
										}
										else
										{
											lastPowder[i] = skid.addPowder(othersPos,normal,others,simplePhysics.body.velocity, wheelTransform,lastPowder[i],lastEmitTimeOthers[i],true);
										}
									}
								}
								else if(skid.grassSandPhysicMaterial.physicsMaterials == null && contactMaterial.name.ToLower().Contains("grass") && contactMaterial.name.ToLower().Contains("sand")) 
								{
									skid.grassSandPhysicMaterial.physicsMaterials = contactMaterial;
								}
								else 
								{
									if(skid.grassPhysicMaterial.physicsMaterials == null && contactMaterial.name.ToLower().Contains("grass") && !contactMaterial.name.ToLower().Contains("sand")) 
									{
										skid.grassPhysicMaterial.physicsMaterials = contactMaterial;
									}
									if(skid.sandPhysicMaterial.physicsMaterials == null && contactMaterial.name.ToLower().Contains("sand") && !contactMaterial.name.ToLower().Contains("grass")) 
									{
										skid.sandPhysicMaterial.physicsMaterials = contactMaterial;
									}
								}
							}
							lastEmitTimeOthers[i] = Time.time;
							lastSkid[i] = - 1;
						}
						else
						{
							lastEmitTimeOthers[i] = -1f;
							lastSkid[i] = - 1;
						}
					}
				}
			}
			else
			{
				lastSkid[i] = -1;
			}
			// Change each wheel visual according to the selected suspension type.
			float steering = wheels[i].maxSteeringAngle * simplePhysics.steering;
			// All wheels share the body's steering and spin, so every wheel model turns and rolls
			// alike.
			if(wheels[i].model != null) 
			{
				wheels[i].model.transform.localEulerAngles = new Vector3(Mathf.Rad2Deg * simplePhysics.rotation, steering,0);
			}
			if(wheels[i].modelCalliper != null) 
			{
				// Eases the calliper to -travel when airborne and 0 on the ground at rate 20 per
				// second; with travel 0.2 it settles at -0.2.
				wheels[i].modelCalliper.transform.localPosition = Vector3.up * Mathf.Lerp(wheels[i].modelCalliper.transform.localPosition.y, (!simplePhysics.onGround ? -1 : 0) * wheels[i].suspensionTravel, Time.deltaTime * 20f);
				wheels[i].modelCalliper.transform.localEulerAngles = new Vector3(0,steering,0);
			}
		}
	}
	#endregion
	#region Functions
	/// <summary>
	/// Gets the indexes for the brake lights mesh.
	/// </summary>
	/// <returns>The brake lights array.</returns>
	private int[] getBrakeLights()
	{
		int[] materialIndexes;
		int itBrakeLight= 0;
		int itBrakeLightsTransform = 0;
		int maxFlares = 0;
		// Both arrays match brakeLightsTransform one to one, which brakeLight relies on when
		// indexing by i.
		materialIndexes = new int[brakeLightsTransform.Length];
		brakeLightRenderers = new Renderer[brakeLightsTransform.Length];
		if(brakeLightsTransform.Length == 0) 
		{
			// With no brake lights, brakeLightsFlare stays null; brakeLight checks the transform
			// count before reading it.
			return materialIndexes;
		}
		LensFlare[] flare;
		LensFlare[,] activeBrakeLights;
		// A row for each brake light, as wide as the one with the most flares.
		foreach(Transform brake in brakeLightsTransform) 
		{
			if(brake != null) 
			{
				// The largest flare count sets the grid width, e.g. lights with 2 and 3 flares
				// give a 2 by 3 grid.
				maxFlares = Mathf.Max(maxFlares, brake.GetComponentsInChildren<LensFlare>().Length);
			}
		}
		activeBrakeLights = new LensFlare[brakeLightsTransform.Length,maxFlares];
		foreach(Transform brake in brakeLightsTransform) 
		{
			if(brake != null) 
			{
				brakeLightRenderers[itBrakeLightsTransform] = brake.GetComponent<Renderer>();
				flare = brake.GetComponentsInChildren<LensFlare>();
				for(int i = 0; i < flare.Length; i++) 
				{
					activeBrakeLights[itBrakeLightsTransform,itBrakeLight] = flare[i];
					itBrakeLight++;
					
				}
			}
			itBrakeLight = 0;
			itBrakeLightsTransform ++;
		}
		// Sized for the full grid, then filled with non-null flares in light order and trimmed:
		// with 2 and 3 flares the grid has 6 cells, 5 filled, and the array ends at length 5.
		brakeLightsFlare = new LensFlare[activeBrakeLights.Length];
		int itArray = 0;
		for(int i = 0; i < brakeLightsTransform.Length;i ++) 
		{
			for(int e = 0;e < maxFlares; e++) 
			{
				if(activeBrakeLights[i,e] != null) 
				{
					brakeLightsFlare[itArray] = activeBrakeLights[i,e];
					itArray++;
				}
			}
		}
		System.Array.Resize(ref brakeLightsFlare, itArray);
		itBrakeLight = 0;
		itBrakeLightsTransform = 0;
		if(brakeLightsTransform.Length != 0) 
		{
			for(int i = 0;i < brakeLightsTransform.Length; i++) 
			{
				if(brakeLightsTransform[i] != null && brakeLightsTransform[i].GetComponent<Renderer>()) 
				{
					for(int e = 0; e < brakeLightsTransform[i].GetComponent<Renderer>().materials.Length;e++) 
					{
						// Keeps the last material slot using the emissive lights shader; a
						// renderer without one keeps index 0.
						if(brakeLightsTransform[i].GetComponent<Renderer>().materials[e] && brakeLightsTransform[i].GetComponent<Renderer>().materials[e].shader.name == "Car/LightsEmmissive") 
						{
							materialIndexes[itBrakeLight] = e;
						}
					}
				}
				itBrakeLight ++;
			}
		}
		return materialIndexes;
	}
	#endregion
	#region Back fire
	/// <summary>
	/// Visualize the backfire.
	/// </summary>
	void BackFireVisual() 
	{
		// Runs only when the controller reports a drivetrain; the drivetrain field itself comes
		// from this object in Start.
		if(exhaustParticles.Count != 0 && carController.GetDrivetrain()) 
		{
			// && binds before ||: backfire fires when rpm exceeds maxRPM / 1.2, about 83% of the
			// limit, with throttle under 0.25, or when nitro is burning with fuel and shares the
			// backfire systems.
			if(activateBackFireEffect &&  drivetrain.rpm > (drivetrain.maxRPM / 1.2f) && drivetrain.throttle < 0.25f || activateNitroEffect && drivetrain.nitroFuel > 0f && drivetrain.useNitro && useBackFireForNitro) 
			{
				float size = 0f;
				if(exhaustParticles[0].Length > 0) 
				{
					// Flame size follows power relative to original power: at full original power
					// it is 0.2 * 745.6999, about 149.1; zero current power is replaced by 0.2% of
					// the original, giving about 0.298.
					size = (drivetrain.currentPower == 0 ? drivetrain.originalPower * .002f : drivetrain.currentPower) / drivetrain.originalPower * .2f * 745.6999f;
				}
				float lightInt = size * lightMultiplier;
				// Emit random grater particles on particle system and control the lights.
				if(Time.time - Random.Range(0.001f,1f) > lastBackFireTime) 
				{
					// A burst fires once the time since the last one exceeds a fresh random 0.001
					// to 1 second, so bursts come at irregular intervals of up to about a second.
					for(int i = 0; i< exhaustParticles[0].Length;i ++) 
					{
						exhaustParticles[0][i].startSize = size * particleMultiplier;
						exhaustParticles[0][i].enableEmission = true;
						exhaustParticles[0][i].Play();
					}
					if(useBackFireLight) 
					{
						for(int i = 0; i < backFireLights.Length;i++) 
						{
							backFireLights[i].enabled = true;
							backFireLights[i].intensity = lightInt * 2f;
						}
					}
					soundController.BackFire();
					// Shared with nitro bursts, so either kind of burst delays the next one of
					// both.
					lastBackFireTime = Time.time ;
				}
				else if(useBackFireLight)
				{
					// Between bursts each light toggles between off and full each frame, which
					// gives a flicker.
					for(int i = 0; i < backFireLights.Length; i++) 
					{
						if(backFireLights[i].intensity == 0f) 
						{
							backFireLights[i].intensity = lightInt * 2f;
						}
						else
						{
							backFireLights[i].intensity = 0f;
						}
					}
				}
			}
			else
			{
				// Stops new emission but lets live particles finish; the lights are cut at once.
				for(int i = 0; i < exhaustParticles[0].Length; i++) 
				{
					exhaustParticles[0][i].enableEmission = false;
				}
				if(useBackFireLight) 
				{
					for(int i = 0; i < backFireLights.Length; i++) 
					{
						backFireLights[i].intensity = 0;
						backFireLights[i].enabled = false;
					}
				}
			}
			// Emit particles and lights on nitro fire.
			if(activateNitroEffect && drivetrain.nitroFuel > 0f && drivetrain.useNitro && !useBackFireForNitro) 
			{
				// Same size formula as the backfire, scaled by the nitro multipliers instead.
				float size = (drivetrain.currentPower == 0 ? drivetrain.originalPower * .002f : drivetrain.currentPower) / drivetrain.originalPower * .2f * 745.6999f;
				float lightInt = size * nitroLightMultiplier;
				if(Time.time - Random.Range(0.001f,1f) > lastBackFireTime) 
				{
					for(int i = 0; i < exhaustParticles[1].Length;i ++) 
					{
						exhaustParticles[1][i].startSize = size * nitroParticleMultiplier;
						exhaustParticles[1][i].enableEmission = true;
						exhaustParticles[1][i].Play();
					}
					if(useNitroLight) 
					{
						for(int i = 0; i < nitroLights.Length;i++) 
						{
							nitroLights[i].enabled = true;
							nitroLights[i].intensity = lightInt * 2f;
						}
					}
					lastBackFireTime = Time.time ;
				}
				else if(useNitroLight)
				{
					for(int i = 0; i < nitroLights.Length; i++) 
					{
						if(nitroLights[i].intensity == 0f) 
						{
							nitroLights[i].intensity = lightInt * 2f;
						}
						else
						{
							nitroLights[i].intensity = 0f;
						}
					}
				}
			}
			else if(!useBackFireForNitro)
			{
				// Slot 1 exists only when nitro has its own systems, so this branch is gated by
				// the same flag.
				for(int i = 0; i < exhaustParticles[1].Length; i++) 
				{
					exhaustParticles[1][i].enableEmission = false;
				}
				if(useNitroLight) 
				{
					for(int i = 0; i < nitroLights.Length; i++) 
					{
						nitroLights[i].intensity = 0;
						nitroLights[i].enabled = false;
					}
				}
			}
		}
	}
	#endregion
}
