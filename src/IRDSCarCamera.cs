/*
 * Keeps a camera on one car at a time, chosen from a list of candidate cars whose child
 * camera-position components define the available views. Start collects the cars, picks the race
 * target (preferring a player car), builds a car-by-view table and, while the static intro flag is
 * set, flies a gravity-free dummy rigidbody along the track waypoints until a key is pressed.
 * FixedUpdate computes a speed-based damping multiplier, runs the intro or hands the camera to the
 * race target once, then the camera pass runs in LateUpdate or FixedUpdate. That pass uses one of
 * three placements: snapping to road points, chasing with damping and collision pull-in, or
 * copying a fixed mount. targetIndex selects the row and viewIndex the column of that table, and
 * each target or view switch copies the view's parameters into the public tuning fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IRDSCarCamera : MonoBehaviour
{
    /// <summary>
    /// Waypoint-derived yaw from the previous pass, so LerpAngle can smooth toward the next
    /// waypoint heading.
    /// </summary>
    private float lastRotation;
	/// <summary>
	/// Every transform under the RoadCamera_Pos object except that object itself; it stays unset
	/// when no such object exists.
	/// </summary>
	private List<Transform> roadpointsList;
	/// <summary>
	/// Cars the camera may follow; an index here is the row index of cameraViewsTransform and the
	/// slot index of depthObject.
	/// </summary>
	private List<IRDSCarControllInput> potentialTarget = new List<IRDSCarControllInput>();
	/// <summary>
	/// Smoothed horizontal velocity of the target rigidbody, fed back each pass as the start of the
	/// next Lerp.
	/// </summary>
	private Vector3 prevVelocity = Vector3.zero;
	private Vector3 currentVelocity = Vector3.zero;
	/// <summary>
	/// Position of the intro dummy in the local space of the waypoint it is heading to; within 15
	/// units it steers to the next waypoint.
	/// </summary>
	private Vector3 RelativeWaypointPosition = new Vector3(0, 0, 0);
	private Vector3 prevVelocityTarget = new Vector3();

	/// <summary>
	/// Entries 1 and 2 are the exterior views; changeView aims at the car root for them instead of
	/// at the view's own transform.
	/// </summary>
	private string[] cameraViews = { "Driver", "ExteriorViewFar", "ExteriorViewNear", "FrontBumper", "Hood", "InteriorMiddle", "Roof", "WheelLeft", "WheelRight" };

	// The variables
	public Transform target;    // The target the camera goes after
	/// <summary>
	/// The car the camera settles on when the intro ends: the inspector target if set, else the
	/// last player car found, else the first candidate.
	/// </summary>
	private Transform raceTarget;
	public float height = 1.0f; // The standard height of the camera
	public float heightDamping = 3.0f;  // How fast it moves to the new height
	public float rotationDamping = 3.0f;   // How fast it turns.
	public float distance = 4.0f;   // The distance from the target 
	public Transform roadPoints;
	public bool roadCamera;
	private int targetIndex;
	/// <summary>
	/// Shared by two modes: the index of the nearest road point in road camera mode and of the next
	/// waypoint during the intro.
	/// </summary>
	private int currentRoadpoint;
	public int zoomFactorMin = 5;
	public int zoomFactorMax = 25;
	/// <summary>
	/// Local distance at which the road camera field of view reaches zoomFactorMin, so far cars
	/// appear zoomed in.
	/// </summary>
	public int zoomingDistance = 100;
	public float initialViewSpeed = 50f;
	private int previousRoadpoint;
	private GameObject cameraToFollow;
	private Vector3 velocity;
	/// <summary>
	/// Set once FixedUpdate has handed the camera to the race target; until then the handover is
	/// retried, and after it a lost target triggers changeTarget.
	/// </summary>
	private bool justOnce;
	public GUIText initalCounter;
	private IRDSLevelLoadVariables loadedSettings;
	private int viewIndex;
	/// <summary>
	/// Rows are cars and columns are their camera positions in child order; rows of cars with fewer
	/// views than the widest car keep null slots.
	/// </summary>
	private IRDSCameraPosition[,] cameraViewsTransform;
	/// <summary>
	/// Per car, the transform of its child depth point finder, or null when the car has none.
	/// </summary>
	private Transform[] depthObject;
    /// <summary>
    /// Static, so every camera instance shares it; true means the intro fly-through is running
    /// instead of the race camera.
    /// </summary>
    public static bool initialView = true;

    /// <summary>
    /// The delay start time.
    /// </summary>
	public float delayStartTime;
	/// <summary>
	/// Time the intro ended, or Start ran without one; freeCamera is released once delayStartTime
	/// has passed since then.
	/// </summary>
	private float lastDelayTime;
	public bool freeCamera;
	public bool forceFreeCamera;

	[HideInInspector]
	public bool isColliding;

    /// <summary>
    /// This IF disables the camera collision correction that keeps the camera from hanging into crashed cars/walls
    /// </summary>
    public bool overrideCollisionCorrection;

	/// <summary>
	/// Each override flag below skips the matching step of the camera pass so another script can
	/// drive that part.
	/// </summary>
	[HideInInspector]
	public bool overrideRotation;
	[HideInInspector]
	public bool overrideLookAt;
	[HideInInspector]
	public bool overridePosition;
	[HideInInspector]
	public bool overrideFieldOfView;

	/// <summary>
	/// -1 sets every bit, selecting all layers.
	/// </summary>
	public LayerMask ignoreLayers = (-1);
	/// <summary>
	/// Seconds the collision linecast has stayed blocked; reset to zero on the first clear pass.
	/// </summary>
	private float blockedTime;
	/// <summary>
	/// True after chase mode has switched the target to the view transform; road mode clears it
	/// after switching back to the car.
	/// </summary>
	private bool wasOnRoadMode;

	public bool runCameraInFixedUpdate;

	/// <summary>
	/// Writes the static intro flag shared by all instances.
	/// </summary>
	public static void SetInitialView(bool flag)
	{
		initialView = flag;
	}

    public static bool GetInitialView()
    {
        return initialView;
    }

    /// <summary>
    /// Returns the transform of the camera target at any given moment in time
    /// </summary>
    /// <returns>The target</returns>
	public Transform GetTarget()
	{
		return target;
	}

    /// <summary>
    /// Sets the dampening for the camera to follow the car sideways.
    /// </summary>
	public float sidesDamping;

	/// <summary>
	/// Sides distance
	/// </summary>
	public Vector3 distanceSides = Vector3.zero;


    /// <summary>
    /// This IF enables camera dampening based on the speed of the car
    /// </summary>
	public bool activateDampingSpeed;
    /// <summary>
    /// The minimum value of dampening speed
    /// </summary>
	public float dampingSpeedMultiplierMin = .1f;
    /// <summary>
    /// The maximum value of dampening speed
    /// </summary>
	public float dampingSpeedMultiplierMax = 1f;
    /// <summary>
    /// The speed of the car that defines the minimum camera speed
    /// </summary>
	public float dampingMinSpeed = 5f;
    /// <summary>
    /// The speed of the car that defines the maximum camera speed
    /// </summary>
	public float dampingMaxSpeed = 20f;
	/// <summary>
	/// Recomputed every FixedUpdate and multiplied into every damping rate of the camera pass; 1
	/// when speed damping is off or no car is current.
	/// </summary>
	public float currentDampingSpeedMultiplier;

    /// <summary>
    /// Activates the on road camera system
    /// </summary>
	public void ActivateRoadCamera()
	{
		roadCamera = true;
	}

    /// <summary>
    /// Deactivates the on road camera system
    /// </summary>
	public void DeactivateRoadCamera()
	{
		roadCamera = false;
	}

    /// <summary>
    /// This IF makes the camera use the up vector of the target when looking at it
    /// </summary>
    public bool useTargetUpVector;

	/// <summary>
	/// Y is added to the chase yaw; X and Z are added to pitch and roll after LookAt.
	/// </summary>
	[HideInInspector]
	public Vector3 externalRotation = Vector3.zero;

    /// <summary>
    /// Adds a car to the list of camera targets
    /// </summary>
    /// <param name="newOpp">New opp.</param>
	public void AddOpponent(IRDSCarControllInput newOpp)
	{
		// Only cars with a drivetrain or with external car physics are accepted, and a car already
		// listed is not added twice.
		IRDSCarControllerAI aiController = newOpp.GetComponent<IRDSCarControllerAI>();
		if (newOpp.GetDrivetrain() || (aiController != null && aiController.isExternalCarPhysics == true))
		{
			if (potentialTarget.Contains(newOpp) == false)
			{
				potentialTarget.Add(newOpp);
			}
		}
		// The view table is rebuilt on every call, even when no car was added, so its rows follow
		// the new list order.
		initializeViews();
	}

    /// <summary>
    /// Removes a car from the list of camera targets
    /// </summary>
    /// <param name="Opp">OPP</param>
	public bool RemoveOpponent(IRDSCarControllInput Opp)
	{
		// Removal shifts later cars down one index, so the view table is rebuilt and targetIndex
		// is found again from the target's root.
		bool ret = potentialTarget.Remove(Opp);
		initializeViews();
		// A destroyed target compares equal to null, in which case the camera moves on to the next
		// car.
		if (target == null) { changeTarget(); }
		else
		{
			// Example: following the car at index 3 and removing index 1 leaves that car at index
			// 2, which FindTargetIndex returns.
			targetIndex = FindTargetIndex();
		}
		return ret;
	}



    /// <summary>
    /// Get method to retrieve the height variable
    /// </summary>
    /// <returns>The height.</returns>
	public float GetHeight()
	{
		return height;
	}

    /// <summary>
    /// Sets the height. Used to change the height in runtime via script
    /// </summary>
    /// <param name="val">Value.</param>
	public void SetHeight(float val)
	{
		height = val;
	}

    /// <summary>
    /// Get method to retrieve the heightDamping variable.
    /// </summary>
    /// <returns>The height damping.</returns>
	public float GetHeightDamping()
	{
		return heightDamping;
	}

    /// <summary>
    /// Sets the height damping. Can be used to change the parameter in runtime via script
    /// </summary>
    /// <param name="val">Value.</param>
	public void SetHeightDamping(float val)
	{
		heightDamping = val;
	}

    /// <summary>
    /// Get method to retreive the rotationDamping parameter
    /// </summary>
    /// <returns>The rotation damping.</returns>
	public float GetRotationDamping()
	{
		return rotationDamping;
	}

    /// <summary>
    /// Sets the rotation damping.Used to change the parameter in runtime via script
    /// </summary>
    /// <param name="val">Value.</param>
	public void SetRotationDamping(float val)
	{
		rotationDamping = val;
	}

    /// <summary>
    /// Used to return the distance to the target
    /// </summary>
    /// <returns>The distance.</returns>
	public float GetDistance()
	{
		return distance;
	}

    /// <summary>
    /// Used to set the distance value via script
    /// </summary>
    /// <param name="val">Value.</param>
	public void SetDistance(float val)
	{
		distance = val;
	}

	/// <summary>
	/// Resets per-race state and reruns Start; the list is cleared first so Start repopulates it
	/// without keeping old cars.
	/// </summary>
	public void Initialize()
	{
		currentRoadpoint = 0;
		potentialTarget.Clear();
		roadCamera = false;
		wasOnRoadMode = false;
		justOnce = false;
		targetIndex = 0;
		previousRoadpoint = 0;
		Start();
    }
          
	#region default source code
	void Start()
	{
        myCamera = GetComponent<Camera>();

		// Level settings are optional; without them initialViewSpeed keeps its inspector value.
		if (FindObjectOfType(typeof(IRDSLevelLoadVariables)))
		{
			loadedSettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}

		raceTarget = target;

		if (loadedSettings)
		{
			initialViewSpeed = loadedSettings.initialViewSpeed;
		}

		IRDSCarControllInput[] findObjects = FindObjectsOfType(typeof(IRDSCarControllInput)) as IRDSCarControllInput[];

		foreach (IRDSCarControllInput car in findObjects)
		{
			IRDSCarControllerAI aiController = car.GetComponent<IRDSCarControllerAI>();
			// Drivetrain cars need an AI controller to qualify here, unlike in AddOpponent; cars
			// with external physics qualify without the duplicate check.
			if ((car.GetDrivetrain() && aiController != null && potentialTarget.Contains(car) == false) || (aiController != null && aiController.isExternalCarPhysics == true))
			{
				potentialTarget.Add(car);
			}
		}
		int i = 0;
		if (!raceTarget)
		{
			// The loop does not break, so the last player car wins; with player cars at indices 1
			// and 3, targetIndex ends at 3.
			foreach (IRDSCarControllInput car in potentialTarget)
			{
				IRDSCarControllerAI aiController = car.GetComponent<IRDSCarControllerAI>();
				if (car.GetComponent<IRDSCarControllInput>().carPilot || (aiController != null && aiController.IsPlayer == true))
				{
					raceTarget = car.transform;
					targetIndex = i;
				}
				i++;
			}
			// Falling back to the first car leaves targetIndex at 0, matching that car.
			if (!raceTarget && potentialTarget.Count > 0) { raceTarget = potentialTarget[0].transform; }
		}

		if (potentialTarget.Count > 0)
		{
			int carIndex = 0;
			// One slot per car in list order; cars without a depth point finder leave a null slot.
			depthObject = new Transform[potentialTarget.Count];
			foreach (IRDSCarControllInput carController in potentialTarget)
			{
				if (carController.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>())
				{
					depthObject[carIndex] = carController.GetComponentInChildren<IRDSObjectDepthPointFinder>().transform;
				}
				carIndex++;
			}
		}

		// The view table must exist before the intro or any target switch reads
		// cameraViewsTransform.
		initializeViews();
		getRoadPoints();

		// The intro follows a dummy object instead of a car; an existing dummy is reused when
		// Initialize reruns Start.
		if (initialView)
		{
			if (cameraToFollow == null)
			{
				cameraToFollow = new GameObject();
				cameraToFollow.AddComponent<Rigidbody>();
			}

			cameraToFollow.GetComponent<Rigidbody>().useGravity = false;
			cameraToFollow.name = "DummyCamTarget";

			if (IRDSWPManager.waypoints != null)
			{
				// The dummy starts at waypoint 0 and becomes the target; its rigidbody is the one
				// the intro steers.
				cameraToFollow.transform.position = IRDSWPManager.waypoints[0].position;

				target = cameraToFollow.transform;
				prevVelocityTarget = Vector3.zero;
				velocity = Vector3.Slerp(prevVelocityTarget, target.InverseTransformPoint(IRDSWPManager.waypoints[currentRoadpoint].position), Time.deltaTime) * 50;
				targetRigidbody = target.root.GetComponent<Rigidbody>();

			}
		}

		if (initalCounter != null)
		{
			initalCounter.enabled = false;
		}

		// Without an intro the free camera delay starts counting from Start instead of from the
		// key press.
		if (initialView == false)
		{
			lastDelayTime = Time.time;
		}
	}

	private void FixedUpdate()
	{
		if (IRDSStatistics.instance.CurrentCar != null && activateDampingSpeed)
		{
			// Lerp clamps its factor, so speeds below dampingMinSpeed give the minimum and above
			// dampingMaxSpeed the maximum; at 12.5 with the defaults the factor is 0.5 and the
			// multiplier 0.55.
			currentDampingSpeedMultiplier = Mathf.Lerp(dampingSpeedMultiplierMin, dampingSpeedMultiplierMax, (IRDSStatistics.instance.CurrentCar.GetCarInputs().body.velocity.magnitude - dampingMinSpeed) / (dampingMaxSpeed - dampingMinSpeed));
		}
		else
		{
			currentDampingSpeedMultiplier = 1f;
		}

		if (initialView == true)
		{
			initialRaceView();
		}
		else
		{
			// The handover runs once after the intro; with no cars the target is cleared and the
			// handover is retried every step.
			if (!justOnce && !freeCamera)
			{
				if (potentialTarget.Count > 0)
				{
					IRDSStatistics.startTime1 = Time.time;
					if (raceTarget == false) { raceTarget = potentialTarget[0].transform; }
					target = raceTarget;
					targetRigidbody = target.root.GetComponent<Rigidbody>();
					// The followed car becomes the statistics current car, which waypoint headings
					// and speed damping read.
					IRDSStatistics.instance.CurrentCar = target.GetComponent<IRDSCarControllerAI>();
					justOnce = true;
					if (loadedSettings)
					{
						changeView(loadedSettings.preferredCameraView);
					}
				}
				else
				{
					target = null;
				}
			}
		}
		// The free camera ends after delayStartTime unless forceFreeCamera keeps it on.
		if (freeCamera == true && Time.time - lastDelayTime > delayStartTime && !forceFreeCamera)
		{
			freeCamera = false;
		}

		if (runCameraInFixedUpdate)
		{
			LateUpdateCall();
		}
	}

	/// <summary>
	/// Runs the camera after all Update positioning so it reads the cars' final positions for the
	/// frame.
	/// </summary>
	private void LateUpdate()
	{
		if (!runCameraInFixedUpdate)
		{
			LateUpdateCall();
		}
	}

	private void LateUpdateCall()
	{
		if (freeCamera == false || initialView == true)
		{
			if (target != null)
			{
				// Without a rigidbody on the target's root the velocity-based steps cannot run, so
				// the whole pass is skipped.
				if (targetRigidbody == null) { return; }
				currentVelocity = Vector3.Lerp(prevVelocity, targetRigidbody.velocity, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
				// Only horizontal velocity is kept in the smoothed value.
				currentVelocity.y = 0f;
				prevVelocity = currentVelocity;

				// While paused nothing moves, so the camera keeps its last placement.
				if (Time.timeScale != 0)
				{
					if (roadCamera == true)
					{
						if (wasOnRoadMode)
						{
							// Coming from chase mode, the target may still be the view mount; road
							// mode needs the car itself.
							if (target == cameraViewsTransform[targetIndex, viewIndex].transform)
							{
								target = IRDSStatistics.instance.CurrentCar.transform;
								targetRigidbody = target.root.GetComponent<Rigidbody>();
							}
							wasOnRoadMode = false;
						}
						// Example: a car 50 units from the camera with the defaults gives factor
						// 0.5 and a field of view of 15, halfway between 5 and 25.
						float fovControl = 1f - Mathf.Clamp01(target.transform.InverseTransformPoint(myCamera.transform.position).magnitude / zoomingDistance);
						myCamera.fieldOfView = Mathf.Lerp(zoomFactorMin, zoomFactorMax, fovControl);
						// Moves the camera to the nearest road point; the following LookAt then
						// aims it at the car.
						NavigateToRoadpoints();
						if (useTargetUpVector == true)
						{
							transform.LookAt(target, target.up);
						}
						else
						{
							transform.LookAt(target);
						}
					}
					else
					{
						if (!wasOnRoadMode)
						{
							// During the intro the dummy must stay the target, so the switch to
							// the view mount waits until the intro ends.
							if (initialView == false)
							{
								if (cameraViewsTransform.Length > 0)
								{
									if (target != cameraViewsTransform[targetIndex, viewIndex].transform)
									{
										target = cameraViewsTransform[targetIndex, viewIndex].transform;
										targetRigidbody = target.root.GetComponent<Rigidbody>();
									}
									wasOnRoadMode = true;
								}
							}
						}

                        // A non-zero side offset selects the side rig, which replaces the standard
                        // orbit placement and yaw smoothing.
                        bool useDistanceSides = (distanceSides.sqrMagnitude != 0f);

						// When both distance and side offset are zero the view is a fixed mount
						// handled in the else branch below.
						if (distance != 0f || (useDistanceSides))
						{
							if (!overrideFieldOfView)
							{
								if (initialView == false && cameraViewsTransform.Length > 0)
								{
									// Speed times the view's multiplier over 70, clamped to 0..1;
									// at speed 35 with multiplier 1 the wanted field of view is
									// halfway between the view's minimum and maximum.
									float fovControl = Mathf.Clamp01(targetRigidbody.velocity.magnitude * cameraViewsTransform[targetIndex, viewIndex].fieldOfViewChangeSpeedMultiplier / 70);
									// The camera closes 5% of the gap to the wanted field of view
									// each pass instead of jumping.
									myCamera.fieldOfView += (Mathf.Lerp(cameraViewsTransform[targetIndex, viewIndex].minFieldOfView, cameraViewsTransform[targetIndex, viewIndex].maxFieldOfView, fovControl) - myCamera.fieldOfView) * .05f;
								}
							}
							// Calculate the current rotation angles
							float wantedRotationAngle = target.eulerAngles.y;

							// this is to get the correct orientation when following the desired way
							bool waypointRequired = false;
							if (IRDSStatistics.GetCurrentCar() != null)
							{
								// Views flagged to follow waypoints take their yaw from the
								// current car's waypoint, using the pit lane waypoints while the
								// car is on pits.
								if (cameraViewsTransform[targetIndex, viewIndex].getRotationFromWaypoints == true)
								{
									waypointRequired = true;
									if (IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().onPits == true)
									{
										wantedRotationAngle = Mathf.LerpAngle(lastRotation, IRDSWPManager.waypointsPits[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
									}
									else
									{
										wantedRotationAngle = Mathf.LerpAngle(lastRotation, IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().waypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
									}
									lastRotation = wantedRotationAngle;
								}
							}
							float currentRotationAngle = transform.eulerAngles.y;

							// With override or side rig active the camera keeps its present yaw.
							if (!overrideRotation && (useDistanceSides == false))
							{
								currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
							}
							// Convert the angle into a rotation
							var currentRotation = Quaternion.Euler(0, externalRotation.y + currentRotationAngle, 0);

							if (!overridePosition && (useDistanceSides == false))
							{
								// Height is smoothed on its own while horizontal placement follows
								// the target exactly.
								float wantedHeight = target.position.y + height;
								float currentHeight = transform.position.y;
								currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime * currentDampingSpeedMultiplier);
								transform.position = target.position;
								// Moves back along the yaw; with yaw 90 and distance 4 the camera
								// sits 4 units along negative X from the target.
								transform.position -= currentRotation * (Vector3.forward * distance);
								Vector3 currentPosition = transform.position;
								currentPosition.y = currentHeight;
								transform.position = currentPosition;
							}

							if (useDistanceSides)
							{
								float wantedHeight = target.position.y + distanceSides.y;
								float currentHeight = transform.position.y;
								currentHeight = Mathf.Lerp(currentHeight, wantedHeight, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);

								Vector3 prevOrientation = target.eulerAngles;
								// The target is turned to the waypoint heading only for the
								// local-space conversions below, then restored so the car is
								// unaffected.
								if (waypointRequired)
								{
									if (IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().onPits == true)
									{
										target.eulerAngles = IRDSWPManager.waypointsPits[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles;
									}
									else
									{
										target.eulerAngles = IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().waypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles;
									}
								}
								Vector3 localCamPosition = target.InverseTransformPoint(transform.position);
								Vector3 currentRigPosition = localCamPosition;

								Vector3 wantedPosition = distanceSides;
								// The camera drifts in the target's local space toward the side
								// offset, so the rig keeps its place relative to the car as it
								// turns.
								currentRigPosition = Vector3.Lerp(currentRigPosition, wantedPosition, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);
								transform.position = target.TransformPoint(currentRigPosition);
								Vector3 currentPosition = transform.position;
								// Height is set from the separately smoothed value, overriding the
								// rig's vertical position.
								currentPosition.y = currentHeight;
								transform.position = currentPosition;
								if (waypointRequired)
								{
									target.eulerAngles = prevOrientation;
								}
							}

							// Look at the target
							if (!overrideLookAt)
							{
								if (useTargetUpVector)
								{
									transform.LookAt(target, target.up);
								}
								else
								{
									transform.LookAt(target);
								}
							}

							// Applied after LookAt because LookAt replaces the whole rotation.
							transform.localEulerAngles += new Vector3(externalRotation.x, 0f, externalRotation.z);

							if (!overrideCollisionCorrection)
							{

								RaycastHit hitInfo;
                                // Subtracting a negative height lifts the line start to height
                                // above the target.
                                Vector3 offsetTargetPosition = target.transform.position - new Vector3(0f, -height, 0f);
								// Hits on the target car's own hierarchy are ignored so its body
								// never pulls the camera in.
								if (Physics.Linecast(offsetTargetPosition, transform.position, out hitInfo) == true && hitInfo.transform != null && hitInfo.transform.root != target.root)
								{
									blockedTime += Time.deltaTime;
									// The pull-in waits until the line has been blocked for more
									// than 0.01 seconds.
									if (blockedTime > 0.01f)
									{
                                        float hitDistance = Vector3.Distance(offsetTargetPosition, hitInfo.point) - .28f;
                                        // Example: height 1 and a hit 5 units from the line start
                                        // put the camera 4.72 units back along the yaw and 1 unit
                                        // above the target.
                                        transform.position = target.position - (currentRotation * Vector3.forward * hitDistance + new Vector3(0f, -height, 0f));
									}
								}
								else
								{

									blockedTime = 0f;
								}
							}
						}
						else
						{
							// Fixed mount: field of view, position and rotation are copied from
							// the view's transform each pass.
							if (!overrideFieldOfView)
							{
								myCamera.fieldOfView = cameraViewsTransform[targetIndex, viewIndex].fieldOfView;
							}
							if (!overridePosition)
							{
								transform.position = cameraViewsTransform[targetIndex, viewIndex].transform.position;
							}
							if (!overrideRotation)
							{
								transform.rotation = cameraViewsTransform[targetIndex, viewIndex].transform.rotation;
							}
						}
					}
				}
				return;
			}
		}
		if (justOnce == true)
		{
			// After the handover a destroyed target moves the camera on to the next car.
			if (target == null) { changeTarget(); }
		}
	}

	/// <summary>
	/// Advances to the next car, wrapping to 0 after the last; with 3 cars index 2 becomes 0. If
	/// that car lacks the current view, changeView picks another; distanceSides and sidesDamping
	/// keep their previous values unless changeView ran.
	/// </summary>
	public void changeTarget()
	{
		if (potentialTarget.Count > 0)
		{
			if (targetIndex < potentialTarget.Count - 1)
			{
				targetIndex++;
			}
			else
			{
				targetIndex = 0;
			}


			if (cameraViewsTransform[targetIndex, viewIndex] == false)
			{
				changeView();
			}

			height = cameraViewsTransform[targetIndex, viewIndex].height;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distance = cameraViewsTransform[targetIndex, viewIndex].distance;
			rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			IRDSStatistics.instance.CurrentCar = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();
			if (roadCamera == false)
			{
				target = cameraViewsTransform[targetIndex, viewIndex].transform;
			}
			else
			{
				target = IRDSStatistics.instance.CurrentCar.transform;
			}

			targetRigidbody = target.root.GetComponent<Rigidbody>();
		}
	}

	/// <summary>
	/// Steps through at most every car once, starting after the current one, and stops at the first
	/// player car; with none, the full cycle leaves targetIndex where it began.
	/// </summary>
	public void ChangeToPlayerCar()
	{
		if (potentialTarget.Count > 0)
		{
			for (int i = 0; i < potentialTarget.Count; i++)
			{
				if (targetIndex < potentialTarget.Count - 1)
				{
					targetIndex++;
				}
				else
				{
					targetIndex = 0;
				}
				IRDSCarControllerAI aiController = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();
				if (potentialTarget[targetIndex].GetCarPilot() || (aiController != null && aiController.IsPlayer == true))
				{
					if (cameraViewsTransform[targetIndex, viewIndex] == false)
					{
						changeView();
					}

					height = cameraViewsTransform[targetIndex, viewIndex].height;
					heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
					distance = cameraViewsTransform[targetIndex, viewIndex].distance;
					rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
					heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
					IRDSStatistics.instance.CurrentCar = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();
					if (roadCamera == false)
					{
						target = cameraViewsTransform[targetIndex, viewIndex].transform;
					}
					else
					{
						target = IRDSStatistics.instance.CurrentCar.transform;
					}

					targetRigidbody = target.root.GetComponent<Rigidbody>();

					break;
				}
			}
		}
	}

	/// <summary>
	/// Same stepping as ChangeToPlayerCar, but matching the instance ID of the car's input
	/// component; with no match targetIndex returns to its start.
	/// </summary>
	public void changeTarget(int instanceID)
	{
		if (potentialTarget.Count > 0)
		{
			for (int i = 0; i < potentialTarget.Count; i++)
			{
				if (targetIndex < potentialTarget.Count - 1)
				{
					targetIndex++;
				}
				else
				{
					targetIndex = 0;
				}
				if (potentialTarget[targetIndex].GetInstanceID() == instanceID)
				{


					if (cameraViewsTransform[targetIndex, viewIndex] == false)
					{
						changeView();
					}

					height = cameraViewsTransform[targetIndex, viewIndex].height;
					heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
					distance = cameraViewsTransform[targetIndex, viewIndex].distance;
					rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
					heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
					IRDSStatistics.instance.CurrentCar = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();
					if (roadCamera == false)
					{
						target = cameraViewsTransform[targetIndex, viewIndex].transform;
					}
					else
					{
						target = IRDSStatistics.instance.CurrentCar.transform;
					}

					targetRigidbody = target.root.GetComponent<Rigidbody>();

					break;
				}
			}
		}
	}

	public void changeTargetbyPosition()
	{
		if (potentialTarget.Count > 0)
		{

			IRDSStatistics stats = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
			// The current car's position value is used directly as an index into the driver list,
			// wrapping to 0 past the end; a position of 3 selects index 3.
			int newTarPos = stats.GetCurrentCarPosition();
			if (newTarPos > stats.GetAllDrivers().Length - 1)
			{
				newTarPos = 0;
			}
			changeTarget(stats.GetAllDrivers()[newTarPos].GetCarInputs().GetInstanceID());
		}
	}

	public void changeTargetbyPositionBackwards()
	{
		if (potentialTarget.Count > 0)
		{

			IRDSStatistics stats = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
			// Position minus 2, wrapping to the last driver below 0; a position of 3 selects index
			// 1.
			int newTarPos = stats.GetCurrentCarPosition() - 2;
			if (newTarPos < 0)
			{
				newTarPos = stats.GetAllDrivers().Length - 1;
			}
			changeTarget(stats.GetAllDrivers()[newTarPos].GetCarInputs().GetInstanceID());
		}
	}

	/// <summary>
	/// Rigidbody on the root of the current target, read for velocity; every target change
	/// refreshes it.
	/// </summary>
	private Rigidbody targetRigidbody;
	private Camera myCamera;






	private void getRoadPoints()
	{
		if (GameObject.Find("RoadCamera_Pos"))
		{
			Transform[] roadpointArray = GameObject.Find("RoadCamera_Pos").GetComponentsInChildren<Transform>();
			roadpointsList = new List<Transform>();
			// Starts at 1 because GetComponentsInChildren lists the parent's own transform first.
			for (int i = 1; i < roadpointArray.Length; i++)
			{
				roadpointsList.Add(roadpointArray[i]);
			}
		}
	}

	/// <summary>
	/// Picks the road point nearest the target and moves the camera there only when that choice
	/// changes, so the camera holds still between switches.
	/// </summary>
	private void NavigateToRoadpoints()
	{
		float distance = 0f;
		float minimalDistance = float.MaxValue;
		for (int i = 0; i < roadpointsList.Count; i++)
		{

			// Distance is measured in the target's local space, which equals world distance when
			// the target is unscaled.
			distance = target.InverseTransformPoint(roadpointsList[i].position).magnitude;
			if (distance < minimalDistance)
			{
				minimalDistance = distance;
				currentRoadpoint = i;
			}
		}
		if (previousRoadpoint != currentRoadpoint)
		{
			transform.position = roadpointsList[currentRoadpoint].position;
		}
		previousRoadpoint = currentRoadpoint;
	}

	private void initialRaceView()
	{
		// Any key ends the intro and starts the race clock and free camera delay.
		if (Input.anyKey)
		{
			initialView = false;
			lastDelayTime = Time.time;
			IRDSStatistics.startTime1 = Time.time;
		}
		if (IRDSWPManager.waypoints != null)
		{
			RelativeWaypointPosition = IRDSWPManager.waypoints[currentRoadpoint].InverseTransformPoint(target.position);
			// The dummy is steered only when within 15 units of the waypoint; elsewhere it coasts
			// on its last velocity, since it has no gravity.
			if (RelativeWaypointPosition.magnitude <= 15f)
			{
				// The Slerp factor grows as the dummy nears the waypoint and is clamped to 1; at
				// 10 units with a 0.02 step it is 0.2.
				velocity = Vector3.Slerp(prevVelocityTarget, target.InverseTransformPoint(IRDSWPManager.waypoints[currentRoadpoint].position), 100 / (RelativeWaypointPosition.magnitude) * Time.deltaTime) * initialViewSpeed;
				// Adds upward local speed of initialViewSpeed / 5, which is 10 at the default 50.
				targetRigidbody.velocity = target.TransformDirection(new Vector3(velocity.x, velocity.y + initialViewSpeed / 5, velocity.z));
				if (useTargetUpVector == true)
				{
					target.LookAt(IRDSWPManager.waypoints[currentRoadpoint].position, IRDSWPManager.waypoints[currentRoadpoint].up);
				}
				else
				{
					target.LookAt(IRDSWPManager.waypoints[currentRoadpoint].position);
				}
				currentRoadpoint++;
				if (currentRoadpoint >= IRDSWPManager.waypoints.Count)
				{
					currentRoadpoint = 0;
				}
			}
		}
		else
		{
			// Without waypoints there is nothing to fly along, so the intro ends at once.
			initialView = false;
		}
	}

	/// <summary>
	/// Moves to the next view column for the current car, wrapping and skipping null slots; after
	/// more tries than there are columns it gives up and returns the current target. In road camera
	/// mode nothing changes.
	/// </summary>
	public Transform changeView()
	{
		if (potentialTarget.Count > 0)
		{
			if (roadCamera)
			{
				return target;
			}
			if (viewIndex < cameraViewsTransform.GetLength(1) - 1)
			{
				viewIndex++;
			}
			else
			{
				viewIndex = 0;
			}
			int views = 0;
			while (cameraViewsTransform[targetIndex, viewIndex] == null)
			{
				if (++views > cameraViewsTransform.GetLength(1))
				{
					return target;
				}
				if (viewIndex < cameraViewsTransform.GetLength(1) - 1)
				{
					viewIndex++;
				}
				else
				{
					viewIndex = 0;
				}
			}

			// The exterior views aim at the car root; other views aim at the view's own transform.
			if (cameraViewsTransform[targetIndex, viewIndex].name == cameraViews[1] || cameraViewsTransform[targetIndex, viewIndex].name == cameraViews[2])
			{
				target = potentialTarget[targetIndex].transform;
			}
			else
			{
				target = cameraViewsTransform[targetIndex, viewIndex].transform;
			}
			targetRigidbody = target.root.GetComponent<Rigidbody>();
			height = cameraViewsTransform[targetIndex, viewIndex].height;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distance = cameraViewsTransform[targetIndex, viewIndex].distance;
			rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distanceSides = cameraViewsTransform[targetIndex, viewIndex].distanceSides;
			sidesDamping = cameraViewsTransform[targetIndex, viewIndex].sidesDamping;
			myCamera.fieldOfView = cameraViewsTransform[targetIndex, viewIndex].fieldOfView;
		}
		return target;
	}

	/// <summary>
	/// Selects the last child camera position whose name matches, falling back to view 0; the child
	/// order is the same one initializeViews uses, so the index matches the table column. The field
	/// of view is not changed here.
	/// </summary>
	public Transform changeView(string preferred)
	{
		if (potentialTarget.Count > 0)
		{
			if (roadCamera)
			{
				return target;
			}
			viewIndex = 0;
			int i = 0;
			foreach (IRDSCameraPosition cameraP in potentialTarget[targetIndex].transform.GetComponentsInChildren<IRDSCameraPosition>())
			{
				if (cameraP.transform.name == preferred)
				{
					viewIndex = i;
				}
				i++;
			}

			height = cameraViewsTransform[targetIndex, viewIndex].height;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distance = cameraViewsTransform[targetIndex, viewIndex].distance;
			rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distanceSides = cameraViewsTransform[targetIndex, viewIndex].distanceSides;
			sidesDamping = cameraViewsTransform[targetIndex, viewIndex].sidesDamping;
			if (cameraViewsTransform[targetIndex, viewIndex].name == "ExteriorViewFar" || cameraViewsTransform[targetIndex, viewIndex].name == "ExteriorViewNear")
			{
				target = potentialTarget[targetIndex].transform;
				targetRigidbody = target.root.GetComponent<Rigidbody>();
				return target;
			}
			target = cameraViewsTransform[targetIndex, viewIndex].transform;
			targetRigidbody = target.root.GetComponent<Rigidbody>();
			return target;
		}
		return target;
	}

	/// <summary>
	/// Two passes: the first finds the largest number of views on any car to size the columns, the
	/// second fills each row in child order.
	/// </summary>
	private void initializeViews()
	{
		int i = 0;
		int j = 0;
		int maxViews = 0;
		foreach (IRDSCarControllInput carController in potentialTarget)
		{
			j = 0;
			foreach (IRDSCameraPosition cameraP in carController.transform.GetComponentsInChildren<IRDSCameraPosition>())
			{
				j++;
				if (j > maxViews)
				{
					maxViews = j;
				}
			}
			i++;
		}
		cameraViewsTransform = new IRDSCameraPosition[potentialTarget.Count, maxViews];
		i = 0;
		j = 0;
		foreach (IRDSCarControllInput carController in potentialTarget)
		{
			j = 0;
			foreach (IRDSCameraPosition cameraP in carController.transform.GetComponentsInChildren<IRDSCameraPosition>())
			{
				cameraViewsTransform[i, j] = cameraP;
				j++;
			}
			i++;
		}
	}

	/// <summary>
	/// Matches the target's root object against the cars; returns 0 when none matches, so the first
	/// car is assumed.
	/// </summary>
	private int FindTargetIndex()
	{
		for (int i = 0; i < potentialTarget.Count; i++)
		{
			if (potentialTarget[i].gameObject == target.root.gameObject)
			{
				return i;
			}
		}
		return 0;
	}

	#endregion
}
