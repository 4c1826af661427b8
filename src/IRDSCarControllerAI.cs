/*
 * Runs one car's driving AI. Each physics step refreshes grip and braking constants, scans
 * opponents into arrays indexed like OpponentsVar, and boils them down to three indexes: the car
 * to brake behind, the car alongside and the car to pass. These feed sideways offsets on a
 * lookahead point for steering, a corner-speed target for throttle and a stopping-distance search
 * for brake, which are written to IRDSCarControllInput for each input the AI owns. Pit stops,
 * unstuck and respawn, race modes and cop pursuit run alongside. Awake and Start, or Initialize,
 * must run first, because they build the helper transforms, speed cache and arrays that every
 * later step indexes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using KalmanTest;

/// <summary>
/// The AI reads waypoint progress from IRDSNavigateTWaypoints and writes steering, throttle, brake
/// and gear requests through IRDSCarControllInput, so both components are required on the same
/// GameObject as this one.
/// </summary>
[RequireComponent(typeof(IRDSNavigateTWaypoints))]
[RequireComponent(typeof(IRDSCarControllInput))]
public class IRDSCarControllerAI : MonoBehaviour {

	#region variable declarations
    /// <summary>
    /// A fixed 10 reused for several unrelated thresholds: the speed gap that adds extra following
    /// distance, the seconds after the start before overtakes are flagged, a divisor on throttle
    /// when braking behind a car, and the extra length of the respawn sphere cast.
    /// </summary>
    private const float LOOKAHEAD_CONST = 10f;
    /// <summary>
    /// Seconds counted by Check_If_Car_Is_Flipped while the car is rolled over, or also while slow
    /// when alwaysRespawn is set. A respawn fires once it passes resetTime, and a blocked respawn
    /// sets it to resetTime - 0.1 so the attempt repeats about 0.1 s later.
    /// </summary>
    public float resetTimer;
    /// <summary>
    /// Index into the child transforms of the "WaypointsPit" object (the parent itself is index 0).
    /// getWaypointsPits shifts that point sideways by pitoffset and stores, as myPit, the first
    /// generated pit waypoint whose spline section has this index.
    /// </summary>
    public int pitNumber = 5;
    public string driverName = "Player";
    public float fastestLapTime = 0.0f;

    /// <summary>
    /// Taken from carInputs.wheels in Awake, and only when an IRDSDrivetrain is present. With
    /// external physics it stays as set in the Inspector.
    /// </summary>
    public IRDSWheel[] wheels;
    public IRDSWing wing;
    /// <summary>
    /// A helper transform created in Awake and moved every steering step to the point being steered
    /// at. Other cars read its position in steerFilterSCollition to measure the gap between two
    /// cars' aim points.
    /// </summary>
    public Transform currentWaypointTransform;
    /// <summary>
    /// While set, GetOpponentsAvoidance skips overtake candidates unless they are obstacles
    /// (opponents with neither drivetrain nor external physics).
    /// </summary>
    public bool yellowFlag;
    /// <summary>
    /// While set, opponents not in front that are on a later lap become overtake candidates, scored
    /// as if they had to be let past.
    /// </summary>
    public bool blueFlag;
    public int firstWaypointSpdRest = 0;
    public int lastWaypointSpdRest = 0;
    public float spdLimit;
    /// <summary>
    /// Distance along the track. checkOpponentState subtracts one car's value from another's to get
    /// along-track gaps, and the obstacle analysis uses it for gaps in depth. Initialize sets it to
    /// 0.
    /// </summary>
    public float myDistance;
    /// <summary>
    /// When true the car follows the pit lane without the sideways move into its box, without
    /// stopping and without the slow zone around myPit.
    /// </summary>
    public bool driveThroughPits;
    /// <summary>
    /// When true, and once startTime is 10 or more, overtakeOffsetX is not eased back toward the
    /// racing line while there is no overtake target, so a car can stay on a side line.
    /// </summary>
    public bool threeWideStyle;
    /// <summary>
    /// Per-opponent Time.time of the last closing-in or near-contact detection. Overtake flags for
    /// that opponent are only cleared when more than 2 seconds have passed since then.
    /// </summary>
    public float[] lastOvertakeTime;
    public bool wrongWay;
    /// <summary>
    /// Only assigned outside this class, if at all. The pit path is read from
    /// IRDSWPManager.waypointsPits throughout.
    /// </summary>
    public List<Transform> waypointsPits;
    /// <summary>
    /// Corner-speed limit per waypoint, sized in Awake to the longest waypoint list among the main
    /// track and every sub-track so any track's index fits. A value of 0 or less means not yet
    /// computed, and GetAccel and GetBrake then fill that entry through GetMaxSpeed.
    /// </summary>
    public float[] maxSpeed;
    /// <summary>
    /// Built up in getFriction from each wheel's brake torque divided by radius, and then divided
    /// by mass. It caps c, and its ratio to c sets the largest brake value GetBrake may return.
    /// </summary>
    public float tireBrakeForce;
    /// <summary>
    /// Read in Start from IRDSAerodynamicResistance.coefficients.z (NaN becomes 0) or set through
    /// SetCWFactorExternalPhysics. It is added into d, so a larger value lengthens no stopping
    /// distance but shortens the drag-aware ones.
    /// </summary>
    public float CW;
    /// <summary>
    /// True when any wheel's |slipAngle / maxAngle| exceeds 0.3. getSteer then multiplies steering
    /// by 1.5.
    /// </summary>
    public bool tireSlipRatio;
    /// <summary>
    /// False until Start has finished its setup. While false, getFriction estimates grip from each
    /// wheel's tyre curve coefficients and static load; afterwards it uses the wheels' own friction
    /// and friction1 values.
    /// </summary>
    private bool doitOnce = false;
    /// <summary>
    /// Per-opponent flag set in checkOpponentState for opponents that are obstacles, not hit and
    /// within range. GetLookahead shortens the lookahead whenever any entry is true, and
    /// GetOpponentsAvoidance only lists obstacles whose flag is set.
    /// </summary>
    public bool[] obstacleIsInRange;
    /// <summary>
    /// Assist flag for a player-driven car. When set, the AI's steering overwrites the player's,
    /// and a player car also follows the track and sub-track choice like an AI.
    /// </summary>
    public bool autoSteering;
    /// <summary>
    /// Assist flag. With autoBrake also set the AI owns the pedal fully; alone it only fills
    /// throttle when the player presses neither pedal.
    /// </summary>
    public bool autoThrottle;
    /// <summary>
    /// Assist flag copied to carInputs.auto1 and overrideBrake every FixedUpdate. Update forces it
    /// on before the start and restores originalAutoBrake at the green light.
    /// </summary>
    public bool autoBrake;
    /// <summary>
    /// Multiplies every computed braking distance, so 1.2 starts braking 20% farther from the slow
    /// point than the plain physics estimate. DoDac overwrites it while enabled.
    /// </summary>
    public float AggressivenessOnBrake = 1.2f;
    public float speedSteeringFactor = 3.5f;
    /// <summary>
    /// Scales speed into lookahead distance in GetLookahead and, divided by 4, sets how much of the
    /// mass-based steering damping in getSteer applies.
    /// </summary>
    public float LOOKAHEAD_FACTOR = 0.33f;
    /// <summary>
    /// Scales the lowest wheel friction into mu, the grip used by GetMaxSpeed for corner speeds.
    /// GeneralCalculations recomputes mu from it every step, and race end drops it to 0.8.
    /// </summary>
    public float CorneringSpeedFactor = 0.85f;
    public float maxDriftAngle = 0.00001f;
    /// <summary>
    /// Counter-steer gain. driftAngle / maxSteerLock, clamped to ±1, times this value is added to
    /// steering. A 10° slide with a 30° lock and 0.5 adds 0.167.
    /// </summary>
    public float steeringDriftFactor = 0.5f;
    /// <summary>
    /// Throttle falls by fixedDeltaTime divided by this value on each step with excess g-force and
    /// again with tyre slip angle. At 0.02 s and 0.5 that is 0.04 per step for each cause.
    /// </summary>
    public float driftingThrotleFactor = 0.5f;
    /// <summary>
    /// Weight of trackLimitOffsetX, the push away from the track edges, in the summed target
    /// offset.
    /// </summary>
    public float sideAvoidingFactor = 0.33f;
    /// <summary>
    /// Weight of sideCollisionOffsetX, the push away from a car alongside, in the summed target
    /// offset.
    /// </summary>
    public float collisionSideFactor = 0.33f;
    /// <summary>
    /// Weight of overtakeOffsetX in the summed target offset. The same value is used in the pit
    /// lane.
    /// </summary>
    public float overtakeFactor = 0.33f;
    /// <summary>
    /// Added to an opponent's speed when deciding whether this car is closing in, so a car only
    /// counts as catching when it is at least this much faster (checked with the other conditions).
    /// </summary>
    public float overtakeSpeedDiference = 1.0f;
    /// <summary>
    /// Upper bound of the random noise added to GetAccel's throttle, and the ± range in its
    /// proportional branch.
    /// </summary>
    public float humanError = 0.05f;
    /// <summary>
    /// Lower bound of the per-step sideways offset increment. getSteerCorrection also steps
    /// lineCorrectionOffsetX toward this value.
    /// </summary>
    public float overtakeOffsetIncrementMin = 0.005f;
    /// <summary>
    /// Upper bound of the per-step offset increment and the forced minimum step when passing a
    /// near-stopped car.
    /// </summary>
    public float overtakeOffsetIncrementMax = 0.03f;
    /// <summary>
    /// Downshift threshold as a share of the current gear's gearSpeed. With gearSpeed 40 and 0.4
    /// the AI shifts down at or below 16.
    /// </summary>
    public float shifFactor = 0.4f;
    /// <summary>
    /// Fuel mass the pit stop fills up to. Together with fuelloadPorcentage it sets the refuel
    /// trigger: 75 × 0.5 sends the AI to the pits below 37.5.
    /// </summary>
    public float fuelTankCapacity = 75f;
    /// <summary>
    /// Share of a wheel's originalB2 below which tyre wear sends the AI to the pits.
    /// </summary>
    public float tyrechangePorcentage = 0.5f;
    public float fuelloadPorcentage = 0.5f;
    /// <summary>
    /// Speed margin for GetAccel. Full throttle only happens when the target exceeds current speed
    /// plus this margin, and the throttle is lifted once speed is within the margin below the
    /// target.
    /// </summary>
    public float FullAccelMaring = 2.0f;
    /// <summary>
    /// Forward range for opponent checks. It is also the radius of the obstacle sensor sphere and
    /// the distance beyond which a cop drops its target.
    /// </summary>
    public float frontCollDist = 300.0f;
    /// <summary>
    /// How far behind an opponent can be and still be tracked. Obstacles behind are ignored after
    /// half this car's length instead.
    /// </summary>
    public float backCollDist = 50.0f;
    /// <summary>
    /// Clearance kept from the track edges, added to half the car width. It also pads the car width
    /// when judging free space to pass.
    /// </summary>
    public float sideMargin = 1.5f;
    /// <summary>
    /// Only exposed through its getter and setter here.
    /// </summary>
    public float heightMargin = 5.0f;
    /// <summary>
    /// Length margin added to following distances and scaled by closing speed in the closing-in
    /// range.
    /// </summary>
    public float LENGTH_MARGIN = 2.0f;
    /// <summary>
    /// Side clearance between cars, used in side-collision tests and overtake lane limits.
    /// </summary>
    public float SIDE_MARGIN = 1.0f;
    /// <summary>
    /// Seconds below 1 of speed before CheckDirection declares the car stuck. Recovery ends after
    /// this time with speed above 5, or after three times it regardless.
    /// </summary>
    private float unstuckTime = 1.0f;
    /// <summary>
    /// Starts at 1. The lap counting is done outside this class, except the pit-exit case where the
    /// lane crosses the line.
    /// </summary>
    private int Lap = 1;
    private Transform myTransform;
    public int racePosition;
    public int myGridPosition = 0;
    public bool copMode = false;
    public bool copPatrolMode = false;
    /// <summary>
    /// Per-step sideways increment for all offset filters, recomputed from speed in
    /// GeneralCalculations, so sideways moves are slower at high speed.
    /// </summary>
    private float overtakeOffsetIncrement = 0.0f;
    private IRDSNavigateTWaypoints navigateToWaypoints;
    private float[] kFriction;
    /// <summary>
    /// True when any wheel's |slipAngle / maxAngle| exceeds 1, which cuts throttle in controllerAI.
    /// </summary>
    private bool tireSlipAngle;
    /// <summary>
    /// The lowest b[2] across wheels from getFriction, compared with originalB2 ×
    /// tyrechangePorcentage to trigger a pit stop.
    /// </summary>
    private float tyreWear;
    private float inputTorque;
    /// <summary>
    /// First phase of recovery: set by CheckDirection after unstuckTime at near-zero speed, during
    /// which UnstuckCar holds gear 0 with full throttle.
    /// </summary>
    private bool Stucked;
    /// <summary>
    /// Second phase of recovery: throttle 0, brake 1, straight wheels, until unstuckTime / 1.5 has
    /// passed, then gear 2 again.
    /// </summary>
    private bool justUnstucked;
    private float unstuckTimer = 0.0f;
    private float angleSteer;
    /// <summary>
    /// Target speed in the pit lane. It is zeroed while stopped at the box and otherwise eased
    /// toward the pit speed limit.
    /// </summary>
    private float maxSpeedPit;
    private float Position;
    /// <summary>
    /// Largest non-zero wheel steering angle from Awake, or a value given for external physics.
    /// driftAngle and steering are scaled by it, so 0 makes the counter-steer term divide by zero.
    /// </summary>
    private float maxSteerLock = 0.0f;
    /// <summary>
    /// Positive gravity magnitude, used in corner speeds, c and the g-force ratio.
    /// </summary>
    private float gravity = -Physics.gravity.y;

    /// <summary>
    /// Set by opponentOvertake when a fleeing car is just behind and sideways close. It forces a
    /// full brake once in collisionPreventBrakeFilter and is then cleared.
    /// </summary>
    public bool copHitBrakes = false;
    private float mass;
    /// <summary>
    /// Spline control points for this car's pit line: pit waypoints with the track's entrance and
    /// exit waypoints doubled at both ends.
    /// </summary>
    private Vector3[] pts;
    /// <summary>
    /// Set when a cop sees a non-cop car that is not in front as an overtake target. It makes
    /// collisionPreventBrakeFilter brake hard so the car behind runs into it.
    /// </summary>
    public bool copTargetBehind;
    /// <summary>
    /// The car a cop chases. Cleared when it moves beyond frontCollDist, and trail following only
    /// happens while it is off track.
    /// </summary>
    public IRDSCarControllerAI copCurrentTarget;
    /// <summary>
    /// Squared distance to copCurrentTarget, compared with the squared copLockOnDistance.
    /// </summary>
    public float copTargetDist;
    /// <summary>
    /// The waypoint manager found through IRDSManager or the scene. Start and the race logic
    /// dereference it without checks, so a scene without one fails there.
    /// </summary>
    private IRDSWPManager waypointscharged;

    /// <summary>
    /// Set once in Start. With a drivetrain it is 4 × |Σ lift × area| of all wings (NaN becomes
    /// 0.01, zero becomes 1). It scales the speed-squared term of d.
    /// </summary>
    private float CA;
    /// <summary>
    /// Count of other cars: every other car in the manager's list, including obstacles, after
    /// UpdateOppQuantity. Zero turns off all opponent logic.
    /// </summary>
    private int opponentsQty = 0;
    /// <summary>
    /// Per-opponent flags, indexed like OpponentsVar and rebuilt every step by checkOpponentState.
    /// They mark a car ahead being closed on, a car alongside left or right, and a car in this
    /// car's steered path.
    /// </summary>
    public bool[] opponentInFront;

    public bool[] opponentInRight;
    public bool[] opponentInLeft;
    public bool[] opponentColl;
    /// <summary>
    /// Opponents that have a drivetrain or external physics, built by getOpponents. Entries are
    /// removed when the flag is taken, when a sensor trigger leaves, or when a car drops out.
    /// </summary>
    public List<IRDSCarControllerAI> OpponentsVar = new List<IRDSCarControllerAI>();
    private IRDSCarControllInput carInputs;
    /// <summary>
    /// Signed gap per opponent. It is along the track, or straight-line when on another track or
    /// off track, less the two half lengths. Positive means ahead.
    /// </summary>
    private float[] frontDistance;
    /// <summary>
    /// Opponent's footprint width measured across this car's heading, from getOpponentWidth.
    /// </summary>
    private float[] width;
    private float[] oppSpeed;
    private Vector3 lastVelocity = Vector3.zero;
    /// <summary>
    /// Smoothed per-step change of local velocity divided by gravity: x is sideways, y is along the
    /// car. When its length exceeds the mean of the two friction values at over 2 of speed,
    /// throttle is cut.
    /// </summary>
    private Vector2 totalGForce = Vector2.zero;
    /// <summary>
    /// Per-opponent flag that this car wants to overtake or let past that opponent.
    /// GetOpponentsAvoidance only ranks flagged cars for o[2].
    /// </summary>
    public bool[] overTakeOP;

    private float targetAngleS = 0.0f;
    /// <summary>
    /// Set when GetOpponentsAvoidance picks an overtake target. opponentOvertake only moves
    /// sideways while it is set and clears it after one step of moving.
    /// </summary>
    private bool opponentToOvertake = false;
    private float[] radius;
    private float currentSpeedSqr;
    /// <summary>
    /// (CA × c / gravity + CW) / mass from GeneralCalculations. Braking distances use a
    /// deceleration of c + d·v².
    /// </summary>
    private float d;
    private float wingca;
    /// <summary>
    /// Set in Start from suspension travel, or from SetHFactorExternalPhysics before Start, and
    /// then reshaped in Start into 2·e^(−3·(1.5h)^4).
    /// </summary>
    private float h = 0.2f;
    private float mu;
    /// <summary>
    /// Start sets it to |Σ lift coefficient × area| over all wings; with external physics it is
    /// taken as given and folds into CA.
    /// </summary>
    private float cl = 0.3f;
    /// <summary>
    /// kFriction[1] × gravity, capped by tireBrakeForce on drivetrain cars. It is the constant part
    /// of the braking deceleration.
    /// </summary>
    private float c;
    /// <summary>
    /// Sideways slip angle in degrees from local velocity, atan2(x, z). 0 when rolling straight.
    /// </summary>
    private float driftAngle;
    /// <summary>
    /// Child object at the car's bounds centre, made by carSize. All opponent positions and braking
    /// distances are measured in its local space.
    /// </summary>
    private GameObject center;
    /// <summary>
    /// Child object at the centre of the front wheels' renderer bounds. The steering target is
    /// expressed in its local space.
    /// </summary>
    private GameObject wheelsCenter;
    private IRDSDrivetrain drivetrain;
    public float carDepth;
    public float carWidth;
    private float carHeight;
    /// <summary>
    /// Per-opponent local x offset, replaced by the normalized direction's x while the opponent is
    /// alongside.
    /// </summary>
    private float[] sidedist;
    /// <summary>
    /// Per-opponent sideways distance saved at the last close encounter. It is used to find the
    /// nearest car alongside and how far it is.
    /// </summary>
    private float[] catchdist;
    /// <summary>
    /// The four sideways offsets summed (with weights) in getTargetPoint. Zeroing them all puts the
    /// target back on the waypoint line.
    /// </summary>
    private float overtakeOffsetX = 0.0f;
    private float sideCollisionOffsetX = 0.0f;
    private float trackLimitOffsetX = 0.0f;
    public float backToLineIncrement = 0.01f;
    /// <summary>
    /// Keeps the car on its own lateral position after the start or after flying and eases it back
    /// to the line. Start sets it to the car's offset from its waypoint.
    /// </summary>
    private float lineCorrectionOffsetX = 0.0f;
    /// <summary>
    /// Index in IRDSWPManager.waypointsPits of this car's pit box, found by getWaypointsPits.
    /// </summary>
    private int myPit;
    /// <summary>
    /// Pit-stop clock. tyreChange adds 4 × fixedDeltaTime per step, so a pitsTime of 15 lasts 3.75
    /// s of game time.
    /// </summary>
    private float timerTyreChange=0.0f;
    /// <summary>
    /// Enables the flipped-car check in FixedUpdate.
    /// </summary>
    public bool respawn = true;
    /// <summary>
    /// Respawn at the current waypoint; when false, respawn straight above the car.
    /// </summary>
    public bool respawnAtWP=true;
    public float resetTime = 1.0f;
    public bool chargeFuel = true;
    public bool changeFrontTires = true;
    public bool changeRearTires = true;
    public bool pitsAutopilot = true;
    public float pitsTime = 15.0f;
    /// <summary>
    /// Time.time at the lap start. Also the start of the race until TimerStart resets it.
    /// </summary>
    private float startTime = 0.0f;
    private float ellapsedTime = 0.0f;
    private float totalTime = 0.0f;
    /// <summary>
    /// Guards the one-time release at the green light in Update.
    /// </summary>
    private bool justOnceTimeStart = false;
    /// <summary>
    /// Set once the car's race is over. Several branches then stop the car or hand it to the AI.
    /// </summary>
    private bool endRace = false;
    /// <summary>
    /// True from the pit entrance trigger to the pit exit trigger. Pit targets then use the
    /// maxSpeedPit ramp instead of corner limits.
    /// </summary>
    private bool overrideMaxSpeed = false;
    /// <summary>
    /// Invisible cube placed under the car in the box so it is lifted during the tyre change. Its
    /// collider is only on during the stop.
    /// </summary>
    private GameObject pitLift;
    private float brake;
    private float throttle;
    private float steering;
    /// <summary>
    /// Obstacles in range, rebuilt each step and sorted nearest first, used to find a gap through a
    /// group of them.
    /// </summary>
    public List<IRDSobstaclesInRange> obstaclesInRange = new List<IRDSobstaclesInRange>();
    /// <summary>
    /// 0 marks player one; getOpponents records that car's index for DAC.
    /// </summary>
    public int playerNumber = -1;
    public float copAgressivenessMultiplier = 1;
    public float copBrakeRange = 10.0f;
    public float copPatrolSpeed = 27.0f;
    private KalmanTest.Kalman kalman;
    public float copLockOnDistance = 5.0f;
    /// <summary>
    /// Poses of the cop's target recorded every 5 m while it is off track. The cop steers from the
    /// first to the second entry and drops the first once it has passed.
    /// </summary>
    public List<IRDSCopTrails> copTrail = new List<IRDSCopTrails>();
    /// <summary>
    /// Sub-track choice rules used by SubTrackChoose. All picks one of the other four at random on
    /// each call.
    /// </summary>
    public enum SubTrackChooseModes { Randomly, Fastest, Shortest, Fastest_and_Shortest, All }
    public SubTrackChooseModes subTrackChoosedMode = SubTrackChooseModes.Fastest;
    /// <summary>
    /// Seconds allowed in CheckPoints mode, starting at the manager's checkPointStartTime and
    /// increased by each checkpoint passed in order.
    /// </summary>
    public float checkPointTimer = 50.0f;
    /// <summary>
    /// Wanted gap to player one for DAC. Positive means staying ahead of the player, negative means
    /// staying behind.
    /// </summary>
    public float targetDistanceFromPlayer = 15.0f;
    public float minAgressivenesOnBrakeDAC = 0.5f;
    public float maxAgressivenesOnBrakeDAC = 1.0f;
    public float minCorneringSpeedFactorDAC = 1.0f;
    public float maxCorneringSpeedFactorDAC = 2.0f;
    /// <summary>
    /// Multiplier on the corner-speed target in GetAccel. DoDac sets it between its min and max;
    /// otherwise it is held at 1.
    /// </summary>
    public float CorneringSpeedFactorDAC = 1.0f;
    /// <summary>
    /// Index in OpponentsVar of player one, or -1. With -1, Start turns DAC off.
    /// </summary>
    public int player1IndexDAC = -1;
    /// <summary>
    /// Distance over which the DAC parameter goes from 0.5 to 0 or 1, counted as twice this value.
    /// With 25, a gap 50 m past the target gives the maximum.
    /// </summary>
    public float targetDistanceFromPlayerThreshold = 25.0f;
    /// <summary>
    /// Upshift point as a share of gearSpeed for the current gear.
    /// </summary>
    public float shiftUpFactor = 0.95f;
    /// <summary>
    /// Forward speed given after an alwaysRespawn reset.
    /// </summary>
    public float respawnSpeed = 15.0f;
    public OnRaceStart onRaceStart;
    public OnLapCompleted onLapCompleted;
    public OnLapCompletedValue onLapCompletedValue;
    public OnRaceEnd onRaceEnd;
    public OnRespawn onRespawn;
    public OnUnstuck onUnstuck;
    public OnUnStucked onUnStucked;
    /// <summary>
    /// Helper transform placed on the oldest cop trail pose, used to test when the cop has passed
    /// it.
    /// </summary>
    public Transform currentTrail;
    public float raceStartTime;
    /// <summary>
    /// Remaining CheckPoints time, shown to a player car and clamped at 0 when it runs out.
    /// </summary>
    public float checkPointTimeLeft;
    /// <summary>
    /// Next checkpoint number expected. Only a trigger with this number counts.
    /// </summary>
    public int currentCheckPoint;
    /// <summary>
    /// Countdown to the next elimination in timed LastManStanding, reset to the manager's counter
    /// time when it reaches 0.
    /// </summary>
    public float lastManStandingTimeLeft;
    /// <summary>
    /// Sum of the car's speed at each checkpoint passed in order in SpeedTrap mode.
    /// </summary>
    public float speedTrapPoints;
    public bool haveTheFlag;
    /// <summary>
    /// Read from opponents: a hit opponent is left out of collision, side and obstacle checks but
    /// counts as a target for passing.
    /// </summary>
    public bool hitObject;
    public GameObject flag;
    public bool enableDAC;
    public bool alwaysRespawn;
    /// <summary>
    /// Trigger sphere of radius frontCollDist added by UpdateOppQuantity when obstacles are among
    /// the other cars. Its exit events remove obstacles from OpponentsVar.
    /// </summary>
    private SphereCollider obstacleSensor;
    /// <summary>
    /// Time.time of the last step the car was airborne during the race. Throttle is scaled for
    /// jumpThrottleTime after landing.
    /// </summary>
    public float jumpThrottleTimer;
    public bool wasJumping;
    /// <summary>
    /// When set, controllerAI leaves carInputs.activateNitro alone.
    /// </summary>
    public bool overrideNitroInput;
    /// <summary>
    /// autoBrake as set before the start, restored at the green light and used to know whether
    /// auto1 was forced on.
    /// </summary>
    public bool originalAutoBrake;
    /// <summary>
    /// Set when the pit stop is done, so the box is not used again until the car passes the pit
    /// exit.
    /// </summary>
    public bool alreadyPit;
    /// <summary>
    /// True while the car is stopped in its box. GetAccel and GetBrake then target maxSpeedPit,
    /// which is 0.
    /// </summary>
    public bool isPitting;
    /// <summary>
    /// Distance ahead along the path to aim at, refreshed each FixedUpdate by GetLookahead.
    /// </summary>
    public float lookAheadDistance;
    /// <summary>
    /// Network cars skip building their own pit line and never run controllerAI.
    /// </summary>
    public bool isNetworkCar;
    /// <summary>
    /// The car is driven by another physics system: no IRDSDrivetrain is used, gears go through
    /// targetGearExtarnelPhysics, and friction and aero values come from the setters.
    /// </summary>
    public bool isExternalCarPhysics;
    private Rigidbody myBody;
    public Texture2D myIcon;
    public IRDSStatistics stats;
    /// <summary>
    /// Time.time when this car last lost the flag. A car cannot take the flag again within 1 second
    /// of that.
    /// </summary>
    public float lastTimeWithFlag;
    public bool ignoreBankedAngle;
    public float speedOverride = 0;
    /// <summary>
    /// Set while controllerAI has forced carInputs.auto1 on for the player's reversing case, so
    /// FixedUpdate stops copying autoBrake into it.
    /// </summary>
    private bool overrideAutoBrake;
    /// <summary>
    /// True when the car started with carPilot set. Update gives it back control at the start
    /// unless its race has ended.
    /// </summary>
    private bool isPlayer;
    /// <summary>
    /// Reused record filled with each obstacle's data before it is added to obstaclesInRange.
    /// </summary>
    public IRDSobstaclesInRange obstacle1;
    /// <summary>
    /// Base lookahead distance added before the speed term in GetLookahead.
    /// </summary>
    public float LookAheadConst = 10.0f;
    /// <summary>
    /// Throttle factor applied each step while off track, except in cop mode.
    /// </summary>
    public float offTrackThrottleMulpilier = 1.0f;
    /// <summary>
    /// Throttle factor applied for jumpThrottleTime seconds after landing.
    /// </summary>
    public float jumpThrottleMulpilier = 1.0f;
    public float jumpThrottleTime = 0.5f;
    public float respawnHeight = 0.5f;
    public float captureTheFlagHitStrength = 1.0f;
    /// <summary>
    /// The AI drives from the first frame in gear 2 instead of waiting at the start in gear 1.
    /// Start also hands a player car to the AI until Update gives it back.
    /// </summary>
    public bool rollingStart = true;
    #endregion

    public int GetMyPit()
    {
        return myPit;
    }

    /// <summary>
    /// Returns 1 when there is no drivetrain, such as with external physics, so callers dividing by
    /// it do not divide by zero.
    /// </summary>
    public float GetMaxRpms()
    {
        if (drivetrain)
        {
            return drivetrain.maxRPM;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// The four offsets are summed in getTargetPoint. Zeroing them puts the target back on the
    /// waypoint line at once instead of easing back.
    /// </summary>
    public void ResetOvertakeOffsets()
    {
        overtakeOffsetX = 0;
        sideCollisionOffsetX = 0;
        trackLimitOffsetX = 0;
        lineCorrectionOffsetX = 0;
    }

    public int GetLap()
    {
        return Lap;
    }

    public float GetPosition()
    {
        return Position;
    }

    public void SetPosition(float position){
        Position = position;
    }

    public float GetEllapsedTime()
    {
        return ellapsedTime;
    }

    public string GetEllapsedTimeString()
    {
        return timeFormat(ellapsedTime);
    }

    /// <summary>
    /// Measured from raceStartTime, which only SetStartTime sets, not TimerStart.
    /// </summary>
    public float GetCurrentTotalRaceTime()
    {
        return Time.time - raceStartTime;
    }

    public string GetCurrentTotalRaceTimeString()
    {
        return timeFormat(Time.time - raceStartTime);
    }

    public float GetTotalTime()
    {
        return totalTime;
    }

    public string GetTotalTimeString()
    {
        return timeFormat(totalTime);
    }

    /// <summary>
    /// Measured from startTime, which TimerStart moves at each lap while raceStartTime stays.
    /// </summary>
    public float GetCurrentLapTime()
    {
        return Time.time - startTime;
    }

    public string GetCurrentLapTimeString()
    {
        return timeFormat(Time.time - startTime);
    }

    public void SetTotalTime(float time)
    {
        totalTime = time;
    }

    public float GetStartTime()
    {
        return startTime;
    }

    public string GetStartTimeString()
    {
        return timeFormat(startTime);
    }

    public IRDSWheel[] GetIRDSWheels()
    {
        return wheels;
    }

    public int GetCurrentWaypoint()
    {
        return navigateToWaypoints.currentWaypoint;
    }

    public int GetCurrentWaypointS()
    {
        return navigateToWaypoints.currentWaypointS;
    }

    /// <summary>
    /// The cached limit for the waypoint the car is steering at. It may be 0 if that entry was
    /// never computed.
    /// </summary>
    public float GetMaxSpeed()
    {
        return maxSpeed[navigateToWaypoints.currentWaypoint];
    }

    /// <summary>
    /// Raw cache entry. 0 or less means GetAccel or GetBrake has not filled it yet.
    /// </summary>
    public float GetMaxSpeedEspec(int i)
    {
        return maxSpeed[i];
    }

    public bool GetEndRace()
    {
        return endRace;
    }

    public void SetEndRace(bool flag)
    {
        endRace = flag;
    }

    /// <summary>
    /// center is created by carSize in Start, so this is null before Start.
    /// </summary>
    public Transform GetCenter()
    {
        if (center == null)
        {
            return null;
        }
        else
        {
            return center.transform;
        }
    }

    public float GetCarDepth()
    {
        return carDepth;
    }

    public float GetCarWidth()
    {
        return carWidth;
    }

    public float GetCarSpeed()
    {
        return carInputs.GetCarSpeed();
    }

    public float GetTopSpeed()
    {
        return carInputs.GetTopSpeed();
    }

    public IRDSCarControllInput GetCarInputs()
    {
        return carInputs;
    }

    public void SetLap(int lap)
    {
        Lap = lap;
    }

    /// <summary>
    /// Removes the "(Clone)" suffix Unity adds to instantiated objects.
    /// </summary>
    public string GetCarName()
    {
        return myTransform.name.Replace("(Clone)", string.Empty);
    }

    public string GetDriverName()
    {
        return driverName;
    }

    public void SetUnstuckTime(float time)
    {
        unstuckTime = time;
    }

    public void SetRespawnTimer(float time)
    {
        resetTime = time;
    }

    /// <summary>
    /// Sets both the lap clock and the race clock. Later TimerStart calls only move the lap clock.
    /// </summary>
    public void SetStartTime(float time)
    {
        startTime = time;
        raceStartTime = time;
    }

    public float GetFastestLapTime()
    {
        return fastestLapTime;
    }

    public string GetFastestLapTimeString()
    {
        return timeFormat(fastestLapTime);
    }

    public float GetAggressivenessOnBrake()
    {
        return AggressivenessOnBrake;
    }
    public void SetAggressivenessOnBrake(float aggressivenessOnBrake)
    {
        this.AggressivenessOnBrake = aggressivenessOnBrake;
    }

    public float GetSpeedSteeringFactor()
    {
        return speedSteeringFactor;
    }
    public void SetSpeedSteeringFactor(float speedSteeringFac)
    {
        this.speedSteeringFactor = speedSteeringFac;
    }

    public float GetLookahead_factor()
    {
        return LOOKAHEAD_FACTOR;
    }
    public void SetLookahead_factor(float Lookahead_factor)
    {
        this.LOOKAHEAD_FACTOR = Lookahead_factor;
    }

    public float GetCorneringSpeedFactor()
    {
        return CorneringSpeedFactor;
    }
    public void SetCorneringSpeedFactor(float corneringSpeedFactor)
    {
        this.CorneringSpeedFactor = corneringSpeedFactor;
    }

    public float GetMaxDriftAngle()
    {
        return maxDriftAngle;
    }
    public void SetMaxDriftAngle(float maxDriftAng)
    {
        this.maxDriftAngle = maxDriftAng;
    }

    public float GetSteeringDriftFactor()
    {
        return steeringDriftFactor;
    }
    public void SetSteeringDriftFactor(float steeringDriftFac)
    {
        this.steeringDriftFactor = steeringDriftFac;
    }

    public float GetCollisionSideFactor()
    {
        return collisionSideFactor;
    }
    public void SetCollisionSideFactor(float collisionSideFac)
    {
        this.collisionSideFactor = collisionSideFac;
    }

    public float GetOvertakeFactor()
    {
        return overtakeFactor;
    }
    public void SetOvertakeFactor(float overtakeFac)
    {
        this.overtakeFactor = overtakeFac;
    }

    public float GetOvertakeSpeedDiference()
    {
        return overtakeSpeedDiference;
    }
    public void SetOvertakeSpeedDiference(float overtakeSpeedDif)
    {
        this.overtakeSpeedDiference = overtakeSpeedDif;
    }

    public float GetHumanError()
    {
        return humanError;
    }
    public void SetHumanError(float humanErr)
    {
        this.humanError = humanErr;
    }

    public float GetOvertakeOffsetIncrementMin()
    {
        return overtakeOffsetIncrementMin;
    }
    public void SetOvertakeOffsetIncrementMin(float overtakeOffsetIncMin)
    {
        this.overtakeOffsetIncrementMin = overtakeOffsetIncMin;
    }

    public float GetOvertakeOffsetIncrementMax()
    {
        return overtakeOffsetIncrementMax;
    }
    public void SetOvertakeOffsetIncrementMax(float overtakeOffsetIncMax)
    {
        this.overtakeOffsetIncrementMax = overtakeOffsetIncMax;
    }

    public float GetShifFactor()
    {
        return shifFactor;
    }
    public void SetShifFactor(float shifFac)
    {
        this.shifFactor = shifFac;
    }

    public float GetFuelTankCapacity()
    {
        return fuelTankCapacity;
    }
    public void SetFuelTankCapacity(float fuelTankCap)
    {
        this.fuelTankCapacity = fuelTankCap;
    }

    public float GetTyrechangePorcentage()
    {
        return tyrechangePorcentage;
    }
    public void SetTyrechangePorcentage(float tyrechangePorcent)
    {
        this.tyrechangePorcentage = tyrechangePorcent;
    }

    public float GetFuelloadPorcentage()
    {
        return fuelloadPorcentage;
    }
    public void SetFuelloadPorcentage(float fuelloadPorcent)
    {
        this.fuelloadPorcentage = fuelloadPorcent;
    }

    public float GetFullAccelMaring()
    {
        return FullAccelMaring;
    }
    public void SetFullAccelMaring(float fullAccelMaring)
    {
        this.FullAccelMaring = fullAccelMaring;
    }

    public float GetFrontCollDist()
    {
        return frontCollDist;
    }
    public void SetFrontCollDist(float frontCollD)
    {
        this.frontCollDist = frontCollD;
    }

    public float GetBackCollDist()
    {
        return backCollDist;
    }
    public void SetBackCollDist(float backCollD)
    {
        this.backCollDist = backCollD;
    }

    public float GetSideMargin()
    {
        return sideMargin;
    }
    public void SetSideMargin(float sideMar)
    {
        this.sideMargin = sideMar;
    }

    public float GetHeightMargin()
    {
        return heightMargin;
    }
    public void SetHeightMargin(float heightMar)
    {
        this.heightMargin = heightMar;
    }

    public float GetLength_Margin()
    {
        return LENGTH_MARGIN;
    }
    public void SetLength_Margin(float length_margin)
    {
        this.LENGTH_MARGIN = length_margin;
    }

    public float GetSide_Margin()
    {
        return SIDE_MARGIN;
    }
    public void SetSide_Margin(float Side_Margin)
    {
        this.SIDE_MARGIN = Side_Margin;
    }

    /// <summary>
    /// Despite the name this returns nothing: it reruns carSize, which refreshes carDepth, carWidth
    /// and carHeight and creates another Center child each time.
    /// </summary>
    public void GetCarSize()
    {
        carSize();
    }

    /// <summary>
    /// True if any opponent is flagged for overtaking this step. Empty arrays give false.
    /// </summary>
    public bool GetIsOvertaking()
    {
        foreach (var outs in overTakeOP)
        {
            if (outs)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True if any opponent is alongside on either side this step.
    /// </summary>
    public bool GetIsAvoidingOpponentSideways()
    {
        foreach (var outs in opponentInLeft)
        {
            if (outs)
            {
                return true;
            }
        }

        foreach (var outs in opponentInRight)
        {
            if (outs)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True if any opponent is in this car's steered path ahead this step.
    /// </summary>
    public bool GetIsBrakingOnOpponent()
    {
        foreach (var outs in opponentColl)
        {
            if (outs)
            {
                return true;
            }
        }
        return false;
    }

    public bool GetWrongWay()
    {
        return wrongWay;
    }

    public bool GetStucked()
    {
        return Stucked;
    }

    public void SetStucked(bool val)
    {
        Stucked = val;
    }

    public float GetDriftAngle()
    {
        return driftAngle;
    }

    public IRDSManager GetManager()
    {
        return navigateToWaypoints.GetManager();
    }

    public void SetMaxSteerLockExternalPhysics(float value)
    {
        maxSteerLock = value;
    }

    public float GetMaxSteerLockExternalPhysics()
    {
        return maxSteerLock;
    }

    public void SetGravity(float value)
    {
        gravity = value;
    }

    public void SetDriverName(string newName)
    {
        driverName = newName;
    }

    /// <summary>
    /// Returns a fraction, not a percentage: waypoint 50 of 200 gives 0.25. The index is
    /// currentWaypointS, so in the pits it is the pit-lane index over the track count.
    /// </summary>
    public float GetLapCompletionPercentage()
    {
        return (float)navigateToWaypoints.currentWaypointS / IRDSWPManager.waypoints.Count;
    }

    /// <summary>
    /// Expects at least two entries: [0] lateral grip, [1] braking grip. Start reads them for
    /// external physics, so set them before Start runs.
    /// </summary>
    public void SetFrictionExtaernalPhysics(float[] value)
    {
        kFriction = value;
    }

    /// <summary>
    /// Start reshapes h into CA for external physics, so this and the cl and wing setters must be
    /// called before Start to take effect.
    /// </summary>
    public void SetHFactorExternalPhysics(float value)
    {
        h = value;
    }

    public void SetClFactorExternalPhysics(float value)
    {
        cl = value;
    }

    public void SetCWFactorExternalPhysics(float value)
    {
        CW = value;
    }

    public void SetWingaFactorExternalPhysics(float value)
    {
        wingca = value;
    }

    /// <summary>
    /// External physics does not run getFriction, so this value stays until set again and keeps
    /// cutting throttle while true.
    /// </summary>
    public void SetTireSlipAngleExternalPhysics(bool value)
    {
        tireSlipAngle = value;
    }

    /// <summary>
    /// Compared against wheels[0].originalB2 only on drivetrain cars, so it has no pit effect for
    /// external physics.
    /// </summary>
    public void SetTyreWearExternalPhysics(float value)
    {
        tyreWear = value;
    }

    public IRDSNavigateTWaypoints GetNavigateTWaypoints()
    {
        return navigateToWaypoints;
    }

    public bool IsPlayer
    {
        get { return isPlayer; }
        set { isPlayer = value; }
    }

    /// <summary>
    /// Resets runtime state and reruns Awake and Start for a restart. Both create new helper
    /// objects (current waypoint, trail, Center, front wheel centre, pit lift) on each call and
    /// rebuild the opponent lists and pit line.
    /// </summary>
    public void Initialize()
    {

        if (navigateToWaypoints != null)
        {
            navigateToWaypoints.Initialize();
        }
        else
        {
            navigateToWaypoints = gameObject.GetComponent<IRDSNavigateTWaypoints>();
            navigateToWaypoints.Initialize();
        }
        myDistance = 0;
        overtakeOffsetIncrement = 0;
        tireSlipAngle = false;
        tyreWear = 0;
        inputTorque = 0;
        Stucked = false;
        justUnstucked = false;
        unstuckTimer = 0;
        angleSteer = 0;
        maxSpeedPit = 0;
        Lap = 1;
        opponentToOvertake = false;
        overtakeOffsetX = 0;
        sideCollisionOffsetX = 0;
        trackLimitOffsetX = 0;
        lineCorrectionOffsetX = 0;
        timerTyreChange = 0;
        startTime = 0;
        ellapsedTime = 0;
        totalTime = 0;
        onTrack = true;
        justOnceTimeStart = false;
        endRace = false;
        overrideMaxSpeed = false;
        resetTimer = 0;
        fastestLapTime = 0;
        yellowFlag = false;
        blueFlag = false;
        racePosition = 0;
        doitOnce = false;
        checkPointTimeLeft = 0;
        currentCheckPoint = 0;
        lastManStandingTimeLeft = 0;
        speedTrapPoints = 0;
        haveTheFlag = false;
        jumpThrottleTimer = 0;
        wasJumping = false;
        lastTimeWithFlag = 0;
        alreadyPit = false;
        isPitting = false;
        lookAheadDistance = 0;
        // Awake squares the lock-on distance once more: back to the distance itself first.
        copLockOnDistance = Mathf.Sqrt(copLockOnDistance);
        // Awake must run before Start: Start uses the drivetrain, carInputs, waypoint manager and
        // maxSpeed array that Awake sets up.
        Awake();
        Start();
    }

    /// <summary>
    /// Finds sibling components and scene managers, creates the current-waypoint helper, sizes the
    /// speed cache and records the front wheel centre and steering lock. It only runs on components
    /// on the same car and in the scene.
    /// </summary>
    void Awake()
    {
        myBody = GetComponent<Rigidbody>();
        stats = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
        // Kept squared so it can be compared with the squared distance in copTargetDist without a
        // square root.
        copLockOnDistance *= copLockOnDistance;
        drivetrain = GetComponent(typeof(IRDSDrivetrain)) as IRDSDrivetrain;
        myTransform = transform;
        carInputs = GetComponent<IRDSCarControllInput>();
        // A new GameObject per call, named with the instance id so each car's helper is unique
        // under the manager.
        currentWaypointTransform = new GameObject().transform;
        currentWaypointTransform.name = myTransform.GetInstanceID().ToString() + "_CurrentWP_" + myTransform.name;

        IRDSManager mgr = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;

        if (mgr)
        {
            currentWaypointTransform.parent = mgr.transform;
        }
        navigateToWaypoints = gameObject.GetComponent<IRDSNavigateTWaypoints>();

        if (mgr != null)
        {
            waypointscharged = mgr.waypointsManager;
        }

        if (waypointscharged == null)
        {
            waypointscharged = FindObjectOfType(typeof(IRDSWPManager)) as IRDSWPManager;
        }
        if (waypointscharged != null)
        {
            // Sub-tracks can have more waypoints than the main track, and maxSpeed is indexed with
            // the current track's waypoint numbers, so it is sized to the largest list.
            int maxPoints = waypointscharged.waypointsSerialized.Count;

            if (waypointscharged.manager.mainManager.Count > 0)
            {
                for (int j = 0; j < waypointscharged.manager.mainManager.Count; j++)
                {
                    if (waypointscharged.manager.mainManager[j].waypointsSerialized.Count > maxPoints)
                    {
                        maxPoints = waypointscharged.manager.mainManager[j].waypointsSerialized.Count;
                    }
                }
            }
            maxSpeed = new float[maxPoints];
            currentWaypointTransform.parent = waypointscharged.transform;
        }

        if (drivetrain)
        {
            wheels = carInputs.wheels;

            List<Transform> fWheels = new List<Transform>();
            // Only wheels labelled "FR" or "FL" define the steering reference point. With none,
            // IRDSWheelsCenter returns early and wheelsCenter stays null.
            foreach (IRDSWheel wh in wheels)
            {
                if (wh.wheelPosition == "FR" || wh.wheelPosition == "FL")
                {
                    fWheels.Add(wh.transform);
                }
            }
            IRDSWheelsCenter(fWheels.ToArray());

            if (drivetrain)
            {
                foreach (IRDSWheel wh in wheels)
                {
                    // Keeps the largest steering angle seen. Only angles above the current value
                    // count, so a negative angle is never taken even though its absolute value is
                    // stored.
                    maxSteerLock = (wh.maxSteeringAngle != 0 && wh.maxSteeringAngle > maxSteerLock) ? Mathf.Abs(wh.maxSteeringAngle) : maxSteerLock;

                    if (waypointscharged != null)
                    {
                        // Without pits there is no way to change tyres, so tyre wear is turned off
                        // on every wheel.
                        if (!waypointscharged.pitsActive)
                        {
                            wh.wear = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after Awake to finish per-car setup. It measures the car, reads mass, grip and aero
    /// values into the braking constants, builds the opponent arrays and the pit line, and places
    /// the car's waypoint pointers on the nearest waypoint. Several later reads depend on this
    /// order: carSize before the pit lift size, getOpponents before UpdateOppQuantity, getFriction
    /// before mu and c.
    /// </summary>
    void Start()
    {
        // Must run first: center is used by every distance measure, and carWidth and carDepth size
        // the pit lift.
        carSize();
        currentTrail = new GameObject().transform;
        currentTrail.name = name + "_TargetTrail";
        currentTrail.parent = navigateToWaypoints.GetManager().transform;
        checkPointTimer = navigateToWaypoints.GetManager().checkPointStartTime;

        if (navigateToWaypoints.GetManager().raceModes == IRDSManager.RaceModes.CaptureTheFlag)
        {
            // In CaptureTheFlag the cop patrol cap in GetAccel never applies, because no target
            // can exceed float.MaxValue.
            copPatrolSpeed = float.MaxValue;
        }

        if (drivetrain || isExternalCarPhysics)
        {
            if (isExternalCarPhysics)
            {
                mass = GetComponent<Rigidbody>().mass;
            }

            if (drivetrain)
            {
                kFriction = new float[2];
                if (!carInputs.carPilot)
                {
                    carInputs.steerHelp = 0;
                }

                // A rolling start begins in gear 2 so the car can move at once; a standing start
                // waits in gear 1 until Update shifts it at the green light.
                if (rollingStart)
                {
                    drivetrain.gear = 2;
                    drivetrain.gearWanted = 2;
                }
                else
                {
                    drivetrain.gear = 1;
                    drivetrain.gearWanted = 1;
                }

                // Total mass includes the fuel tank body, so d and tireBrakeForce change as fuel
                // is used and refilled.
                mass = GetComponent<Rigidbody>().mass + drivetrain.fuelTank.GetComponent<Rigidbody>().mass;

                // Called while doitOnce is still false, so friction comes from the tyre curve
                // estimate.
                getFriction();
                h = 0;

                // Total suspension travel of all wheels, reshaped below. For 0.4 in total: 0.6,
                // squared 0.36, squared 0.1296, giving 2·e^(−0.389) ≈ 1.36.
                foreach (IRDSWheel io in wheels)
                {
                    h += io.suspensionTravel;
                }
                IRDSWing[] myWings = GetComponentsInChildren<IRDSWing>();
                if (wing)
                {
                    wingca = Mathf.Abs(wing.liftCoefficient);
                }
                else
                {

                	  // With no wing assigned, every wing behind the car's origin (local z < 0) is
                	  // taken in turn, so the last one found in that half wins.
                	  foreach (IRDSWing carWing in myWings)
                    {
                        if (myTransform.InverseTransformPoint(carWing.transform.position).z < 0)
                        {
                            wing = carWing;
                        }
                    }
                    if (wing == null)
                    {
                        wingca = 0;
                    }
                    else
                    {
                        wingca = Mathf.Abs(wing.liftCoefficient);
                    }
                }


                cl = 0;
                foreach (IRDSWing carWing in myWings)
                {
                    cl += carWing.liftCoefficient * carWing.area;
                }

                cl = Mathf.Abs(cl);

                h = h * 1.5f;
                h = h * h;
                h = h * h;

                h = 2 * Mathf.Exp(-3 * h);
                CA = 4 * cl;

                // A NaN lift sum becomes a small CA, and no wings (0) becomes 1, so d always has a
                // speed-squared term.
                if (float.IsNaN(CA))
                {
                    CA = 0.01f;
                }
                if (CA == 0)
                {
                    CA = 1;
                }
                CW = GetComponent<IRDSAerodynamicResistance>().coefficients.z;

                if (float.IsNaN(CW))
                {
                    CW = 0;
                }
            }
            else
            {
                // External physics in gear 2 for a rolling start. Its standing-start gear is set
                // by Update at the green light.
                if (rollingStart)
                {
                    carInputs.targetGearExtarnelPhysics = 2;
                }
                h = h * 1.5f;

                h = h * h;
                h = h * h;

                h = 2 * Mathf.Exp(-3 * h);

                // With external physics, CA mixes the reshaped h, the given cl and four times the
                // wing value.
                CA = h * cl + 4 * wingca;
            }
            getOpponents();

            // DAC needs player one's index in OpponentsVar, so it is off when getOpponents found
            // no car with playerNumber 0.
            if (player1IndexDAC == -1)
            {
                enableDAC = false;
            }
            UpdateOppQuantity();

            // Pits active: build this car's pit line (network cars skip it) and an invisible lift
            // cube sized to the car.
            if (waypointscharged.pitsActive)
            {
                if (!isNetworkCar)
                {
                    getWaypointsPits();
                }

                pitLift = GameObject.CreatePrimitive(PrimitiveType.Cube);
                pitLift.GetComponent<Collider>().enabled = false;

                if (isExternalCarPhysics)
                {
                    pitLift.GetComponent<BoxCollider>().size = new Vector3(carWidth / 2, carHeight / 2, carDepth);
                }
                else
                {
                    pitLift.GetComponent<BoxCollider>().size = new Vector3(carWidth / 2, wheels[0].radius * 2.5f, carDepth);
                }
                pitLift.transform.position = Vector3.zero;
                pitLift.GetComponent<Renderer>().enabled = false;
                pitLift.transform.name = myTransform.GetInstanceID().ToString() + " " + myTransform.name + "MyPitLift";
                // The lift is then parented to the manager; pitting and tyreChange move it under
                // the car in the box.
                pitLift.transform.localPosition = new Vector3(0, 1, 0);

                IRDSManager mgr = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;

                if (mgr)
                {
                    pitLift.transform.parent = mgr.transform;
                }

            }
            else
            {
                // Without pits there is no refuelling, so fuel use is turned off.
                if (drivetrain)
                {
                    drivetrain.fuelConsume = false;

                }
            }

            // Starts the return-to-line offset at the car's current sideways offset from its
            // waypoint, so a car on a grid slot does not swerve onto the line at the start.
            lineCorrectionOffsetX = IRDSWPManager.waypoints[navigateToWaypoints.currentWaypointS].InverseTransformPoint(myTransform.position).x;

            // AI cars use a manual gearbox driven by controllerAI, an automatic clutch and ABS. An
            // ABS slip above 0.6 is lowered to 0.45.
            if (!carInputs.carPilot)
            {
                if (drivetrain)
                {
                    drivetrain.automatic = false;
                    carInputs.startEngine = true;
                    carInputs.absEnable = true;
                    if (carInputs.ABSSlip > 0.6f)
                    {
                        carInputs.ABSSlip = 0.45f;
                    }
                    drivetrain.automaticClucth = true;
                }
            }

            doitOnce = true;

            // A fully manual player car gets the raw lateral grip; otherwise CorneringSpeedFactor
            // lowers it, for example 1.2 × 0.85 = 1.02.
            if (carInputs.carPilot && !autoThrottle)
            {
                mu = kFriction[0];
            }
            else
            {
                mu = kFriction[0] * CorneringSpeedFactor;
            }

            c = kFriction[1] * gravity;


            // The braking deceleration cannot exceed what the brakes give: c of 11.8 (1.2 × 9.81)
            // with a tireBrakeForce of 9 becomes 9.
            if (drivetrain != null) if (tireBrakeForce < c) c = tireBrakeForce;

            d = (CA * kFriction[1] + CW) / mass;

            if (carInputs.carPilot)
            {
                isPlayer = true;
            }

            // With a rolling start the AI also drives player cars until Update gives control back
            // at the green light.
            if (rollingStart)
            {
                carInputs.carPilot = false;
            }
        }

        // Steering starts at the nearest waypoint, and the speed pointer a fifth of a lap further
        // on.
        navigateToWaypoints.currentWaypoint = getNearestWayppoint(IRDSWPManager.waypoints);
        navigateToWaypoints.currentWaypointsForSpeed = navigateToWaypoints.currentWaypoint + (IRDSWPManager.waypoints.Count / 5);

        // Wraps the speed pointer: with 200 waypoints and the car at 180, 180 + 40 = 220 becomes
        // 40 − (200 − 180) = 20.
        if (navigateToWaypoints.currentWaypointsForSpeed >= IRDSWPManager.waypoints.Count)
        {
            navigateToWaypoints.currentWaypointsForSpeed = (IRDSWPManager.waypoints.Count / 5) - (IRDSWPManager.waypoints.Count - navigateToWaypoints.currentWaypoint);
        }

        navigateToWaypoints.lastWaypointsForSpeed = navigateToWaypoints.currentWaypoint;
        navigateToWaypoints.currentWaypointB = navigateToWaypoints.currentWaypoint;
        navigateToWaypoints.currentWaypointLeft = IRDSWPManager.currentWaypointLeft[navigateToWaypoints.currentWaypoint];
        navigateToWaypoints.currentWaypointLeftOnCar = navigateToWaypoints.currentWaypointLeft;
        navigateToWaypoints.currentWaypointRight = IRDSWPManager.currentWaypointRight[navigateToWaypoints.currentWaypoint];
        navigateToWaypoints.currentWaypointRightOnCar = navigateToWaypoints.currentWaypointRight;
        navigateToWaypoints.currentWaypointS = navigateToWaypoints.currentWaypoint;

        // AI-steered cars pick their first sub-track here; cops only do so while patrolling.
        if (navigateToWaypoints.GetManager().mainManager.Count != 0)
        {
            if (!carInputs.GetCarPilot() || autoSteering)
            {
                if (!copMode || copPatrolMode)
                {
                    SubTrackChoose();
                }
            }
        }
        originalAutoBrake = autoBrake;
    }

    /// <summary>
    /// Returns the index of the waypoint closest to this car. The distance is taken in each
    /// waypoint's local space, so scaled waypoints distort it. Ties keep the first index, and an
    /// empty list returns 0.
    /// </summary>
    private int getNearestWayppoint(List<Transform> waypoint)
    {
        int nWaypoint = 0;
        int i = 0;
        float minDistance = float.MaxValue;
        foreach (Transform point in waypoint)
        {
            float distance = point.InverseTransformPoint(myTransform.position).magnitude;
            if (distance < minDistance)
            {
                minDistance = distance;
                nWaypoint = i;
            }
            i++;
        }
        return nWaypoint;
    }

    /// <summary>
    /// Handles the start of the race. While IRDSStatistics.canRace is false, a manual player car is
    /// held in gear 1 with full brakes. On the first frame it becomes true, every car is released
    /// once: handbrake and brake cleared, timers reset, player control and autoBrake restored,
    /// standing-start AI moved to gear 2, onRaceStart raised. Nothing runs while the game is paused
    /// (timeScale 0).
    /// </summary>
    void Update()
    {
        if (Time.timeScale != 0)
        {
            if (drivetrain || isExternalCarPhysics)
            {
                if (carInputs.carPilot && !autoThrottle && !autoSteering)
                {
                    if (carInputs.GetGoPits())
                    {
                        // In the pit lane a player car above the pit speed limit has its AI
                        // throttle cut.
                        if (carInputs.GetCarSpeed() > IRDSWPManager.pitMaxSpeed)
                        {
                            throttle = 0;
                        }
                    }

                    if (!IRDSStatistics.canRace)
                    {
                        autoBrake = true;

                        if (!isExternalCarPhysics)
                        {
                            if (drivetrain.gear != 1)
                            {
                                drivetrain.gearWanted = 1;
                                drivetrain.gear = 1;
                            }
                        }
                        else
                        {
                            if (carInputs.targetGearExtarnelPhysics != 1)
                            {
                                carInputs.targetGearExtarnelPhysics = 1;
                            }
                        }
                        carInputs.handbrake = 1f;
                        carInputs.brake = 1f;
                    }
                }

                if (IRDSStatistics.canRace)
                {
                    if (!justOnceTimeStart)
                    {
                        if (isPlayer && !endRace)
                        {
                            carInputs.carPilot = true;
                        }
                        autoBrake = originalAutoBrake;

                        justOnceTimeStart = true;
                        carInputs.handbrake = 0f;
                        resetTimer = 0;
                        unstuckTimer = 0;
                        carInputs.brake = 0f;
                        carInputs.setThrottleInput(1.0f);
                        speedOverride= 0;
                        // Only cars whose gears the AI or the automatic box handles get gear 2
                        // here; a manual player car keeps its gear.
                        if (!carInputs.GetCarPilot() || autoThrottle || (drivetrain != null && drivetrain.automatic))
                        {
                            if (!isExternalCarPhysics)
                            {
                                if (!rollingStart)
                                {
                                    drivetrain.gearWanted = 2;
                                    drivetrain.gear = 2;
                                }
                            }
                            else
                            {
                                if (!rollingStart)
                                {
                                    carInputs.targetGearExtarnelPhysics = 2;
                                }
                            }
                        }
                        if (onRaceStart != null)
                        {
                            onRaceStart();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-step pipeline. Assist flags are copied to carInputs, track status and lookahead are
    /// refreshed, friction and braking constants are recomputed, and the g-force, flip check and
    /// drift angle are updated. controllerAI then runs only for local cars the AI drives at least
    /// in part, and race status is checked last.
    /// </summary>
    private void FixedUpdate()
    {
        if (!overrideAutoBrake)
        {
            carInputs.auto1 = autoBrake;
        }

        carInputs.overrideBrake = autoBrake;
        carInputs.auto2 = autoSteering;
        carInputs.auto3 = autoThrottle;

        VerifyOnTrack();
        lookAheadDistance = GetLookahead();
        if (drivetrain || isExternalCarPhysics)
        {
            if (!isExternalCarPhysics)
            {
                // getFriction must run before GeneralCalculations, which builds mu, c and d from
                // kFriction.
                getFriction();
            }
            GeneralCalculations();
            Vector3 localVelocity = carInputs.bodyVelocity;

            // A fraction of the velocity change: with a 0.02 s step the factor is 0.2, so a 0.5
            // change gives 0.1, and dividing by 9.81 gives about 0.01.
            totalGForce.x = Mathf.Lerp(0, localVelocity.x - lastVelocity.x, Time.fixedDeltaTime * 10);
            totalGForce.y = Mathf.Lerp(0, localVelocity.z - lastVelocity.z, Time.fixedDeltaTime * 10);
            totalGForce = totalGForce / gravity;
            // A gravity of 0 set through SetGravity would make NaN, so NaN is reset to 0.
            if (float.IsNaN(totalGForce.x))
            {
                totalGForce.x = 0;
            }
            if (float.IsNaN(totalGForce.y))
            {
                totalGForce.y = 0;
            }
            lastVelocity = localVelocity;

            if (respawn)
            {
                Check_If_Car_Is_Flipped();
            }

            driftAngle = Mathf.Atan2(localVelocity.x, localVelocity.z) * Mathf.Rad2Deg;

            if (!carInputs.carPilot || autoBrake || autoSteering || autoThrottle)
            {
                if (!isNetworkCar)
                {
                    if (!isExternalCarPhysics)
                    {
                        // Restarts a stalled engine (below 10 rpm) unless the AI is braking.
                        if (drivetrain.rpm < 10 && !autoBrake)
                        {
                            carInputs.startEngine = true;
                        }
                    }

                    controllerAI();
                }
            }

            CheckRaceStatus();
        }
    }

    /// <summary>
    /// Takes a dropped-out car out of the race: removes it from every opponent's list and moves it
    /// and all its children to the DNF layer. The layer index comes from the mask by log base 2, so
    /// a mask of 256 gives layer 8, which only works for a single-bit mask.
    /// </summary>
    private void MakeMeInvisible()
    {
        for (int i = 0; i < OpponentsVar.Count; i++)
        {
            OpponentsVar[i].OpponentsVar.Remove(this);
        }
        int dnfLayer = Mathf.RoundToInt(Mathf.Log(waypointscharged.dnfLayer.value, 2));
        gameObject.layer = dnfLayer;
        foreach (Transform myTransform in gameObject.GetComponentsInChildren<Transform>())
        {
            myTransform.gameObject.layer = dnfLayer;
        }
    }

    /// <summary>
    /// Applies end-of-race rules for LastManStanding and CheckPoints. Other race modes do nothing
    /// here.
    /// </summary>
    private void CheckRaceStatus()
    {
        switch (navigateToWaypoints.GetManager().raceModes)
        {
            case IRDSManager.RaceModes.LastManStanding:
                if (!endRace && IRDSStatistics.canRace)
                {
                    if (navigateToWaypoints.GetManager().lastManStandingIsByTime)
                    {
                        // Cars allowed to stay after timed eliminations: with 8 drivers, a 30 s
                        // counter and 95 s elapsed, 8 − 3 = 5, so positions 6 to 8 are out.
                        int positionsTreshold = stats.GetAllDriversList().Count - Mathf.FloorToInt((Time.time - raceStartTime) / navigateToWaypoints.GetManager().lastManStandingCounterTime);

                        if (carInputs.GetCarPilot())
                        {
                            if (IRDSStatistics.canRace)
                            {
                                lastManStandingTimeLeft -= Time.fixedDeltaTime;
                                if (lastManStandingTimeLeft <= 0)
                                {
                                    lastManStandingTimeLeft = navigateToWaypoints.GetManager().lastManStandingCounterTime;
                                }
                            }
                            else
                            {
                                lastManStandingTimeLeft = navigateToWaypoints.GetManager().lastManStandingCounterTime;
                            }
                        }

                        // The car is out when behind the threshold, or when it leads and the
                        // threshold has come down to 1.
                        if (racePosition > positionsTreshold || (racePosition == 1 && positionsTreshold == racePosition))
                        {

                            endRace = true;
                            if (!isExternalCarPhysics)
                            {
                                drivetrain.automaticClucth = true;
                                drivetrain.automatic = false;
                                carInputs.soundController.raceEnded = true;
                            }
                            if (waypointscharged.dnfCarsOnOtherLayer)
                            {
                                MakeMeInvisible();
                            }
                            if (onRaceEnd != null)
                            {
                                onRaceEnd();
                            }
                        }
                    }
                    else
                    {
                        if (stats != null)
                        {
                            // Lap-based elimination. racePosition − 2 indexes the car directly
                            // ahead in the standings list. With 6 drivers, position 5 and that car
                            // on lap 3, 5 − 6 + 3 = 2, so the car is out; it is also out if the
                            // car ahead has finished.
                            if (racePosition > 2)
                            {
                                if ((racePosition - stats.GetAllDriversList().Count + stats.GetAllDriversList()[racePosition - 2].Lap >= 2) || stats.GetAllDriversList()[racePosition - 2].GetEndRace())
                                {
                                    endRace = true;
                                    if (!isExternalCarPhysics)
                                    {
                                        drivetrain.automaticClucth = true;
                                        drivetrain.automatic = false;
                                        carInputs.soundController.raceEnded = true;
                                    }
                                    if (waypointscharged.dnfCarsOnOtherLayer)
                                    {
                                        MakeMeInvisible();
                                    }
                                    if (onRaceEnd != null)
                                    {
                                        onRaceEnd();
                                    }
                                }
                            }
                            else if (racePosition > 1)
                            {
                                if (((racePosition - stats.GetAllDriversList().Count + stats.GetAllDriversList()[racePosition - 2].Lap) >= 1) && stats.GetAllDriversList()[racePosition - 2].GetEndRace())
                                {
                                    endRace = true;
                                    if (!isExternalCarPhysics)
                                    {

                                        drivetrain.automaticClucth = true;
                                        drivetrain.automatic = false;
                                        carInputs.soundController.raceEnded = true;
                                    }
                                    if (waypointscharged.dnfCarsOnOtherLayer)
                                    {
                                        MakeMeInvisible();
                                    }
                                    if (onRaceEnd != null)
                                    {
                                        onRaceEnd();
                                    }
                                }
                            }
                        }
                    }
                }
                else if (endRace)
                {
                    lastManStandingTimeLeft = 0;
                    // Eliminated cars stop with the handbrake on; the winner, if a player, is
                    // handed to the AI and keeps its current sideways position.
                    if (racePosition > 1)
                    {
                        autoBrake = true;
                        autoThrottle = true;
                        throttle = 0;
                        brake = 0.0f;
                        carInputs.inputTorque = 0;
                        carInputs.brake = 0.0f;
                        carInputs.handbrake = 1f;
                    }
                    else if (carInputs.carPilot)
                    {
                        carInputs.carPilot = false;
                        lineCorrectionOffsetX = navigateToWaypoints.RelativeWaypointPositionSideways.x;
                    }
                }
                break;
            case IRDSManager.RaceModes.CheckPoints:
                if (carInputs.carPilot && !endRace && IRDSStatistics.canRace)
                {
                    // Time left is the current allowance minus the time since the race start;
                    // checkpoints raise the allowance in OnTriggerEnter.
                    checkPointTimeLeft = checkPointTimer - (Time.time - raceStartTime);
                    if (IRDSStatistics.canRace && checkPointTimeLeft <= 0)
                    {
                        checkPointTimeLeft = 0;
                        endRace = true;
                        if (!isExternalCarPhysics)
                        {

                            drivetrain.automaticClucth = true;
                            drivetrain.automatic = false;
                            carInputs.soundController.raceEnded = true;
                        }
                        if (onRaceEnd != null)
                        {
                            onRaceEnd();
                        }
                    }
                }
                else
                {
                    if (!IRDSStatistics.canRace)
                    {
                        checkPointTimeLeft = navigateToWaypoints.GetManager().checkPointStartTime;
                    }

                    // A player whose time has run out is stopped with the handbrake.
                    if (carInputs.carPilot && IRDSStatistics.canRace)
                    {
                        autoBrake = true;
                        autoThrottle = true;
                        throttle = 0;
                        brake = 0.0f;
                        carInputs.inputTorque = 0;
                        carInputs.brake = 0.0f;
                        carInputs.handbrake = 1f;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Dynamic difficulty based on the gap to player one. A parameter of 0.5 means on target; more
    /// gap past the target raises it toward 1, which lowers brake aggressiveness and raises the
    /// corner-speed multiplier. With target 15 and threshold 25: a gap of 40 gives 0.5 + 25/50 =
    /// 1.0, and a gap of 5 gives 0.5 − 10/50 = 0.3. Lerp clamps the parameter to [0, 1].
    /// </summary>
    private void DoDac()
    {
        float parameter = 0;

        if (frontDistance[player1IndexDAC] >= targetDistanceFromPlayer && ((racePosition >= OpponentsVar[player1IndexDAC].racePosition && targetDistanceFromPlayer >= 0) || (racePosition <= OpponentsVar[player1IndexDAC].racePosition && targetDistanceFromPlayer < 0)))
        {
            parameter = 0.5f + ((frontDistance[player1IndexDAC] - targetDistanceFromPlayer) / (targetDistanceFromPlayerThreshold * 2));
        }
        else if (frontDistance[player1IndexDAC] < targetDistanceFromPlayer)
        {
            parameter = 0.5f - Mathf.Abs(((frontDistance[player1IndexDAC] - targetDistanceFromPlayer) / (targetDistanceFromPlayerThreshold * 2)));
        }
        else if (Lap < OpponentsVar[player1IndexDAC].Lap)
        {
            parameter = 1.0f;
        }
        AggressivenessOnBrake = Mathf.Lerp(maxAgressivenesOnBrakeDAC, minAgressivenesOnBrakeDAC, parameter);
        CorneringSpeedFactorDAC = Mathf.Lerp(minCorneringSpeedFactorDAC, maxCorneringSpeedFactorDAC, parameter);
    }

    /// <summary>
    /// One AI step. It picks the opponents to react to, steers along the pit lane (with the move
    /// into the box and the stop) or along the track (or after a cop target), works out throttle
    /// and brake, handles gears, pit requests, unstuck and pre-start holding, and writes the result
    /// into each input the AI owns. The order matters: throttle is computed before GetBrake, which
    /// may scale it down.
    /// </summary>
    private void controllerAI()
    {
        if (enableDAC && !endRace)
        {
            DoDac();
        }
        else if (CorneringSpeedFactorDAC != 1.0f)
        {
            CorneringSpeedFactorDAC = 1;
        }

        // Indexes for this step: [0] car to brake behind, [1] nearest car alongside, [2] car to
        // pass; -1 means none.
        int[] o = GetOpponentsAvoidance();

        if (navigateToWaypoints.onPits)
        {
            onTrack = true;
            float offset = 0;
            float offsetCurrent = 0;

            Vector3 targetA = IRDSWPManager.waypointsPits[navigateToWaypoints.currentWaypointPit].position;

            int lastWaypointsForSpeed = Mathf.Clamp(navigateToWaypoints.currentWaypointPit - 1, 0, IRDSWPManager.waypointsPits.Count - 1);
            Vector3 targetx = IRDSWPManager.waypointsPits[lastWaypointsForSpeed].position;
            // The move into the box starts pitStopSector waypoints before myPit and lasts until
            // twice that many after it.
            bool doOffset = !driveThroughPits && ((navigateToWaypoints.currentWaypointPit + IRDSWPManager.pitStopSector >= myPit) && !(navigateToWaypoints.currentWaypointPit > myPit + (IRDSWPManager.pitStopSector * 2)));

            if (doOffset)
            {
                // A sine ramp from 0 to pitoffset. With a sector of 5, myPit 40 and the current
                // pit waypoint 38: (38 − 35) / 5 = 0.6, and sin(0.6 × π/2) ≈ 0.81 of the full
                // offset. Both ends of the steering segment are shifted so the path bends
                // smoothly.
                offset = IRDSWPManager.pitoffset * Mathf.Clamp01(Mathf.Sin(Mathf.PI / 2 * ((float)(navigateToWaypoints.currentWaypointPit - (myPit - IRDSWPManager.pitStopSector)) / IRDSWPManager.pitStopSector)));
                offsetCurrent = IRDSWPManager.pitoffset * Mathf.Clamp01(Mathf.Sin(Mathf.PI / 2 * ((float)(lastWaypointsForSpeed - (myPit - IRDSWPManager.pitStopSector)) / IRDSWPManager.pitStopSector)));
                targetA += IRDSWPManager.waypointsPits[navigateToWaypoints.currentWaypointPit].transform.right * offset;
                targetx += IRDSWPManager.waypointsPits[navigateToWaypoints.currentWaypointPit].transform.right * offsetCurrent;
            }

            float steer = getSteer(targetA, targetx, o, true, doOffset);
            angleSteer = steer;
            steering = angleSteer;

            float velocityXZ = GetCarSpeed();
            float tmpMaxS = (velocityXZ > maxSpeedPit) ? velocityXZ : maxSpeedPit;
            // The car has reached or passed its box: it stops once lined up within 3° of the box
            // direction, already stopping, or past the box index, and stays until pitting reports
            // the work done.
            if (!driveThroughPits && navigateToWaypoints.currentWaypointPit >= myPit && IRDSWPManager.waypointsPits[myPit].InverseTransformPoint(myTransform.position).z > 0)
            {
                if (!alreadyPit)
                {
                    if (Quaternion.Angle(myTransform.localRotation, IRDSWPManager.waypointsPits[myPit].localRotation) < 3 || isPitting || navigateToWaypoints.currentWaypointS > myPit)
                    {

                        if (pitting())
                        {
                            isPitting = true;
                            maxSpeedPit = 0;
                            unstuckTimer = 0;
                            Stucked = false;
                        }
                    }
                }
                else {
                    isPitting = false;
                    if (!overrideMaxSpeed)
                    {
                        // After the stop the car leaves at the pit corner speed divided by 1.5, or
                        // eases toward the pit limit while overrideMaxSpeed holds.
                        maxSpeedPit = GetMaxSpeed(navigateToWaypoints.currentWaypointPit, IRDSWPManager.radiusPit[navigateToWaypoints.currentWaypointPit], ref IRDSWPManager.waypointsPits) / 1.5f;
                    }
                    else
                    {
                        maxSpeedPit = Mathf.Lerp(tmpMaxS, IRDSWPManager.pitMaxSpeed, Time.deltaTime);
                    }

                    maxSpeedPit = (maxSpeedPit > IRDSWPManager.pitMaxSpeed) ? maxSpeedPit : Mathf.Lerp(maxSpeedPit, IRDSWPManager.pitMaxSpeed, Time.deltaTime);
                }
            }
            else
            {
                timerTyreChange = 0;

                // In the slow zone before the box the target drops toward min(8, pit limit / 2)
                // when overrideMaxSpeed holds.
                if (!driveThroughPits && ((navigateToWaypoints.currentWaypointPit + IRDSWPManager.pitStopSector >= myPit) && navigateToWaypoints.currentWaypointPit <= myPit))
                {
                    if (!overrideMaxSpeed)
                    {
                        maxSpeedPit = GetMaxSpeed(navigateToWaypoints.currentWaypointPit, IRDSWPManager.radiusPit[navigateToWaypoints.currentWaypointPit], ref IRDSWPManager.waypointsPits) / 1.5f;
                    }
                    else
                    {
                        maxSpeedPit = Mathf.Lerp(tmpMaxS, Mathf.Min(8, IRDSWPManager.pitMaxSpeed / 2), Time.deltaTime);
                    }
                }
                else
                {
                    if (!overrideMaxSpeed)
                    {
                        maxSpeedPit = GetMaxSpeed(navigateToWaypoints.currentWaypointPit, IRDSWPManager.radiusPit[navigateToWaypoints.currentWaypointPit], ref IRDSWPManager.waypointsPits) / 1.1f;
                    }
                    else
                    {
                        maxSpeedPit = Mathf.Lerp(tmpMaxS, IRDSWPManager.pitMaxSpeed, Time.deltaTime * 0.01f);
                    }
                    maxSpeedPit = (maxSpeedPit > IRDSWPManager.pitMaxSpeed) ? maxSpeedPit : Mathf.Lerp(tmpMaxS, IRDSWPManager.pitMaxSpeed, Time.deltaTime * 0.01f);
                }
            }
            // In the pit lane the track offsets decay toward 0 by a small fraction each frame, so
            // the car rejoins the line smoothly at the exit.
            overtakeOffsetX = Mathf.Lerp(overtakeOffsetX, 0, Time.deltaTime * 0.5f);
            sideCollisionOffsetX = Mathf.Lerp(sideCollisionOffsetX, 0, Time.deltaTime * 0.5f);
            trackLimitOffsetX = Mathf.Lerp(trackLimitOffsetX, 0, Time.deltaTime * 0.5f);
            lineCorrectionOffsetX = Mathf.Lerp(lineCorrectionOffsetX, 0, Time.deltaTime * 0.5f);
        }
        else if (!carInputs.carPilot || autoSteering)
        {
            float Steer = 0;
            // Normal waypoint following, also used by a cop whose target is on track. Trail
            // chasing is only for targets that have left the track.
            if (!copMode || copCurrentTarget == null || (copMode && copCurrentTarget != null && copCurrentTarget.onTrack))
            {
                copTrail.Clear();
                copCurrentTarget = null;
                Steer = getSteer(navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypoint].position, navigateToWaypoints.waypoints[navigateToWaypoints.previousWaypointSteer].position, o, true, false);
            }
            else if (copTargetDist > copLockOnDistance)
            {
                if (copTrail.Count <= 1)
                {
                    // The first trail pose records the target's speed only when it steers more
                    // than 0.2; otherwise MaxValue places no speed limit on that stretch.
                    copTrail.Add(new IRDSCopTrails(copCurrentTarget.transform.position, copCurrentTarget.transform.rotation, (Mathf.Abs(copCurrentTarget.steering) > 0.2f) ? copCurrentTarget.GetCarSpeed() : float.MaxValue));
                    Steer = getSteer(copTrail[0].position, o, false);
                    sideCollisionOffsetX = 0;
                    trackLimitOffsetX = 0;
                    lineCorrectionOffsetX = 0;
                }
                else
                {
                    // A new pose is recorded every 5 m the target moves (squared distance above
                    // 25).
                    if ((copTrail[copTrail.Count - 1].position - copCurrentTarget.transform.position).sqrMagnitude > 5 * 5)
                    {
                        copTrail.Add(new IRDSCopTrails(copCurrentTarget.transform.position, copCurrentTarget.transform.rotation, (Mathf.Abs(copCurrentTarget.steering) > 0.2f) ? copCurrentTarget.GetCarSpeed() : float.MaxValue));
                    }
                    sideCollisionOffsetX = 0;
                    trackLimitOffsetX = 0;
                    lineCorrectionOffsetX = 0;

                    Steer = getSteer(copTrail[1].position, copTrail[0].position, o, false, false);

                    currentTrail.position = copTrail[0].position;
                    currentTrail.rotation = copTrail[0].rotation;

                    // Once the car's centre is less than a lookahead behind the oldest pose, that
                    // pose is dropped so the next pair of poses is used.
                    if (currentTrail.InverseTransformPoint(center.transform.position).z > -lookAheadDistance)
                    {
                        copTrail.Remove(copTrail[0]);
                    }
                }
            }
            else if (copTargetDist <= copLockOnDistance)
            {
                // Within lock-on distance the cop steers straight at the target and drops the
                // trail.
                Steer = getSteer(copCurrentTarget.transform.position, o, false);
                sideCollisionOffsetX = 0;
                trackLimitOffsetX = 0;
                lineCorrectionOffsetX = 0;
                copTrail.Clear();
            }
            angleSteer = Steer;
            // Adds counter-steer from the slide and keeps the result within ±1.
            angleSteer = Mathf.Clamp(angleSteer + (Mathf.Clamp(driftAngle / maxSteerLock, -1, 1) * steeringDriftFactor), -1, 1);
            steering = angleSteer;
        }

        if (!carInputs.carPilot || (autoThrottle && autoBrake))
        {
            CheckDirection(o);
        }
        if (!Stucked)
        {
            // Throttle wanted from the speed target, 0 to 1.
            inputTorque = Mathf.Clamp01(GetAccel());

            // In CaptureTheFlag, a car placed ahead of IRDSStatistics.racePositionFlag gets half
            // throttle.
            if (GetManager().raceModes == IRDSManager.RaceModes.CaptureTheFlag && IRDSStatistics.racePositionFlag > racePosition)
            {
                inputTorque /= 2;
            }

            // A full request becomes 2 so it stays above the clamped throttle of 1; otherwise 1 >
            // 1 fails and the ramp below would drop throttle by 2 per step.
            if (inputTorque == 1)
            {
                inputTorque += 1;
            }

            // Throttle rises by fixedDeltaTime / 0.2 (0.1 per 0.02 s step, full in 10 steps), or
            // /2 in the pits. It falls by fixedDeltaTime / 0.01, which is 2 per step and so
            // reaches 0 at once after clamping.
            if (inputTorque > throttle)
            {
                throttle += Time.fixedDeltaTime / (navigateToWaypoints.onPits ? 2 : 0.2f);
            }
            else
            {
                throttle -= Time.fixedDeltaTime / 0.01f;
            }

            // GetBrake may lower throttle, and the brake filter may then raise the brake and cut
            // throttle for a car ahead.
            float brakef = (collisionPreventBrakeFilter(GetBrake(), o));
            brake = Mathf.Clamp01(brakef);
            // Over the grip the tyres offer (the mean of the two friction values) the throttle is
            // cut, but only above 2 of speed so standing starts are not affected.
            if (totalGForce.magnitude > ((kFriction[0] + kFriction[1]) / 2) && carInputs.GetCarSpeed() > 2)
            {
                throttle -= Time.fixedDeltaTime / driftingThrotleFactor;
            }

            if (tireSlipAngle)
            {
                throttle -= Time.fixedDeltaTime / driftingThrotleFactor;
            }

            if (!onTrack && !copMode)
            {
                throttle *= offTrackThrottleMulpilier;
            }

            // Airborne during the race starts the landing timer; the throttle factor applies for
            // jumpThrottleTime after landing.
            if (!carInputs.GetOnGround() && IRDSStatistics.GetCanRace())
            {
                jumpThrottleTimer = Time.time;
                wasJumping = true;
            }
            else if (wasJumping && Time.time - jumpThrottleTimer < jumpThrottleTime)
            {
                throttle *= jumpThrottleMulpilier;
            }
            else
            {
                wasJumping = false;
            }

            throttle = Mathf.Clamp01(throttle);
            if (IRDSStatistics.canRace || rollingStart)
            {             
                if (!carInputs.carPilot)
                {
                    if (!isExternalCarPhysics)
                    {
                        // Upshift at shiftUpFactor of the current gear's top speed, but not from
                        // gear 0, not from the top gear, and not within ShiftSpeed of the last
                        // shift.
                        if (carInputs.GetCarSpeed() >= drivetrain.gearSpeed[drivetrain.gear] * shiftUpFactor && drivetrain.gear != 0 && drivetrain.gear < drivetrain.gearRatios.Length - 1 && Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed)
                        {
                            carInputs.shiftUp();
                        }
                        else
                        {
                            int nextGear = drivetrain.gear;
                            // Downshift when lifting below maxThrottleToShiftDown and under
                            // shifFactor of the gear's speed, or under 0.4 of it whatever the
                            // throttle.
                            if ((carInputs.inputTorque < drivetrain.maxThrottleToShiftDown && carInputs.GetCarSpeed() <= drivetrain.gearSpeed[nextGear] * shifFactor) || carInputs.GetCarSpeed() <= drivetrain.gearSpeed[nextGear] * 0.4f)
                            {
                                if (drivetrain.gear >= 1)
                                {
                                    // Several gears can be skipped at once, but never below gear
                                    // 2.
                                    while (carInputs.GetCarSpeed() <= drivetrain.gearSpeed[nextGear] * shifFactor && nextGear > 2)
                                    {
                                        nextGear--;
                                    }

                                    if (Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed)
                                    {
                                        drivetrain.changeGearToTarget(nextGear, drivetrain.ShiftSpeed);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (carInputs.GetCarSpeed() >= carInputs.gearSpeedsExternalCarPhysics[carInputs.targetGearExtarnelPhysics] * shiftUpFactor && carInputs.targetGearExtarnelPhysics != 0 && carInputs.targetGearExtarnelPhysics < carInputs.gearRatiosLengthExternalPhysics - 1)
                        {
                            carInputs.targetGearExtarnelPhysics++;
                        }
                        else
                        {
                            int nextGear = carInputs.targetGearExtarnelPhysics;
                            // External physics shifts on speed alone, with no throttle test and no
                            // shift delay.
                            if (carInputs.GetCarSpeed() <= carInputs.gearSpeedsExternalCarPhysics[nextGear] * shifFactor && carInputs.targetGearExtarnelPhysics > 2)
                            {
                                while (carInputs.GetCarSpeed() <= carInputs.gearSpeedsExternalCarPhysics[nextGear] * shifFactor && nextGear > 2)
                                {
                                    nextGear--;
                                }
                                carInputs.targetGearExtarnelPhysics = nextGear;
                            }
                        }
                    }
                }
            }
        }
        if (!isExternalCarPhysics)
        {
            if (!carInputs.GetCarPilot() || (autoSteering && pitsAutopilot))
            {
                if (waypointscharged.pitsActive)
                {
                    // Requests the pits when fuel or tyre wear falls under its threshold, except
                    // on the last lap.
                    if ((drivetrain.fuelTankBody.mass < (fuelTankCapacity * fuelloadPorcentage) || tyreWear < (wheels[0].originalB2 * tyrechangePorcentage)))
                    {
                        if (Lap != IRDSStatistics.totalLaps)
                        {
                            carInputs.SetGoPits(true);
                        }
                    }
                }
            }
        }

        // Recovery after reversing out: brake straight until unstuckTime / 1.5, then forward in
        // gear 2.
        if (justUnstucked)
        {
            unstuckTimer += Time.deltaTime;
            throttle = 0;
            brake = 1;
            steering = 0;
            if (unstuckTimer > unstuckTime / 1.5f)
            {
                justUnstucked = false;
                Stucked = false;
                unstuckTimer = 0;
                brake = 0;
                if (!isExternalCarPhysics)
                {
                    drivetrain.gear = 2;
                    drivetrain.gearWanted = 2;
                }
                else
                {
                    carInputs.targetGearExtarnelPhysics = 2;
                }
            }
        }
        else
        {
            steering = Mathf.Clamp(steering, -1, 1);
        }
        // Holds the car before the start (unless rolling), and after the race ends when the
        // manager does not auto-close, with brakes on, straight wheels and gear 1.
        if (!IRDSStatistics.canRace && !rollingStart || (!waypointscharged.AutoClose && endRace && !rollingStart))
        {
            if (!waypointscharged.AutoClose && endRace)
            {
                throttle = 0;
            }
            brake = 1;
            steering = 0;
            if (!isExternalCarPhysics)
            {
                drivetrain.gear = 1;
                drivetrain.gearWanted = 1;
            }
            else
            {
                carInputs.targetGearExtarnelPhysics = 1;
            }
            unstuckTimer = 0;
            Stucked = false;
        }

        // AI cars get all three inputs; player cars only those whose assist flag is set.
        if (!carInputs.carPilot)
        {
            carInputs.inputSteer = steering;
            carInputs.brake = brake;
            carInputs.inputTorque = throttle;
        }
        else {
            if (autoSteering)
            {
                carInputs.inputSteer = steering;
            }

            if (autoBrake)
            {
                carInputs.brake = brake;
            }

            if (autoThrottle)
            {
                if (autoBrake)
                {
                    carInputs.inputTorque = throttle;
                }
                else
                {
                    if(isExternalCarPhysics)
                    {
                        carInputs.inputTorque = throttle;
                    }
                    else
                    {
                        float brV = carInputs.playerControls.Car.Brake;
                        float thrV = carInputs.playerControls.Car.Throttle;

                        if (carInputs.playerControls.controlType == IRDSPlayerControls.ControlType.Analogue) thrV = carInputs.playerControls.Car.ThrottleInput;

                        // Throttle-only assist with a drivetrain: the AI throttle is used only
                        // while the player presses neither pedal.
                        carInputs.inputTorque = ((thrV == 0) && (brV == 0)) ? throttle : 0;

                        if (IRDSStatistics.canRace || rollingStart)
                        {
                            // With the automatic box in gear 0 the player's throttle is passed
                            // through, and the brake takes the player's brake or, with no pedal
                            // pressed, the AI throttle. auto1 is forced on, and overrideAutoBrake
                            // keeps FixedUpdate from switching it off again.
                            if (drivetrain.automatic && drivetrain.gear == 0)
                            {
                                carInputs.inputTorque = thrV;
                                carInputs.brake = ((thrV == 0) && (brV == 0)) ? throttle : brV;
                                if (!originalAutoBrake && !carInputs.auto1)
                                {
                                    carInputs.auto1 = true;
                                    overrideAutoBrake = true;
                                }
                            }
                            else
                            {
                                if (!originalAutoBrake && carInputs.auto1)
                                {
                                    carInputs.auto1 = false;
                                    overrideAutoBrake = false;
                                }
                            }

                            // From standstill in gear 0 or 1, an AI throttle request shifts into
                            // gear 2 so the car can pull away.
                            if (drivetrain.automatic && drivetrain.gear <= 1)
                            {
                                if ((((thrV == 0) && (brV == 0)) ? throttle : 0) > 0 && carInputs.GetCarSpeed() < 1.0f)
                                {
                                    drivetrain.gear = 2;
                                    drivetrain.gearWanted = 2;
                                }
                            }
                        }
                    }
                }
            }
        }

        if (!overrideNitroInput)
        {
            // Nitro for AI cars at full throttle during the race, except the leader.
            if (!carInputs.carPilot && throttle >= 1 && IRDSStatistics.canRace && racePosition != 1)
            {
                carInputs.activateNitro = true;
            }
            else
            {
                carInputs.activateNitro = false;
            }
        }
    }

    /// <summary>
    /// Flag handover in CaptureTheFlag. When the holder is hit by a "Player"-tagged car moving
    /// faster than the holder's speed squared times captureTheFlagHitStrength, and that car has not
    /// lost the flag in the last second, the flag moves to it. The roles swap: the new holder stops
    /// chasing and the old holder becomes a cop.
    /// </summary>
    void OnCollisionEnter(Collision hit)
    {
        if (!endRace)
        {
            if (haveTheFlag)
            {
                if (hit.contacts.Length>0)
                {
                    if (hit.contacts[0].otherCollider.transform.root.gameObject.CompareTag("Player"))
                    {
                        if(hit.contacts[0].otherCollider.transform.root.GetComponent<Rigidbody>().velocity.sqrMagnitude> (carInputs.body.velocity.sqrMagnitude * captureTheFlagHitStrength))
                        {
                            IRDSCarControllerAI target = hit.contacts[0].otherCollider.transform.root.gameObject.GetComponent<IRDSCarControllerAI>();
                            if (Time.time - target.lastTimeWithFlag > 1.0f)
                            {
                                haveTheFlag = false;
                                copMode = true;
                                target.haveTheFlag = true;
                                target.copMode = false;
                                target.flag = flag;
                                flag = null;
                                target.flag.transform.parent = target.myTransform;
                                target.flag.transform.localPosition = new Vector3(0, carHeight / 2, -target.carDepth / 2);
                                target.flag.transform.localRotation = Quaternion.identity;
                                lastTimeWithFlag = Time.time;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reacts to track triggers: pit entrance and exit for player cars (and speed caps for AI),
    /// sub-track entrances, checkpoints, speed traps and flag pickup. The work only happens for
    /// cars with a drivetrain or external physics while this component is enabled.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (!carInputs.GetDrivetrain() && !isExternalCarPhysics || !enabled)
        {
            return;
        }
        if (waypointscharged.pitsActive)
        {
            if (carInputs.GetDrivetrain())
            {
                if (Lap != IRDSStatistics.totalLaps && carInputs.carPilot)
                {

                    if (other.CompareTag("PitEntrance") && !wrongWay)
                    {
                        // A player may only enter the pits when currentWaypointS is within 10 of
                        // currentWaypointLaps, or with autoSteering, which stops entries from a
                        // skipped section.
                        if (navigateToWaypoints.currentWaypointS - 10 < navigateToWaypoints.currentWaypointLaps &&
                            navigateToWaypoints.currentWaypointS + 10 > navigateToWaypoints.currentWaypointLaps ||
                           autoSteering)
                        {
                            if (pitsAutopilot)
                            {
                                carInputs.carPilot = false;
                            }
                            overrideMaxSpeed = true;
                            // Switches navigation to the pit lane. The pit target starts two
                            // waypoints past the nearest one unless that would run past the end.
                            navigateToWaypoints.currentWaypoint = IRDSWPManager.pitEntrance;
                            navigateToWaypoints.currentWaypointS = getNearestWayppoint(IRDSWPManager.waypointsPits);
                            navigateToWaypoints.onPits = true;
                            int near = getNearestWayppoint(IRDSWPManager.waypointsPits);

                            navigateToWaypoints.currentWaypointPit = (near + 2 < IRDSWPManager.waypointsPits.Count) ? near + 2 : near;
                            carInputs.SetGoPits(true);
                            // Raises the box trigger from its parked height of -50 to car height
                            // so OnTriggerStay can detect the player in the box.
                            IRDSWPManager.waypointsPits[myPit].gameObject.GetComponent<BoxCollider>().center = new Vector3(navigateToWaypoints.GetManager().waypointsManager.pitoffset1, carHeight, 0);
                        }
                    }

                    if (carInputs.GetGoPits() && other.CompareTag("PitExit") && navigateToWaypoints.onPits)
                    {
                        overrideMaxSpeed = false;
                        if (!autoSteering && !autoThrottle)
                        {
                            carInputs.SetGoPits(false);
                            navigateToWaypoints.currentWaypoint = IRDSWPManager.pitExit;
                            navigateToWaypoints.onPits = false;
                            navigateToWaypoints.currentWaypointS = IRDSWPManager.pitExit;
                            navigateToWaypoints.currentWaypointLaps = IRDSWPManager.pitExit;
                            navigateToWaypoints.currentWaypointLeftOnCar = navigateToWaypoints.managerCurrentWaypointLeft[navigateToWaypoints.currentWaypointS];
                            navigateToWaypoints.currentWaypointRightOnCar = navigateToWaypoints.managerCurrentWaypointRight[navigateToWaypoints.currentWaypointS];
                            navigateToWaypoints.currentWaypointLeft = navigateToWaypoints.managerCurrentWaypointLeft[navigateToWaypoints.currentWaypoint];
                            navigateToWaypoints.currentWaypointRight = navigateToWaypoints.managerCurrentWaypointRight[navigateToWaypoints.currentWaypoint];

                            // When the pit exit index is lower than the entrance the lane crosses
                            // the start line, so the lap is counted here unless it was already
                            // counted in the pits.
                            if (IRDSWPManager.pitExit < IRDSWPManager.pitEntrance)
                            {
                                if (!navigateToWaypoints.countedLapOnPits)
                                {
                                    Lap++;
                                }
                            }
                            navigateToWaypoints.countedLapOnPits = false;
                            if (onLapCompleted != null)
                            {
                                onLapCompleted();
                            }

                            if (onLapCompletedValue != null)
                            {
                                onLapCompletedValue(Lap);
                            }

                        }
                        alreadyPit = false;
                    }
                }
                else
                {
                    // AI cars: the entrance turns on the pit speed ramp, and the exit turns it off
                    // and hands a player car back when pitsAutopilot had taken it.
                    if (other.CompareTag("PitEntrance"))
                    {
                        overrideMaxSpeed = true;
                    }
                    else if (other.CompareTag("PitExit"))
                    {
                        if (pitsAutopilot)
                        {
                            carInputs.carPilot = true;
                        }

                        overrideMaxSpeed = false;
                    }
                }
            }
        }

        if (carInputs.GetDrivetrain() || isExternalCarPhysics)
        {
            if (carInputs.carPilot || navigateToWaypoints.GetManager().raceModes == IRDSManager.RaceModes.SpeedTrap)
            {
                if (!autoSteering)
                {
                    // The sub-track number comes from the trigger parent's name after its first 9
                    // characters. Convert.ToInt32 throws if that part is not a number.
                    if (carInputs.carPilot && other.transform.name.Contains("myEntrance"))
                    {
                        int newTrack = Convert.ToInt32(other.transform.parent.name.Substring(9, other.transform.parent.name.Length - 9));


                        if (newTrack != navigateToWaypoints.currentTrack)
                        {
                            navigateToWaypoints.SwitchTrack(newTrack, false, navigateToWaypoints.GetManager().mainManager[newTrack - 1].myEntranceWP);
                        }
                    }

                    if (navigateToWaypoints.GetManager().raceModes == IRDSManager.RaceModes.CheckPoints)
                    {
                        if (other.transform.name.Contains("CheckPoint") && !endRace)
                        {

                            IRDSCheckPoints checkPoint = other.GetComponent<IRDSCheckPoints>();
                            // Checkpoints count only in order. The extra time of each is added,
                            // and the count wraps to 0 after the last one on the main track.
                            if (currentCheckPoint == checkPoint.myCheckPointNumber)
                            {
                                checkPointTimer += checkPoint.checkPointExtraTime;
                                currentCheckPoint++;
                            }

                            if (navigateToWaypoints.currentTrack == 0 && currentCheckPoint >= navigateToWaypoints.GetManager().waypointsManager.checkPoints.Count)
                            {
                                currentCheckPoint = 0;
                            }
                        }
                    }

                    if (navigateToWaypoints.GetManager().raceModes == IRDSManager.RaceModes.SpeedTrap)
                    {
                        if (other.transform.name.Contains("CheckPoint") && !endRace)
                        {

                            IRDSCheckPoints checkPoint = other.GetComponent<IRDSCheckPoints>();
                            if (currentCheckPoint == checkPoint.myCheckPointNumber)
                            {

                                currentCheckPoint++;
                                // Speed trap points add the car's speed at each checkpoint passed
                                // in order.
                                speedTrapPoints += GetCarSpeed();
                            }

                            if (navigateToWaypoints.currentTrack == 0 && currentCheckPoint >= navigateToWaypoints.GetManager().waypointsManager.checkPoints.Count)
                            {
                                currentCheckPoint = 0;
                            }
                        }
                    }
                }
            }

            if (other.CompareTag("flag"))
            {
                // A flag counts as picked up only within one car width. It is removed from every
                // opponent list, parked on this car's roof at the back, and this car stops
                // chasing.
                if ((other.transform.position - myTransform.position).sqrMagnitude < carWidth * carWidth)
                {
                    IRDSCarControllerAI target = other.GetComponent<IRDSCarControllerAI>();
                    OpponentsVar.Remove(target);
                    for (int i = 0; i < OpponentsVar.Count; i++)
                    {
                        OpponentsVar[i].OpponentsVar.Remove(target);
                    }
                    other.gameObject.GetComponent<Collider>().enabled = false;
                    other.transform.parent = myTransform;
                    flag = other.gameObject;
                    other.transform.localPosition = new Vector3(0, carHeight / 2, -carDepth / 2);
                    other.transform.rotation = Quaternion.identity;
                    haveTheFlag = true;
                    copMode = false;
                    // The arrays are resized to the shorter OpponentsVar, which resets all
                    // per-opponent state.
                    UpdateOppVarsQty();
                }
            }
        }
    }

    /// <summary>
    /// While a player car without assists sits in its box trigger, pitting runs every physics step.
    /// When the stop is done the trigger is parked at -50 so it stops firing until the next pit
    /// entry raises it.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (!carInputs.GetDrivetrain() && !isExternalCarPhysics || !enabled)
        {
            return;
        }

        if (waypointscharged.pitsActive)
        {
            if (carInputs.carPilot && !autoSteering && !autoThrottle)
            {
                if (other.name == IRDSWPManager.waypointsPits[myPit].gameObject.name)
                {
                    if (!alreadyPit && pitting())
                    {
                        isPitting = true;
                    }
                    else
                    {
                        isPitting = false;
                        IRDSWPManager.waypointsPits[myPit].gameObject.GetComponent<BoxCollider>().center = new Vector3(0, -50, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops obstacles and flags leaving the sensor from OpponentsVar and resizes the arrays. A
    /// player leaving its box resets the tyre timer.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (!carInputs.GetDrivetrain() && !isExternalCarPhysics || !enabled)
        {
            return;
        }

        if (other.CompareTag("obstacle") || other.CompareTag("flag"))
        {
            OpponentsVar.Remove(other.transform.root.GetComponent<IRDSCarControllerAI>());
            UpdateOppVarsQty();
        }
        if (waypointscharged.pitsActive)
        {
            if (carInputs.carPilot && !autoSteering && !autoThrottle)
            {
                if (other.name == (IRDSWPManager.waypointsPits[myPit].gameObject).name)
                {
                    timerTyreChange = 0;
                }
            }
        }
    }

    /// <summary>
    /// Stuck detection and recovery. Below 1 of speed for unstuckTime, the car is marked stuck and
    /// UnstuckCar starts reversing. While stuck, recovery ends after unstuckTime with speed above
    /// 5, or after three times unstuckTime; the car then enters the braking phase handled in
    /// controllerAI. With unstuckTime 1: stuck after 1 s still, and reversing for at most 3 s.
    /// </summary>
    private void CheckDirection(int[] o)
    {
        if (Stucked && !justUnstucked)
        {

            if ((unstuckTimer > unstuckTime && carInputs.GetCarSpeed() > 5) || unstuckTimer > unstuckTime * 3)
            {
                unstuckTimer = 0;
                Stucked = false;
                if (!isExternalCarPhysics)
                {
                    drivetrain.gearWanted = 2;
                }
                else
                {
                    carInputs.targetGearExtarnelPhysics = 2;
                }
                justUnstucked = true;
                steering = 0;
                if (onUnStucked != null)
                {
                    onUnStucked();
                }
            }
            else
            {
                UnstuckCar(o);
            }
        }
        else {
            if (carInputs.GetCarSpeed() < 1 && !justUnstucked)
            {
                unstuckTimer += Time.deltaTime;
            }
            else if (!justUnstucked)
            {
                unstuckTimer = 0;
            }

            if (unstuckTimer > unstuckTime && !justUnstucked)
            {
                unstuckTimer = 0;
                Stucked = true;
                UnstuckCar(o);
                if (onUnstuck != null)
                {
                    onUnstuck();
                }
            }
        }
    }

    /// <summary>
    /// Reverse out: gear 0, full throttle, no brake and straight wheels, counting recovery time.
    /// </summary>
    private void UnstuckCar(int[] o)
    {
        steering = 0;
        if (!isExternalCarPhysics)
        {
            if (drivetrain.gear != 0)
            {
                drivetrain.gearWanted = 0;
            }
        }
        else
        {
            if (carInputs.targetGearExtarnelPhysics != 0)
            {
                carInputs.targetGearExtarnelPhysics = 0;
            }
        }
        throttle = 1;
        inputTorque = 1;
        brake = 0;
        unstuckTimer += Time.deltaTime;
    }

    /// <summary>
    /// Corner speed limit for waypoint i on a banked turn, v = √(R·g·(tanθ + μ) / (1 − μ·tanθ)),
    /// capped by the crest limit √(g·radiusHill). With R 50, g 9.81 and μ 0.85: flat gives about
    /// 20.4, and 10° of banking gives about 24.3. Any NaN result means no limit (MaxValue), as does
    /// an index outside the list. Going to the pits removes the crest limit.
    /// </summary>
    public float GetMaxSpeed(int i, float Radius, ref List<Transform> Waypoints, ref float[] bankedAngle)
    {
        if (i >= 0 && i < Waypoints.Count)
        {
            float maxSpeedHill = 0.0f;

            if (!carInputs.GetGoPits())
            {
                maxSpeedHill = Mathf.Sqrt(gravity * navigateToWaypoints.radiusHill[i]);
            }
            else
            {
                maxSpeedHill = float.MaxValue;
            }

            if (float.IsNaN(maxSpeedHill))
            {
                maxSpeedHill = float.MaxValue;
            }

            float angl = 0;

            // The bank angle comes from the array when it covers i, otherwise from the waypoint's
            // z rotation in degrees. 350 then acts as −10, since tan repeats every 180°.
            if (bankedAngle != null && i < bankedAngle.Length)
            {
                angl = bankedAngle[i];
            }
            else
            {
                angl = Waypoints[i].localEulerAngles.z;
            }

            if (float.IsNaN(Radius))
            {
                return float.MaxValue;
            }
            else
            {

                float bAngl = (angl * Mathf.Deg2Rad);
                float maxSpeedBAngle = Mathf.Sqrt(Radius * (gravity) * ((Mathf.Tan(bAngl) + mu) / (1 - mu * Mathf.Tan(bAngl))));

                if (float.IsNaN(maxSpeedBAngle))
                {
                    maxSpeedBAngle = float.MaxValue;
                }

                return Mathf.Min(maxSpeedHill, maxSpeedBAngle);
            }
        }
        else
        {
            return float.MaxValue;
        }
    }

    /// <summary>
    /// Same limit without banking: the angle stays 0, so this is √(R·g·μ), capped by the crest
    /// limit. The pit lane uses this version.
    /// </summary>
    public float GetMaxSpeed(int i, float Radius, ref List<Transform> Waypoints)
    {
        if (i >= 0 && i < Waypoints.Count)
        {
            float maxSpeedHill = 0.0f;

            if (!carInputs.GetGoPits())
            {
                maxSpeedHill = Mathf.Sqrt(gravity * navigateToWaypoints.radiusHill[i]);
            }
            else
            {
                maxSpeedHill = float.MaxValue;
            }
            if (float.IsNaN(maxSpeedHill))
            {
                maxSpeedHill = float.MaxValue;
            }

            float angl = 0;

            if (float.IsNaN(Radius))
            {
                return float.MaxValue;
            }
            else
            {

                float bAngl = (angl * Mathf.Deg2Rad);
                float maxSpeedBAngle = Mathf.Sqrt(Radius * (gravity) * ((Mathf.Tan(bAngl) + mu) / (1 - mu * Mathf.Tan(bAngl))));

                if (float.IsNaN(maxSpeedBAngle))
                {
                    maxSpeedBAngle = float.MaxValue;
                }

                return Mathf.Min(maxSpeedHill, maxSpeedBAngle);
            }
        }
        else
        {
            return float.MaxValue;
        }
    }

    /// <summary>
    /// Throttle request from the speed target. The target is the pit speed (maxSpeedPit during the
    /// override or the stop) or the cached corner limit times the DAC factor, capped by
    /// speedOverride and by cop rules. With a 2 margin: target 30 at speed 20 gives full throttle
    /// (30 &gt; 22); target 21 at speed 20 gives 0 (20 &gt; 19).
    /// </summary>
    private float GetAccel()
    {
        float targetA = 0.0f;
        if (navigateToWaypoints.onPits)
        {
            int waypointMax = navigateToWaypoints.currentWaypointPit;

            if (navigateToWaypoints.currentWaypointPit + 1 < IRDSWPManager.waypointsPits.Count)
            {
                targetA = GetMaxSpeed(navigateToWaypoints.currentWaypointPit + 1, IRDSWPManager.radiusPit[navigateToWaypoints.currentWaypointPit + 1], ref IRDSWPManager.waypointsPits) / 1.1f;
            }
            else
            {
                // At the end of the pit list the target is taken from pit waypoint 1.
                waypointMax = 1;
                targetA = GetMaxSpeed(waypointMax, IRDSWPManager.radiusPit[waypointMax], ref IRDSWPManager.waypointsPits) / 1.1f;
            }

            if (overrideMaxSpeed)
            {
                targetA = maxSpeedPit;
            }

            if (isPitting)
            {
                targetA = maxSpeedPit;
            }
        }
        else
        {
            targetA = maxSpeed[navigateToWaypoints.currentWaypointS] * CorneringSpeedFactorDAC;
            // A cache entry of 0 or less is filled here without banking; GetBrake fills entries
            // with banking.
            if (targetA <= 0)
            {
                targetA = (maxSpeed[navigateToWaypoints.currentWaypointS] = GetMaxSpeed(navigateToWaypoints.currentWaypointS, navigateToWaypoints.radius[navigateToWaypoints.currentWaypointS], ref navigateToWaypoints.waypoints));
            }
        }

        if (speedOverride > 0 && speedOverride < targetA)
        {
            targetA = speedOverride;
        }
        // The two margins are computed before the cop caps below, so those caps only change the
        // comparisons, not the margins.
        float Apos = Mathf.Clamp(carInputs.GetCarSpeed() + FullAccelMaring, 0, float.MaxValue);
        float Aneg = Mathf.Clamp(targetA - FullAccelMaring, 0, float.MaxValue);
        if (copMode && copPatrolMode && targetA > copPatrolSpeed)
        {
            targetA = copPatrolSpeed;
        }
        else if (copMode && !onTrack && copTrail.Count > 1)
        {
            // A cop chasing off-track aims at 1.2 times the trail speed, never below 10.
            targetA = (copTrail[1].speed > 10) ? copTrail[1].speed * 1.2f : 10;
        }

        if (targetA > Apos)
        {
            return Mathf.Clamp01(targetA - Apos + UnityEngine.Random.Range(0, humanError));
        }
        else if (carInputs.GetCarSpeed() > Aneg && targetA != 0)
        {
            return 0;
        }
        else if (targetA == 0)
        {
            return 0;
        }
        else {
            // Proportional lift when speed is within the margin band, with symmetric noise.
            return Mathf.Clamp01(1 - (targetA / carInputs.GetCarSpeed()) + UnityEngine.Random.Range(-humanError, humanError));
        }
    }

    /// <summary>
    /// Brake request. If the car is over the next waypoint's limit it brakes in proportion to the
    /// excess. Otherwise it looks ahead through waypoints until the stopping distance is covered,
    /// and brakes for the first limit it cannot reach in time. It may also scale throttle down, so
    /// it must run after throttle is set. The pit lane uses pit waypoints and the slow zone around
    /// the box.
    /// </summary>
    private float GetBrake()
    {
        // A zero speed is set to 1 so the ratios below never divide by zero.
        if (carInputs.GetCarSpeed() == 0)
        {
            carInputs.SetCarSpeed(1);
        }
        float targetB = 0;

        // Restarts the look-ahead pointer at the car's current waypoint on every call.
        navigateToWaypoints.currentWaypointB = navigateToWaypoints.currentWaypointS;

        if (navigateToWaypoints.currentWaypointB >= navigateToWaypoints.waypoints.Count)
        {
            navigateToWaypoints.currentWaypointB = 0;
        }

        if (copMode && !onTrack && copTrail.Count > 1)
        {
            targetB = (copTrail[1].speed > 10) ? copTrail[1].speed * 1.2f : 10;
        }

        if (navigateToWaypoints.onPits)
        {
            int waypointMax = navigateToWaypoints.currentWaypointPit;

            if (navigateToWaypoints.currentWaypointPit + 1 < IRDSWPManager.waypointsPits.Count)
            {
                targetB = GetMaxSpeed(navigateToWaypoints.currentWaypointPit + 1, IRDSWPManager.radiusPit[navigateToWaypoints.currentWaypointPit + 1], ref IRDSWPManager.waypointsPits) / 1.1f;
            }
            else
            {
                waypointMax = 1;
                targetB = GetMaxSpeed(waypointMax, IRDSWPManager.radiusPit[waypointMax], ref IRDSWPManager.waypointsPits) / 1.1f;
            }

            if (overrideMaxSpeed)
            {
                if (targetB > maxSpeedPit)
                {
                    targetB = maxSpeedPit;
                }
            }

            if (isPitting)
            {
                targetB = maxSpeedPit;
            }

            if (!driveThroughPits)
            {
                if ((navigateToWaypoints.currentWaypointPit + IRDSWPManager.pitStopSector >= myPit) &&
                    (navigateToWaypoints.currentWaypointPit <= myPit))
                {
                    // Slow zone before the box: half the pit target, and at most 8.
                    targetB = Mathf.Min(8, targetB / 2);
                }
            }
            if (carInputs.GetCarSpeed() > targetB)
            {
                // Over the pit target, brake by twice the share of excess speed: 20 against 15
                // gives (1 − 0.75) × 2 = 0.5.
                return (1 - (targetB / carInputs.GetCarSpeed())) * 2;
            }

            Vector3 targetBrake = center.transform.InverseTransformPoint(IRDSWPManager.waypointsPits[waypointMax].position);
            float waypointDistance = targetBrake.z;
            // Stopping distance v²/(2c) times aggressiveness plus 0.9 × speed. With v 30, c 9 and
            // 1.2: 50 × 1.2 + 27 = 87.
            float cBrakeDistance = ((currentSpeedSqr / (2 * c)) * AggressivenessOnBrake) + (0.9f * GetCarSpeed());

            // Upper limit on the brake value: with external physics 1, otherwise the ratio of c to
            // tireBrakeForce.
            float maxBrake = isExternalCarPhysics ? 1 : (tireBrakeForce < c) ? c / tireBrakeForce : 1f / (tireBrakeForce / c);

            if (targetB == 0)
            {
                return Mathf.Clamp(1, 0, maxBrake);
            }

            if (carInputs.GetCarSpeed() > targetB)
            {
                return Mathf.Clamp(Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - targetB) / 2) * cBrakeDistance / waypointDistance), 0, maxBrake);
            }
            else if (carInputs.GetCarSpeed() >= targetB)
            {
                float tmpBrake = Mathf.Clamp(Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - maxSpeed[waypointMax]) / 2)), 0, maxBrake + 0.1f);
                throttle *= 1 - tmpBrake;
                return tmpBrake;
            }
            else
            {
                int count = 0;

                // Walks forward through pit waypoints until one lies beyond the stopping distance,
                // at most the list length.
                while (waypointDistance < cBrakeDistance && count < IRDSWPManager.waypointsPits.Count)
                {
                    count++;
                    waypointMax++;
                    if (waypointMax >= IRDSWPManager.waypointsPits.Count)
                    {
                        waypointMax = IRDSWPManager.waypointsPits.Count - 1;
                    }

                    if (!driveThroughPits && (waypointMax + IRDSWPManager.pitStopSector >= myPit) && (waypointMax < myPit + IRDSWPManager.pitStopSector))
                    {
                        targetB = Mathf.Min(8, IRDSWPManager.pitMaxSpeed / 2);
                    }
                    else if (overrideMaxSpeed)
                    {
                        targetB = IRDSWPManager.pitMaxSpeed;
                    }
                    else {
                        targetB = GetMaxSpeed(waypointMax, IRDSWPManager.radiusPit[waypointMax], ref IRDSWPManager.waypointsPits) / 1.1f;
                    }

                    Vector3 targetx = center.transform.InverseTransformPoint(IRDSWPManager.waypointsPits[waypointMax].position);
                    waypointDistance = targetx.z;

                    if (carInputs.GetCarSpeed() >= targetB)
                    {
                        float targetSpeedSqr = (targetB * targetB);
                        // Distance to slow from v to the target with deceleration c + d·v²: ln((c
                        // + d·v²)/(c + d·vt²)) / (2d). With c 9, d 0.002, v 30 and vt 15:
                        // ln(10.8/9.45)/0.004 ≈ 33.4, times 1.2 plus 27 gives 67.1.
                        float tBrakeDistance = ((AggressivenessOnBrake * (-Mathf.Log((c + targetSpeedSqr * d) / (c + currentSpeedSqr * d)) / (2 * d)))) + (GetCarSpeed() * 0.9f);

                        if (tBrakeDistance >= waypointDistance)
                        {
                            float tmpBrakef = Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - targetB) / 2) * tBrakeDistance / waypointDistance);
                            throttle = Mathf.Clamp01(throttle * (1 - tmpBrakef));
                            return Mathf.Clamp(tmpBrakef, 0, maxBrake);
                        }
                    }
                }
            }
        }
        else {
            targetB = maxSpeed[navigateToWaypoints.currentWaypointS];

            // Track branch: the next waypoint's cached limit, wrapping to waypoint 1 at the end of
            // the list.
            if (navigateToWaypoints.currentWaypointS + 1 < navigateToWaypoints.waypoints.Count)
            {
                navigateToWaypoints.currentWaypointB = navigateToWaypoints.currentWaypointS + 1;
                targetB = maxSpeed[navigateToWaypoints.currentWaypointS + 1];
            }
            else
            {
                navigateToWaypoints.currentWaypointB = 1;
                targetB = maxSpeed[1];
            }

            maxSpeed[navigateToWaypoints.currentWaypointB] = targetB;

            if (targetB <= 0)
            {
                targetB = (maxSpeed[navigateToWaypoints.currentWaypointS] = GetMaxSpeed(navigateToWaypoints.currentWaypointS, navigateToWaypoints.radius[navigateToWaypoints.currentWaypointS], ref navigateToWaypoints.waypoints, ref navigateToWaypoints.bankedAngle));
            }

            // Same simple stopping distance as in the pits; it bounds how far ahead the search
            // looks.
            float BrakeDistance = ((currentSpeedSqr / (2 * c)) * AggressivenessOnBrake) + (0.9f * GetCarSpeed());

            if (speedOverride > 0 && speedOverride < targetB)
            {
                targetB = speedOverride;
            }

            float maxBrake = isExternalCarPhysics ? 1 : (tireBrakeForce < c) ? c / tireBrakeForce : 1f / (tireBrakeForce / c);

            Vector3 targetBrake = center.transform.InverseTransformPoint(navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypointB].position);
            float waypointDistance = targetBrake.z;

            if (carInputs.GetCarSpeed() >= targetB)
            {
                // Brake in proportion to half the excess over the next waypoint's limit: 30
                // against 28 gives 1.0, and 30 against 29.5 gives 0.25. Throttle is reduced by the
                // same share.
                float tmpBrake = Mathf.Clamp(Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() -
                        maxSpeed[navigateToWaypoints.currentWaypointB]) / 2)), 0, maxBrake + 0.1f);
                throttle *= 1 - tmpBrake;

                return tmpBrake;
            }

            int count = 0;
            int kCount = 0;
            // Searches ahead in steps of 5 waypoints, wrapping, for at most one list length of
            // steps, while the checked point is still inside the stopping distance.
            while (waypointDistance < BrakeDistance && count < navigateToWaypoints.waypoints.Count)
            {
                count++;
                navigateToWaypoints.currentWaypointB += 5;
                if (navigateToWaypoints.currentWaypointB >= navigateToWaypoints.waypoints.Count)
                {
                    navigateToWaypoints.currentWaypointB -= navigateToWaypoints.waypoints.Count;
                }

                targetB = maxSpeed[navigateToWaypoints.currentWaypointB];

                if (targetB <= 0)
                {
                    targetB = maxSpeed[navigateToWaypoints.currentWaypointB] = GetMaxSpeed(navigateToWaypoints.currentWaypointB, navigateToWaypoints.radius[navigateToWaypoints.currentWaypointB], ref navigateToWaypoints.waypoints, ref navigateToWaypoints.bankedAngle);
                }

                if (speedOverride > 0 && speedOverride < targetB)
                {
                    targetB = speedOverride;
                }

                // When heading for the pits past the entrance, the search switches to successive
                // pit waypoints. When it runs out of them it returns the previous brake value
                // unchanged.
                if (carInputs.GetGoPits() && navigateToWaypoints.currentWaypointB > IRDSWPManager.pitEntrance)
                {
                    if (kCount < IRDSWPManager.waypointsPits.Count)
                    {
                        targetB = GetMaxSpeed(kCount, IRDSWPManager.radiusPit[kCount], ref IRDSWPManager.waypointsPits) / 1.1f;
                        waypointDistance = center.transform.InverseTransformPoint(IRDSWPManager.waypointsPits[kCount].position).z;
                    }
                    else {
                        return brake;
                    }
                    kCount++;
                }
                else if (navigateToWaypoints.currentWaypointS > navigateToWaypoints.currentWaypointB)
                {
                    waypointDistance = IRDSWPManager.SegmentDistanceFromStart[navigateToWaypoints.waypoints.Count - 1] - IRDSWPManager.SegmentDistanceFromStart[navigateToWaypoints.currentWaypointS] + IRDSWPManager.SegmentDistanceFromStart[navigateToWaypoints.currentWaypointB];
                }
                else {
                    waypointDistance = IRDSWPManager.SegmentDistanceFromStart[navigateToWaypoints.currentWaypointB] - IRDSWPManager.SegmentDistanceFromStart[navigateToWaypoints.currentWaypointS];
                }
                if (carInputs.GetCarSpeed() >= targetB)
                {
                    float targetSpeedSqr = (targetB * targetB);
                    // Drag-aware stopping distance to the checked limit. If it reaches the point,
                    // brake in proportion to the excess times how far the distance overshoots, and
                    // scale throttle down by the same share.
                    float tBrakeDistance = ((AggressivenessOnBrake * (-Mathf.Log((c + targetSpeedSqr * d) / (c + currentSpeedSqr * d)) / (2 * d)))) + (GetCarSpeed() * 0.9f);

                    if (tBrakeDistance >= waypointDistance)
                    {
                        float tmpBrakef = Mathf.Clamp01(Mathf.Abs((carInputs.GetCarSpeed() - targetB) / 2) * tBrakeDistance / waypointDistance);
                        throttle = Mathf.Clamp01(throttle * (1 - tmpBrakef));
                        return Mathf.Clamp(tmpBrakef, 0, maxBrake);
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Single-point form: the target is used as both ends of the segment, so the lookahead slide
    /// has no effect.
    /// </summary>
    private float getSteer(Vector3 targetPoint, int[] o, bool useOvertakes)
    {
        return getSteer(targetPoint, targetPoint, o, useOvertakes, false);
    }

    /// <summary>
    /// Set each step by VerifyOnTrack: false once the car crosses either track edge marker.
    /// </summary>
    private bool onTrack = true;

    /// <summary>
    /// Steering from the target in front-wheel space: x divided by the distance, which is the sine
    /// of the angle to the target, damped for light cars. With a mass of 1000 the factor is Lerp(1,
    /// 1.5, 0.0825) ≈ 1.04, so a target at (3, 20) gives 3 / (20.2 × 1.04) ≈ 0.14. Tyre slip above
    /// 0.3 raises it by half.
    /// </summary>
    private float getSteer(Vector3 targetPoint, Vector3 previousT, int[] o, bool useOvertakes, bool onPits)
    {
        Vector2 targetP = getTargetPoint(targetPoint, previousT, o, useOvertakes, onPits);
        float v = targetP.x;
        float steer = v / (targetP.magnitude * Mathf.Lerp(1, Mathf.Clamp(1500 / mass, 0.7f, 2), (LOOKAHEAD_FACTOR / 4)));

        if (tireSlipRatio)
        {
            steer *= 1.5f;
        }

        return steer;
    }

    /// <summary>
    /// Builds the point to steer at. It slides between the previous and current waypoint by the
    /// lookahead, shifts it sideways along the waypoint's right by the weighted sum of the offset
    /// filters, and returns it in front-wheel local space (x sideways, y ahead) with height
    /// flattened to the wheels.
    /// </summary>
    private Vector2 getTargetPoint(Vector3 Point, Vector3 prev, int[] o, bool useOvertakes, bool onPits)
    {
        float toff = 0;

        if (navigateToWaypoints.onPits)
        {
            int prevx = Mathf.Clamp(navigateToWaypoints.currentWaypointPit - 1, 0, IRDSWPManager.waypointsPits.Count - 1);
            if (onPits)
            {
                // Near the box the lookahead is cut to a third and kept between half and three
                // times the car length, so the car turns in tightly.
                float tmpLA = lookAheadDistance / 3;
                tmpLA = Mathf.Clamp(tmpLA, carDepth / 2, carDepth * 3);
                Point = Vector3.Lerp(prev, Point, 1 - Math.Abs(tmpLA + navigateToWaypoints.RelativeWaypointPosition.z) / IRDSWPManager.waypointsPits[prevx].InverseTransformPoint(IRDSWPManager.waypointsPits[navigateToWaypoints.currentWaypointPit].position).z);
            }
            else
            {
                Point = Vector3.Lerp(prev, Point, 1 - Math.Abs(lookAheadDistance + navigateToWaypoints.RelativeWaypointPosition.z) / IRDSWPManager.waypointsPits[prevx].InverseTransformPoint(IRDSWPManager.waypointsPits[navigateToWaypoints.currentWaypointPit].position).z);
            }

            if (useOvertakes)
            {
                toff = (overtakeOffsetX * overtakeFactor) + (sideCollisionOffsetX * collisionSideFactor) + (trackLimitOffsetX * sideAvoidingFactor);
            }
            Point += IRDSWPManager.waypointsPits[navigateToWaypoints.currentWaypointPit].transform.right * toff;
        }
        else
        {
            // Fraction along the segment: with a 20 m segment, lookahead 12 and a relative z of
            // −15, 1 − |12 − 15| / 20 = 0.85 of the way to the waypoint. Lerp clamps it to [0, 1].
            Point = Vector3.Lerp(prev, Point, 1 - Math.Abs(lookAheadDistance + navigateToWaypoints.RelativeWaypointPosition.z) / (IRDSWPManager.SegmentDistanceFromStart[navigateToWaypoints.currentWaypoint] - IRDSWPManager.SegmentDistanceFromStart[((navigateToWaypoints.currentWaypoint - 1 >= 0) ? navigateToWaypoints.currentWaypoint - 1 : navigateToWaypoints.waypoints.Count - 1)]));
            if (useOvertakes)
            {
                // Each filter updates its stored offset as it runs, so they run every steering
                // step even when their weight is zero.
                toff = (opponentOvertake(o) * overtakeFactor) + (steerFilterSCollition(o[1]) * collisionSideFactor) + getSteerCorrection() + (steerSideFilter() * sideAvoidingFactor);
            }
            else
            {
                // Without overtakes (cop lock-on and trails) no offset is added, and the
                // return-to-line offset is cleared so it does not apply later.
                toff = 0;
                lineCorrectionOffsetX = 0;
            }
            Point += navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypoint].transform.right * toff;
        }

        Vector3 transPoint = wheelsCenter.transform.InverseTransformPoint(Point.x, wheelsCenter.transform.position.y, Point.z);

        float x = transPoint.x;
        float y = transPoint.z;

        // Leaves the helper at the steered point; other cars compare their helpers to judge side
        // collisions.
        currentWaypointTransform.position = wheelsCenter.transform.TransformPoint(new Vector3(x, transPoint.y, y));

        Vector2 vt = new Vector2(x, y);
        Debug.DrawLine(wheelsCenter.transform.position, wheelsCenter.transform.TransformPoint(new Vector3(vt.x, transPoint.y, vt.y)), Color.green);
        return vt;
    }

    /// <summary>
    /// Updates and returns lineCorrectionOffsetX, the sideways offset that holds the car where it
    /// is and eases it back onto the line. While airborne it is reset to the car's actual offset
    /// minus the other offsets. On track, once |x| is under 0.02 it snaps to 0; otherwise it moves
    /// by backToLineIncrement per step toward overtakeOffsetIncrementMin. Before the start it
    /// simply follows the car's offset.
    /// </summary>
    private float getSteerCorrection()
    {
        if (navigateToWaypoints.onPits)
        {
            return lineCorrectionOffsetX;
        }

        if (IRDSStatistics.canRace || rollingStart)
        {
            if (carInputs.allTiresOffGround)
            {
                lineCorrectionOffsetX = navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypointS].InverseTransformPoint(myTransform.position).x - overtakeOffsetX - sideCollisionOffsetX - trackLimitOffsetX;
            }

            if (onTrack && Mathf.Abs(lineCorrectionOffsetX / 2) < 0.01f)
            {
                lineCorrectionOffsetX = 0;
            }
            else if (lineCorrectionOffsetX > overtakeOffsetIncrementMin && (IRDSStatistics.canRace || rollingStart))
            {
                lineCorrectionOffsetX -= backToLineIncrement;
            }
            else if (lineCorrectionOffsetX < overtakeOffsetIncrementMin && (IRDSStatistics.canRace || rollingStart))
            {
                lineCorrectionOffsetX += backToLineIncrement;
            }
        }
        else
        {
            lineCorrectionOffsetX = navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypointS].InverseTransformPoint(myTransform.position).x;
        }

        // Off track with no correction, it aims back from the car's side, kept within half the
        // road width and divided by 1.5: with a road width of 12, at most 4 sideways.
        if (!onTrack && lineCorrectionOffsetX == 0 && !copMode)
        {
            lineCorrectionOffsetX = Mathf.Clamp(navigateToWaypoints.RelativeWaypointPositionSideways.x, -navigateToWaypoints.GetManager().roadWidth / 2, navigateToWaypoints.GetManager().roadWidth / 2) / 1.5f;
        }
        // Off track the other offsets are cleared so only the rejoin offset steers.
        if (!onTrack)
        {
            overtakeOffsetX = 0;
            sideCollisionOffsetX = 0;
            trackLimitOffsetX = 0;
        }
        return lineCorrectionOffsetX;
    }

    /// <summary>
    /// Lookahead distance from speed. With no obstacle in range: base + speed × factor × share of
    /// top speed (at least 0.1). With 10, 0.33, speed 30 and top 60: 10 + 9.9 × 0.5 = 14.95. With
    /// an obstacle in range the whole sum is scaled by the speed share, clamped at least to 1/(4 ×
    /// factor) limited to 0.1–0.5: (10 + 9.9) × 0.5 = 9.95.
    /// </summary>
    public float GetLookahead()
    {
        bool somebodyInRange = false;

        if (obstacleIsInRange != null && obstacleIsInRange.Length != 0)
        {
            for (int i = 0; i < obstacleIsInRange.Length; i++)
            {
                if (obstacleIsInRange[i])
                {
                    somebodyInRange = true;
                    break;
                }
            }
        }

        if (somebodyInRange)
        {
            return (LookAheadConst + (carInputs.GetCarSpeed() * LOOKAHEAD_FACTOR)) * Mathf.Clamp(carInputs.GetCarSpeed() / carInputs.GetTopSpeed(), Mathf.Clamp(1 / (LOOKAHEAD_FACTOR * 4), 0.1f, 0.5f), 1);
        }
        else
        {
            return LookAheadConst + ((carInputs.GetCarSpeed() * LOOKAHEAD_FACTOR) * Mathf.Clamp(carInputs.GetCarSpeed() / carInputs.GetTopSpeed(), 0.1f, 1));
        }
    }

    /// <summary>
    /// Raises the brake, and cuts throttle, to keep a safe gap to the car in o[0]. The gap needed
    /// is the drag-aware distance to slow to that car's speed, plus margins for large speed
    /// differences, the pit lane and obstacles. A cop behind a fleeing car brakes hard to block it.
    /// A cop and a fleeing car never brake for each other, and the incoming brake is returned when
    /// no rule applies.
    /// </summary>
    private float collisionPreventBrakeFilter(float brake, int[] o)
    {
        if (opponentsQty != 0)
        {
            // A cop in front of its fleeing target brakes fully for one step when faster than it,
            // or when opponentOvertake asked for it. The flags are then cleared.
            if (o[2] != -1 && copMode && !OpponentsVar[o[2]].copMode && copTargetBehind && GetCarSpeed() > oppSpeed[o[2]] && onTrack || copHitBrakes)
            {
                throttle = 0;
                copTargetBehind = false;
                copHitBrakes = false;
                unstuckTimer = 0;
                return 1.0f;
            }
            else
            {
                copTargetBehind = false;
            }

            if (o[0] != -1)
            {
                // Cop and non-cop cars do not brake for each other, so chases end in contact.
                if ((copMode && waypointscharged.copModeActive && !OpponentsVar[o[0]].copMode) || (!copMode && waypointscharged.copModeActive && OpponentsVar[o[0]].copMode))
                {
                    return brake;
                }
            }

            if (o[0] != -1)
            {
                if (!waypointscharged.copModeActive || OpponentsVar[o[0]].copMode || !copMode)
                {
                    float cBrakeDistance;
                    float opponentSpeedSqr = OpponentsVar[o[0]].currentSpeedSqr;
                    float opponentSpeed = OpponentsVar[o[0]].carInputs.GetCarSpeed();

                    if (navigateToWaypoints.onPits && overrideMaxSpeed)
                    {
                        // In the pit lane under the speed cap, the car ahead's speed squared is
                        // divided by 3 to keep a longer gap.
                        opponentSpeedSqr /= 3;
                        cBrakeDistance = (-Mathf.Log((c + opponentSpeedSqr * d) / (c + currentSpeedSqr * d)) / (2 * d));
                    }
                    else
                    {
                        cBrakeDistance = (-Mathf.Log((c + opponentSpeedSqr * d) / (c + currentSpeedSqr * d)) / (2 * d));
                    }

                    cBrakeDistance += LENGTH_MARGIN;

                    // Adds speed × min(speed/80, 1) when closing more than 10 faster, or when the
                    // car ahead is under 10 and this car is moving. At 40 that is 20 more.
                    if (GetCarSpeed() - opponentSpeed > LOOKAHEAD_CONST || (opponentSpeed < LOOKAHEAD_CONST && GetCarSpeed() > 1))
                    {
                        cBrakeDistance += (Mathf.Clamp01(GetCarSpeed() / 80) * GetCarSpeed());
                    }

                    if (navigateToWaypoints.onPits)
                    {
                        if (!OpponentsVar[o[0]].isPitting)
                        {
                            // Pit spacing: between one and three car lengths, longer when this car
                            // is much faster than the car ahead, skipped when that car is stopped
                            // in its box.
                            cBrakeDistance += Mathf.Lerp(carDepth * 3, carDepth, opponentSpeed / Mathf.Max(1, GetCarSpeed()) - Mathf.Clamp(2 / Mathf.Max(1, GetCarSpeed()), 0, 0.5f));
                        }
                    }

                    if (frontDistance[o[0]] > 5)
                    {
                        if (!OpponentsVar[o[0]].isExternalCarPhysics)
                        {
                            if (!OpponentsVar[o[0]].GetCarInputs().GetDrivetrain())
                            {
                                cBrakeDistance += GetCarSpeed() / (frontDistance[o[0]] / LOOKAHEAD_CONST);
                            }
                        }
                    }

                    if (cBrakeDistance >= frontDistance[o[0]])
                    {
                        float tmpBrake =  1 - (frontDistance[o[0]] / cBrakeDistance) + ((GetCarSpeed() / opponentSpeed == 0) ? 1 : opponentSpeed);

                        // A nearly stopped car ahead (under 5) at over 10 of speed doubles the
                        // brake.
                        if (OpponentsVar[o[0]].GetCarSpeed() < 5 && GetCarSpeed() > 10)
                        {
                            tmpBrake *= 2;
                        }

                        // Throttle is divided by the brake times 10, and the result never brakes
                        // less than the incoming brake or more than the brake limit.
                        throttle = Mathf.Clamp01(throttle * (1 / (tmpBrake * LOOKAHEAD_CONST)));
                        if (brake > tmpBrake) tmpBrake = brake;
                        float maxBrake = (tireBrakeForce < c) ? c / tireBrakeForce : 1f / (tireBrakeForce / c);
                        return Mathf.Clamp(tmpBrake, 0, maxBrake);
                    }
                }
            }
        }

        return brake;
    }

    /// <summary>
    /// Scans every opponent through checkOpponentState and reduces the results to three indexes.
    /// o[0] is the nearest car in the path ahead. o[1] is the car alongside at the smallest side
    /// distance. o[2] is the overtake candidate with the lowest score, where a car ahead scores its
    /// speed / (my speed + 1) × gap: 20 against 25 at 15 m gives 11.5. Obstacles score a hundredth
    /// so they are passed first, and blue-flag or cop targets behind score the reverse ratio.
    /// Obstacles in range are also listed, nearest first.
    /// </summary>
    private int[] GetOpponentsAvoidance()
    {
        int[] o = new int[3];
        o[0] = -1;
        o[1] = -1;
        o[2] = -1;
        float fD = 0;
        float minFront = float.MaxValue;
        float sideD = 0;
        float minSide = float.MaxValue;
        float overSpeed = 0;
        float minOSpeed = float.MaxValue;

        // Cops start each scan patrolling with no siren; checkOpponentState switches to pursuit
        // when a fleeing car is in range.
        if (copMode)
        {
            copPatrolMode = true;
        }
        else
        {
            copPatrolMode = false;
            carInputs.activatePoliceSiren = false;
        }
        if (opponentsQty != 0)
        {
            obstaclesInRange.Clear();
            for (int i = 0; i < OpponentsVar.Count; i++)
            {

                checkOpponentState(i);

                // Both cars in the pit lane: a plain local-space check replaces the along-track
                // one, flagging cars within 60° ahead or close, within side clearance and up to
                // 100 ahead.
                if (waypointscharged.pitsActive && navigateToWaypoints.onPits && OpponentsVar[i].navigateToWaypoints.onPits)
                {
                    Vector3 vt = center.transform.InverseTransformPoint(OpponentsVar[i].GetCenter().position);
                    float yAngles = Mathf.Abs(Mathf.Atan2(vt.x, vt.z) * Mathf.Rad2Deg);
                    frontDistance[i] = vt.z;

                    float sideClearance = carWidth / 2 + OpponentsVar[i].carWidth / 2 + 1;
                    if ((yAngles < 60.0f && Mathf.Abs(vt.x) < sideClearance) || frontDistance[i] < carDepth + LOOKAHEAD_CONST)
                    {
                        if (frontDistance[i] > 0 && frontDistance[i] < 100 && Mathf.Abs(vt.x) < sideClearance)
                        {
                            opponentInFront[i] = true;
                            opponentColl[i] = true;
                            unstuckTimer = 0;
                        }
                        else
                        {
                            opponentInFront[i] = false;
                            opponentColl[i] = false;
                        }
                    }
                    else
                    {
                        opponentInFront[i] = false;
                        opponentColl[i] = false;
                    }
                }
                else if (navigateToWaypoints.currentWaypointPit > 0 && carInputs.GetGoPits())
                {
                    opponentInFront[i] = false;
                }

                if (opponentInFront[i])
                {
                    if (opponentColl[i] && !OpponentsVar[i].hitObject)
                    {
                        fD = frontDistance[i];
                        if (fD < minFront)
                        {
                            minFront = fD;
                            o[0] = i;
                        }
                    }
                }

                if ((opponentInRight[i] || opponentInLeft[i]) && !OpponentsVar[i].hitObject)
                {
                    sideD = Mathf.Abs(catchdist[i]);
                    if (sideD < minSide)
                    {
                        minSide = sideD;
                        o[1] = i;
                    }
                }

                bool isObstacle = !OpponentsVar[i].carInputs.GetDrivetrain() && !OpponentsVar[i].isExternalCarPhysics;

                if (opponentInFront[i] && overTakeOP[i])
                {
                    if (!yellowFlag || isObstacle)
                    {
                        // A zero opponent speed becomes 0.001 so the score stays positive and a
                        // stopped car ranks as the easiest pass.
                        overSpeed = ((oppSpeed[i] == 0) ? 0.001f : oppSpeed[i]) / ((carInputs.GetCarSpeed()) + 1) * frontDistance[i];
                        if (isObstacle)
                        {
                            overSpeed = overSpeed / 100;
                        }
                        if (overSpeed < minOSpeed)
                        {
                            minOSpeed = overSpeed;
                            o[2] = i;
                            opponentToOvertake = true;
                        }
                    }
                }

                if (isObstacle && obstacleIsInRange[i] && !OpponentsVar[i].hitObject)
                {
                    obstacle1.obstacleIndex = i;
                    obstacle1.car = OpponentsVar[i];
                    obstacle1.distanceWeight = frontDistance[i];
                    obstacle1.sideWeight = OpponentsVar[i].navigateToWaypoints.RelativeWaypointPositionSideways.x;
                    if (opponentInFront[i])
                    {
                        obstacle1.freeSpaceOnLeft = true;
                        obstacle1.freeSpaceOnRight = true;
                    }
                    else
                    {
                        obstacle1.freeSpaceOnLeft = false;
                        obstacle1.freeSpaceOnRight = false;
                    }
                    obstaclesInRange.Add(obstacle1);
                }

                if (blueFlag || (copMode && !OpponentsVar[i].copMode))
                {
                    if (!opponentInFront[i])
                    {
                        if (overTakeOP[i])
                        {
                            // Only lapping cars (or cops chasing) are made to move aside for, with
                            // the score inverted so the faster, closer car ranks first.
                            if (Lap < OpponentsVar[i].Lap || copMode)
                            {
                                overSpeed = (carInputs.GetCarSpeed() + 1) / ((oppSpeed[i] == 0) ? 0.001f : oppSpeed[i]) * frontDistance[i];

                                if (overSpeed < minOSpeed)
                                {
                                    minOSpeed = overSpeed;
                                    o[2] = i;
                                    opponentToOvertake = true;
                                    if (copMode && onTrack)
                                    {
                                        copTargetBehind = true;
                                    }
                                    else
                                    {
                                        copTargetBehind = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Nearest obstacle first, which the gap search in opponentOvertake relies on.
            obstaclesInRange.Sort(compareOppPosition);
        }

        return o;
    }

    /// <summary>
    /// Sorts obstacles by distanceWeight, the gap ahead, in ascending order.
    /// </summary>
    private int compareOppPosition(IRDSobstaclesInRange x, IRDSobstaclesInRange y)
    {
        return x.distanceWeight.CompareTo(y.distanceWeight);
    }

    /// <summary>
    /// Updates every per-opponent array for opponent i. It measures the gap, skips cars out of
    /// range, decides whether this car is closing in (in front and to pass), whether the car is in
    /// the steered path (in front and colliding), or alongside on one side. It also sets the
    /// matching sound flags. The arrays must be sized for i before the call.
    /// </summary>
    private void checkOpponentState(int i)
    {
        if (OpponentsVar.Count != 0)
        {
            opponentColl[i] = false;
            opponentInLeft[i] = false;
            opponentInRight[i] = false;
            opponentInFront[i] = false;
            if (!isExternalCarPhysics)
            {
                carInputs.soundController.avoidingLeft = false;
                carInputs.soundController.avoidingRight = false;
                carInputs.soundController.avoiding = false;
                carInputs.soundController.overtaking = false;
                carInputs.soundController.overtakingLeft = false;
                carInputs.soundController.overtakingRight = false;
            }

            bool isObstacle = !OpponentsVar[i].carInputs.GetDrivetrain() && !OpponentsVar[i].isExternalCarPhysics;
            // Seconds since this opponent last triggered a close encounter; flags only clear after
            // 2.
            float otime = (Time.time - lastOvertakeTime[i]);

            if (otime > 2 && !isObstacle)
            {
                overTakeOP[i] = false;
            }
            else
            {
                overTakeOP[i] = false;
            }
            if (OpponentsVar[i].GetCenter() == null)
            {
                return;
            }
            // The opponent's centre in this car's centre space. magn is its distance, signed
            // negative when behind.
            Vector3 v = center.transform.InverseTransformPoint(OpponentsVar[i].GetCenter().position);
            float magn = v.magnitude * Mathf.Sign(v.z);
            // Along-track gap from the two cars' myDistance. A direct difference is compared with
            // one that adds the lap length, and one is kept, negated when it is the second.
            if (navigateToWaypoints.currentWaypointS < OpponentsVar[i].navigateToWaypoints.currentWaypointS)
            {
                float d1 = -OpponentsVar[i].myDistance + myDistance;
                float d2 = -myDistance + (IRDSWPManager.SegmentDistanceFromStart[navigateToWaypoints.waypoints.Count - 1] + OpponentsVar[i].myDistance);
                if (d2 < d1)
                {
                    frontDistance[i] = -d2;
                }
                else
                {
                    frontDistance[i] = d1;
                }
            }
            else {
                float d1 = IRDSWPManager.SegmentDistanceFromStart[navigateToWaypoints.waypoints.Count - 1] + myDistance - OpponentsVar[i].myDistance;
                float d2 = -myDistance + OpponentsVar[i].myDistance;
                if (d2 < d1)
                {
                    frontDistance[i] = -d2;
                }
                else
                {
                    frontDistance[i] = d1;
                }
            }

            // On different tracks, or when this car is off track, along-track distances do not
            // compare, so the straight-line signed distance is used instead.
            if (navigateToWaypoints.currentTrack != OpponentsVar[i].navigateToWaypoints.currentTrack || !onTrack)
            {
                frontDistance[i] = magn;
            }

            if (magn > frontCollDist || magn < -backCollDist)
            {
                return;
            }
            // Obstacles behind by more than half this car are ignored; other cars count up to
            // backCollDist behind.
            if (frontDistance[i] > (isObstacle ? -carDepth / 2 : -backCollDist) && frontDistance[i] < frontCollDist)
            {
                if (copMode && !OpponentsVar[i].copMode)
                {
                    copPatrolMode = false;
                    carInputs.activatePoliceSiren = true;
                }
                if (isObstacle && !OpponentsVar[i].hitObject)
                {
                    obstacleIsInRange[i] = true;
                }
                float halfDepth = OpponentsVar[i].carDepth / 2 + carDepth / 2;

                Vector3 desiredTargetS = v.normalized;
                sidedist[i] = v.x;
                oppSpeed[i] = OpponentsVar[i].carInputs.GetCarSpeed();
                frontDistance[i] -= halfDepth;
                getOpponentWidth(i);
                float combinedWidths = carWidth / 2 + width[i] / 2;
                // Closing speed over the opponent plus the margin, at least 1.5. Me 30, opponent
                // 20 and margin 1 give 9; the braking range is (900 − 400)/(2c) + 2 × 9, so 45.8
                // with c 9, and the near range is 2 × 9 = 18.
                float cBraking = Mathf.Clamp(carInputs.GetCarSpeed() - (oppSpeed[i] + overtakeSpeedDiference), 1.5f, float.MaxValue);
                float ovBrakindDistance = (currentSpeedSqr - (oppSpeed[i] * oppSpeed[i])) / (2 * c) + (LENGTH_MARGIN * cBraking);
                float brakingRange = ovBrakindDistance * Mathf.Clamp01(cBraking);
                float nearRange = (GetCarSpeed() < 5) ? 20 : LENGTH_MARGIN * Mathf.Max(1.5f, cBraking);
                float opSpeed = (oppSpeed[i] < 2) ? 0: oppSpeed[i] + overtakeSpeedDiference;
                bool opCondition = oppSpeed[i] <= ((OpponentsVar[i].navigateToWaypoints.onPits)?1:maxSpeed[OpponentsVar[i].navigateToWaypoints.currentWaypointS]);
                bool closingIn = false;
                if (frontDistance[i] > 0)
                {
                    if (frontDistance[i] < brakingRange || (frontDistance[i] < nearRange))
                    {
                        if (opSpeed <= carInputs.GetCarSpeed() || (carInputs.inputTorque < 0.9f && GetMaxSpeed() > GetCarSpeed()) || opCondition)
                        {
                            // Overtake flags are held back for the first 10 s of lap 1 unless the
                            // opponent is a player or an obstacle, so the field settles first.
                            if (Time.time - startTime > LOOKAHEAD_CONST || Lap > 1 || OpponentsVar[i].carInputs.carPilot || isObstacle)
                            {
                                overTakeOP[i] = true;
                                if (!isExternalCarPhysics)
                                {
                                    carInputs.soundController.overtaking = true;
                                }
                            }
                            opponentInFront[i] = true;
                            lastOvertakeTime[i] = Time.time;
                            catchdist[i] = sidedist[i];
                            closingIn = true;
                        }
                    }
                }

                if (!closingIn)
                {
                    if (otime > 2)
                    {
                        overTakeOP[i] = false;
                        if (!isExternalCarPhysics)
                        {
                            carInputs.soundController.overtaking = false;
                        }
                    }
                    opponentInFront[i] = false;
                }

                // Ahead by more than half a car: check whether the opponent lies in the path after
                // rotating it by the current steering angle. Steering 0.5 with a 30° lock rotates
                // it by −15°.
                if (frontDistance[i] >= -carDepth / 2)
                {
                    opponentInFront[i] = true;
                    Vector3 tmpPos = RotateAroundPoint(v, Vector3.zero, Quaternion.Euler(0, -steering * (maxSteerLock), 0));
                    bool oppInFront = Mathf.Abs(tmpPos.x) < combinedWidths;
                    if (desiredTargetS.z > 0 && oppInFront)
                    {
                        if (oppInFront)
                        {
                            // A car in the path uses its straight-line distance, which is more
                            // exact at close range.
                            frontDistance[i] = magn - halfDepth;
                        }

                        opponentColl[i] = true;
                        float tmpVal = LENGTH_MARGIN * 3;
                        // Within three length margins, the car in the path is also flagged to
                        // pass.
                        if (frontDistance[i] < tmpVal)
                        {
                            if (!isExternalCarPhysics)
                            {
                                carInputs.soundController.overtaking = true;
                            }
                            overTakeOP[i] = true;
                            lastOvertakeTime[i] = Time.time;
                        }
                    }
                    else {
                        opponentColl[i] = false;
                        if (otime > 2)
                        {
                            if (isObstacle)
                            {
                                overTakeOP[i] = false;
                            }
                        }
                    }
                }
                else if (frontDistance[i] < -halfDepth * 2)
                {
                    opponentColl[i] = false;
                    overTakeOP[i] = true;
                    opponentInFront[i] = false;
                }
                else {
                    overTakeOP[i] = true;
                    catchdist[i] = sidedist[i];
                    sidedist[i] = desiredTargetS.x;
                    if (sidedist[i] < 0)
                    {
                        if (!isExternalCarPhysics)
                        {
                            carInputs.soundController.avoidingRight = true;
                            carInputs.soundController.avoiding = true;
                        }
                        opponentInLeft[i] = true;
                        opponentInRight[i] = false;
                    }
                    else if (sidedist[i] > 0)
                    {
                        if (!isExternalCarPhysics)
                        {
                            carInputs.soundController.avoidingLeft = true;
                            carInputs.soundController.avoiding = true;
                        }
                        opponentInLeft[i] = false;
                        opponentInRight[i] = true;
                    }
                }
            }
            else {
                opponentColl[i] = false;
                opponentInLeft[i] = false;
                opponentInRight[i] = false;
                opponentInFront[i] = false;
                if (otime > 2)
                {
                    if (!isExternalCarPhysics)
                    {
                        carInputs.soundController.overtaking = false;
                    }
                    overTakeOP[i] = false;
                }
            }
        }
    }

    /// <summary>
    /// Rotates point about pivot by angle.
    /// </summary>
    private Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
    {
        Vector3 dir = point - pivot;
        dir = angle * dir;
        point = dir + pivot;
        return point;
    }

    /// <summary>
    /// Updates sideCollisionOffsetX for the car alongside, o. It moves away by one increment per
    /// step while that car is within SIDE_MARGIN, but only when both track edges leave clearance on
    /// each side. A cop instead moves toward a fleeing car by the increment times
    /// copAgressivenessMultiplier. With no one alongside it steps back to 0 by backToLineIncrement,
    /// snapping to 0 within one increment. The result stays within the track clamp.
    /// </summary>
    private float steerFilterSCollition(int o)
    {
        if (opponentsQty != 0)
        {
            float lWO = navigateToWaypoints.relativeLWPosition.x;
            float rWO = navigateToWaypoints.relativeRWPosition.x;
            float sideMar = sideMargin + (carWidth / 2);
            bool avoiding = false;
            if (o != -1)
            {
                if (IRDSStatistics.canRace || rollingStart)
                {
                    if (lWO > sideMar && rWO < -sideMar && navigateToWaypoints.RelativeWaypointPositionLeftOnCar.x > sideMar && navigateToWaypoints.RelativeWaypointPositionRightOnCar.x < -sideMar)
                    {
                        float combinedWidths = carWidth / 2 + width[o] / 2;
                        catchdist[o] = Mathf.Clamp(Mathf.Abs(catchdist[o]) - combinedWidths, 0, float.MaxValue);
                        // Squared distance between the two cars' aim points, less the half widths.
                        // It is compared with SIDE_MARGIN squared, so aim points converging also
                        // triggers a move away.
                        float combinedCatchDist = ((OpponentsVar[o].currentWaypointTransform.position - currentWaypointTransform.position).sqrMagnitude) - combinedWidths;
                        if (!copMode || !waypointscharged.copModeActive || OpponentsVar[o].copMode)
                        {
                            if ((opponentInRight[o] && catchdist[o] < SIDE_MARGIN) || combinedCatchDist < SIDE_MARGIN * SIDE_MARGIN)
                            {
                                sideCollisionOffsetX -= overtakeOffsetIncrement;
                            }
                            else if ((opponentInLeft[o] && catchdist[o] < SIDE_MARGIN) || combinedCatchDist < SIDE_MARGIN * SIDE_MARGIN)
                            {
                                sideCollisionOffsetX += overtakeOffsetIncrement;
                            }
                        }
                        else if (copMode && waypointscharged.copModeActive && !OpponentsVar[o].copMode)
                        {
                            if (opponentInRight[o])
                            {
                                sideCollisionOffsetX += overtakeOffsetIncrement * copAgressivenessMultiplier;
                            }
                            else if (opponentInLeft[o])
                            {
                                sideCollisionOffsetX -= overtakeOffsetIncrement * copAgressivenessMultiplier;
                            }
                        }
                        avoiding = true;
                    }
                }
            }

            if (!avoiding)
            {
                if (sideCollisionOffsetX > backToLineIncrement)
                {
                    sideCollisionOffsetX -= backToLineIncrement;
                }
                else if (sideCollisionOffsetX < -backToLineIncrement)
                {
                    sideCollisionOffsetX += backToLineIncrement;
                }
                else
                {
                    sideCollisionOffsetX = 0;
                }
            }
        }
        else
        {
            sideCollisionOffsetX = 0;
        }
        sideCollisionOffsetX = Mathf.Clamp(sideCollisionOffsetX, -navigateToWaypoints.clampOffsetL, navigateToWaypoints.clampOffsetR);
        return sideCollisionOffsetX;
    }

    /// <summary>
    /// Updates trackLimitOffsetX to keep the car off the edges. When the car (on-car markers) or
    /// its target (waypoint markers) is within sideMargin + half width of the left edge it moves
    /// right by one increment, and likewise on the right. Otherwise it steps back to 0. With
    /// sideMargin 1.5 and width 2 that is 2.5 from the edge. Before the start it stays 0.
    /// </summary>
    private float steerSideFilter()
    {
        float leftOnCarX = navigateToWaypoints.RelativeWaypointPositionLeftOnCar.x;
        float rightOnCarX = navigateToWaypoints.RelativeWaypointPositionRightOnCar.x;
        float lWO = navigateToWaypoints.relativeLWPosition.x;
        float rWO = navigateToWaypoints.relativeRWPosition.x;
        float sideMar = sideMargin + (carWidth / 2);

        if (IRDSStatistics.canRace || rollingStart)
        {

            if (leftOnCarX < sideMar)
            {
                trackLimitOffsetX += overtakeOffsetIncrement;
            }
            else if (rightOnCarX > -sideMar)
            {
                trackLimitOffsetX -= overtakeOffsetIncrement;
            }
            else if (lWO < sideMar)
            {
                trackLimitOffsetX += overtakeOffsetIncrement;
            }
            else if (rWO > -sideMar)
            {
                trackLimitOffsetX -= overtakeOffsetIncrement;
            }
            else if (trackLimitOffsetX > backToLineIncrement)
            {
                trackLimitOffsetX -= backToLineIncrement;
            }
            else if (trackLimitOffsetX < -backToLineIncrement)
            {
                trackLimitOffsetX += backToLineIncrement;
            }
            else
            {
                trackLimitOffsetX = 0;
            }
        }
        else
        {
            trackLimitOffsetX = 0;
        }

        trackLimitOffsetX = Mathf.Clamp(trackLimitOffsetX, -navigateToWaypoints.clampOffsetL, navigateToWaypoints.clampOffsetR);
        return trackLimitOffsetX;
    }
    /// <summary>
    /// Updates overtakeOffsetX to pass the car in o[2]. Cops also follow their target onto
    /// sub-tracks, drop it when too far, and may ask for a block brake. A driving car is passed on
    /// the side with more room beyond its edge, by one increment per step, with bigger steps for
    /// near-stopped cars. For obstacles the sorted list is searched for a side that stays open
    /// through the group. With nothing to pass the offset eases back to 0. The result is limited by
    /// the track clamp and lanes set by the car being passed.
    /// </summary>
    private float opponentOvertake(int[] o)
    {
        int freeLeftIndex = 0;
        int freeRightIndex = 0;
        bool returnEarlyLeft = false;
        bool returnEarlyRight = false;
        float distLeft = 0;
        float distRight = 0;
        bool leaveR = false;
        copHitBrakes = false;

        if(copCurrentTarget!=null && copMode)
        {
            // A cop whose target went onto a sub-track queues that sub-track when it has not yet
            // reached its branch point, or switches to it at once when still before the cop
            // entrance waypoint.
            if (copCurrentTarget.navigateToWaypoints.currentTrack != navigateToWaypoints.currentTrack)
            {
                if (copCurrentTarget.navigateToWaypoints.currentTrack != 0)
                {
                    if (navigateToWaypoints.currentTrack == navigateToWaypoints.GetManager().mainManager[copCurrentTarget.navigateToWaypoints.currentTrack - 1].myMainTrackInitial)
                    {
                        if (navigateToWaypoints.currentWaypoint <= navigateToWaypoints.GetManager().mainManager[copCurrentTarget.navigateToWaypoints.currentTrack - 1].mainTrackInitialWaypoint)
                        {
                            navigateToWaypoints.nextTrackPath.Add(copCurrentTarget.navigateToWaypoints.currentTrack);
                        }
                        else if (navigateToWaypoints.currentWaypointS <= navigateToWaypoints.GetManager().mainManager[copCurrentTarget.navigateToWaypoints.currentTrack - 1].copEntranceWP)
                        {
                            navigateToWaypoints.SwitchTrack(copCurrentTarget.navigateToWaypoints.currentTrack, false, getNearestWayppoint(navigateToWaypoints.GetManager().mainManager[copCurrentTarget.navigateToWaypoints.currentTrack-1].waypointsSerialized));
                        }
                    }
                }
            }
            copTargetDist = (copCurrentTarget.transform.position - myTransform.position).sqrMagnitude;
            if (copTargetDist > frontCollDist * frontCollDist)
            {
                copCurrentTarget = null;
            }
        }
        else
        {
            copTargetDist = 0;
            copCurrentTarget = null;
        }

        if (opponentsQty != 0 && o[2] != -1)
        {
            float halfWidth = carWidth / 2;
            float opponentHalfWidth = width[o[2]] / 2;
            float myWidth = sideMargin + halfWidth;
            float myDepth = carDepth + sideMargin;
            float lWO = navigateToWaypoints.relativeLWPosition.x;
            float rWO = navigateToWaypoints.relativeRWPosition.x;
            bool overtaking = false;
            if (flag == null || OpponentsVar[o[2]].transform != flag.transform)
            {
                if (opponentToOvertake && IRDSStatistics.canRace)
                {
                    // Overtaking is only tried when at least one edge marker leaves room for this
                    // car beside the line.
                    if (lWO > myWidth || rWO < -myWidth || navigateToWaypoints.RelativeWaypointPositionLeftOnCar.x > myWidth || navigateToWaypoints.RelativeWaypointPositionRightOnCar.x < -myWidth)
                    {
                        overtaking = true;
                        if (((OpponentsVar[o[2]].carInputs.GetDrivetrain() || OpponentsVar[o[2]].isExternalCarPhysics) && (OpponentsVar[o[2]].onTrack || copMode)) || OpponentsVar[o[2]].hitObject)
                        {
                            // Room beyond each side of the car being passed, from its edge markers
                            // less its half width. Right-side values are negative, so the absolute
                            // value is taken.
                            distLeft = Mathf.Abs(Mathf.Clamp(OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionLeftOnCar.x - opponentHalfWidth, 0, float.MaxValue));
                            distRight = Mathf.Abs(Mathf.Clamp(OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionRightOnCar.x + opponentHalfWidth, float.MinValue, 0));
                            opponentToOvertake = false;


                            float overtakeOffsetIncrement;


                            if (oppSpeed[o[2]] < 5)
                            {
                                // Near-stopped cars (under 5) get a bigger step: 5 / (speed + 1)
                                // times the normal step, so at 0 it is five times, kept within the
                                // minimum and twice the maximum.
                                overtakeOffsetIncrement = Mathf.Clamp(this.overtakeOffsetIncrement * (5.0f / (oppSpeed[o[2]] + 1.0f)), overtakeOffsetIncrementMin, overtakeOffsetIncrementMax * 2);
                            }
                            else
                            {
                                overtakeOffsetIncrement = this.overtakeOffsetIncrement;
                            }

                            float oppSideways = OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x;
                            float mySidways = navigateToWaypoints.RelativeWaypointPositionSideways.x;
                            float combinedSideOffset = SIDE_MARGIN + halfWidth + ((opponentHalfWidth < OpponentsVar[o[2]].carWidth / 2) ? OpponentsVar[o[2]].carWidth / 2 : opponentHalfWidth);
                            float combinedOffset = Mathf.Abs(oppSideways - mySidways) - combinedSideOffset;
                            float combinedCatchDist = OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x - navigateToWaypoints.RelativeWaypointPositionSideways.x;

                            // Lateral overlap with the car being passed; used below to build lanes
                            // beside it.
                            if (combinedOffset < 0)
                            {
                                leaveR = true;
                            }
                            bool trueCopTarget = false;

                            if (copMode && !OpponentsVar[o[2]].copMode && !OpponentsVar[o[2]].hitObject)
                            {
                                copCurrentTarget = OpponentsVar[o[2]];
                                // A cop is on the attack when more than 5 faster than its target,
                                // and it then moves sideways faster.
                                if (GetCarSpeed() > oppSpeed[o[2]] + 5)
                                {
                                    trueCopTarget = true;
                                }
                                else
                                {
                                    trueCopTarget = false;
                                }
                            }
                            if (trueCopTarget || copTargetBehind)
                            {
                                overtakeOffsetIncrement *= copAgressivenessMultiplier;
                                unstuckTimer = 0;
                            }

                            // A fleeing car just behind the cop, within copBrakeRange, in line
                            // within half a width and moving above 5 makes the cop brake to block
                            // it.
                            if (frontDistance[o[2]] < 0 && frontDistance[o[2]] > -copBrakeRange && Mathf.Abs(catchdist[o[2]]) < halfWidth && OpponentsVar[o[2]].GetCarSpeed() > 5 && onTrack)
                            {
                                copHitBrakes = true;
                            }

                            // Around a hit car, move to its side of the line, stopping at its
                            // offset.
                            if (OpponentsVar[o[2]].hitObject)
                            {
                                overtakeOffsetX += overtakeOffsetIncrement * Mathf.Sign(OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x);
                                if (Mathf.Abs(overtakeOffsetX) > Mathf.Abs(OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x - lineCorrectionOffsetX))
                                {
                                    overtakeOffsetX = OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x - lineCorrectionOffsetX;
                                }
                                return overtakeOffsetX;
                            }
                            else if (trueCopTarget || copTargetBehind)
                            {
                                overtakeOffsetX = OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x;
                                return overtakeOffsetX;
                            }
                            else if (combinedOffset < halfWidth || Mathf.Abs(catchdist[o[2]]) < combinedSideOffset)
                            {
                                // The opponent is on the left or level: pass on the right if there
                                // is room, else on the left.
                                if (combinedCatchDist <= 0)
                                {
                                    if (distRight > myDepth)
                                    {
                                        if (overtakeOffsetX <= 0 && oppSpeed[o[2]] < 5)
                                        {
                                            overtakeOffsetX += overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                        }
                                        else
                                        {
                                            overtakeOffsetX += overtakeOffsetIncrement;
                                        }

                                        if (!isExternalCarPhysics)
                                        {
                                            carInputs.soundController.overtakingRight = true;
                                        }
                                    }
                                    else if (distLeft > myDepth)
                                    {
                                        if (overtakeOffsetX >= 0 && oppSpeed[o[2]] < 5)
                                        {
                                            overtakeOffsetX -= overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                        }
                                        else
                                        {
                                            overtakeOffsetX -= overtakeOffsetIncrement;
                                        }

                                        if (!isExternalCarPhysics)
                                        {
                                            carInputs.soundController.overtakingLeft = true;
                                        }
                                    }
                                }
                                else if (distLeft > myDepth)
                                {
                                    if (overtakeOffsetX >= 0 && oppSpeed[o[2]] < 5)
                                    {
                                        overtakeOffsetX -= overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                    }
                                    else
                                    {
                                        overtakeOffsetX -= overtakeOffsetIncrement;
                                    }

                                    if (!isExternalCarPhysics)
                                    {
                                        carInputs.soundController.overtakingLeft = true;
                                    }
                                }
                                else if (distRight > myDepth)
                                {
                                    if (overtakeOffsetX <= 0 && oppSpeed[o[2]] < 5)
                                    {
                                        overtakeOffsetX += overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                    }
                                    else
                                    {
                                        overtakeOffsetX += overtakeOffsetIncrement;
                                    }

                                    if (!isExternalCarPhysics)
                                    {
                                        carInputs.soundController.overtakingRight = true;
                                    }
                                }
                            }
                        }
                        else if (!OpponentsVar[o[2]].carInputs.GetDrivetrain() && !OpponentsVar[o[2]].isExternalCarPhysics)
                        {
                            // Several obstacles: walk them nearest first and mark each side as
                            // free only if there is room beside it and the next obstacle is not
                            // close in depth and sideways on that side. A blocked side is carried
                            // to the next obstacle. Count how many leading obstacles stay open on
                            // each side, and target the obstacle on the side open through more of
                            // them. Ties favour the right.
                            if (obstaclesInRange.Count > 1)
                            {
                                int passableCount = 0;
                                int freeLeftCount = 0;
                                int freeRightCount = 0;
                                float maxSideOP = float.MinValue;
                                float minSideOP = float.MaxValue;
                                for (int obstacle = 0; obstacle < obstaclesInRange.Count; obstacle++)
                                {
                                    if (obstacle < obstaclesInRange.Count - 1)
                                    {
                                        float obstacleHalfWidth = width[obstaclesInRange[obstacle].obstacleIndex] / 2;
                                        // Each obstacle's depth is taken as its footprint width,
                                        // so depth gaps use the same measure as the widths.
                                        float depth1 = OpponentsVar[obstaclesInRange[obstacle].obstacleIndex].carDepth * (width[obstaclesInRange[obstacle].obstacleIndex] / OpponentsVar[obstaclesInRange[obstacle].obstacleIndex].carDepth);
                                        float depth2 = OpponentsVar[obstaclesInRange[obstacle + 1].obstacleIndex].carDepth * (width[obstaclesInRange[obstacle + 1].obstacleIndex] / OpponentsVar[obstaclesInRange[obstacle + 1].obstacleIndex].carDepth);

                                        float depthGap = Mathf.Abs(OpponentsVar[obstaclesInRange[obstacle].obstacleIndex].myDistance - OpponentsVar[obstaclesInRange[obstacle + 1].obstacleIndex].myDistance) - (depth1 / 2) - (depth2 / 2);
                                        float sideGap = Mathf.Abs(OpponentsVar[obstaclesInRange[obstacle].obstacleIndex].navigateToWaypoints.RelativeWaypointPositionSideways.x - OpponentsVar[obstaclesInRange[obstacle + 1].obstacleIndex].navigateToWaypoints.RelativeWaypointPositionSideways.x) - (width[obstaclesInRange[obstacle + 1].obstacleIndex] / 2) - (width[obstaclesInRange[obstacle].obstacleIndex] / 2);

                                        bool closeInDepth = depthGap < carDepth;
                                        bool closeSideways = sideGap < (carWidth + sideMargin);

                                        float combinedCatchDistPair = obstaclesInRange[obstacle].car.navigateToWaypoints.RelativeWaypointPositionSideways.x - OpponentsVar[obstaclesInRange[obstacle + 1].obstacleIndex].navigateToWaypoints.RelativeWaypointPositionSideways.x;
                                        // Sign of the sideways gap between this obstacle and the
                                        // next: negative means the next one lies to the right.
                                        bool combinedCatchDistLeft = (combinedCatchDistPair < 0);
                                        bool combinedCatchDistRight = (combinedCatchDistPair > 0);

                                        distLeft = Mathf.Abs(Mathf.Clamp(OpponentsVar[obstaclesInRange[obstacle].obstacleIndex].navigateToWaypoints.RelativeWaypointPositionLeftOnCar.x - obstacleHalfWidth, 0, float.MaxValue));
                                        distRight = Mathf.Abs(Mathf.Clamp(OpponentsVar[obstaclesInRange[obstacle].obstacleIndex].navigateToWaypoints.RelativeWaypointPositionRightOnCar.x + obstacleHalfWidth, float.MinValue, 0));

                                        bool nextCloseOnRight = combinedCatchDistLeft && closeInDepth && closeSideways;
                                        bool nextCloseOnLeft = combinedCatchDistRight && closeInDepth && closeSideways;

                                        IRDSobstaclesInRange currentObstacle = obstaclesInRange[obstacle];
                                        if (obstaclesInRange[obstacle].freeSpaceOnRight)
                                        {
                                            currentObstacle.freeSpaceOnRight = ((distRight > myWidth + halfWidth) && !nextCloseOnRight);
                                        }
                                        if (obstaclesInRange[obstacle].freeSpaceOnLeft)
                                        {
                                            currentObstacle.freeSpaceOnLeft = ((distLeft > myWidth + halfWidth) && !nextCloseOnLeft);
                                        }
                                        obstaclesInRange[obstacle] = currentObstacle;

                                        IRDSobstaclesInRange nextObstacle = obstaclesInRange[obstacle + 1];
                                        if (!obstaclesInRange[obstacle].freeSpaceOnLeft)
                                        {
                                            if (nextCloseOnLeft)
                                            {
                                                nextObstacle.freeSpaceOnRight = false;
                                            }
                                        }

                                        if (!obstaclesInRange[obstacle].freeSpaceOnRight)
                                        {
                                            if (nextCloseOnRight)
                                            {
                                                nextObstacle.freeSpaceOnLeft = false;
                                            }
                                        }
                                        obstaclesInRange[obstacle + 1] = nextObstacle;
                                    }
                                    else
                                    {
                                        float obstacleHalfWidth = width[obstaclesInRange[obstacle].obstacleIndex] / 2;
                                        distLeft = Mathf.Abs(Mathf.Clamp(OpponentsVar[obstaclesInRange[obstacle].obstacleIndex].navigateToWaypoints.RelativeWaypointPositionLeftOnCar.x - obstacleHalfWidth, 0, float.MaxValue));
                                        distRight = Mathf.Abs(Mathf.Clamp(OpponentsVar[obstaclesInRange[obstacle].obstacleIndex].navigateToWaypoints.RelativeWaypointPositionRightOnCar.x + obstacleHalfWidth, float.MinValue, 0));

                                        IRDSobstaclesInRange lastObstacle = obstaclesInRange[obstacle];
                                        if (obstaclesInRange[obstacle].freeSpaceOnRight)
                                        {
                                            lastObstacle.freeSpaceOnRight = (distRight > myWidth + halfWidth);
                                        }
                                        if (obstaclesInRange[obstacle].freeSpaceOnLeft)
                                        {
                                            lastObstacle.freeSpaceOnLeft = (distLeft > myWidth + halfWidth);
                                        }
                                        obstaclesInRange[obstacle] = lastObstacle;
                                    }
                                    // An obstacle counts toward a side only while every earlier
                                    // one was open on that side (passableCount equals that side's
                                    // count).
                                    if ((obstaclesInRange[obstacle].freeSpaceOnLeft || obstaclesInRange[obstacle].freeSpaceOnRight))
                                    {
                                        if (obstaclesInRange[obstacle].freeSpaceOnLeft)
                                        {
                                            if (passableCount == freeLeftCount)
                                            {
                                                freeLeftCount++;
                                                if (obstaclesInRange[obstacle].sideWeight < minSideOP)
                                                {
                                                    minSideOP = obstaclesInRange[obstacle].sideWeight;
                                                    freeLeftIndex = obstacle;
                                                }
                                            }
                                        }

                                        if (obstaclesInRange[obstacle].freeSpaceOnRight)
                                        {
                                            if (passableCount == freeRightCount)
                                            {
                                                freeRightCount++;
                                                if (obstaclesInRange[obstacle].sideWeight > maxSideOP)
                                                {
                                                    maxSideOP = obstaclesInRange[obstacle].sideWeight;
                                                    freeRightIndex = obstacle;
                                                }
                                            }
                                        }
                                        passableCount++;
                                    }

                                    if (!obstaclesInRange[obstacle].freeSpaceOnLeft && !obstaclesInRange[obstacle].freeSpaceOnRight)
                                    {
                                        continue;
                                    }

                                    // The first open obstacle ahead becomes the target; blocked
                                    // ones are skipped.
                                    if (frontDistance[obstaclesInRange[obstacle].obstacleIndex] > 0)
                                    {
                                        o[2] = obstaclesInRange[obstacle].obstacleIndex;
                                        break;
                                    }
                                }

                                if (freeLeftCount > freeRightCount)
                                {
                                    o[2] = obstaclesInRange[freeLeftIndex].obstacleIndex;
                                    if (!obstaclesInRange[freeLeftIndex].freeSpaceOnRight)
                                    {
                                        returnEarlyRight = true;
                                    }
                                }
                                else if (freeLeftCount <= freeRightCount)
                                {
                                    o[2] = obstaclesInRange[freeRightIndex].obstacleIndex;
                                    if (!obstaclesInRange[freeRightIndex].freeSpaceOnLeft)
                                    {
                                        returnEarlyLeft = true;
                                    }
                                }
                            }

                            distLeft = Mathf.Abs(Mathf.Clamp(OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionLeftOnCar.x - opponentHalfWidth, 0, float.MaxValue));
                            distRight = Mathf.Abs(Mathf.Clamp(OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionRightOnCar.x + opponentHalfWidth, float.MinValue, 0));
                            opponentToOvertake = false;

                            float overtakeOffsetIncrement;
                            if (oppSpeed[o[2]] < 5)
                            {
                                // Stepping around a slow obstacle scales with 100/gap × 40/speed,
                                // clamped to 0.02–5: at 50 m and 20 of speed it is four times the
                                // step, within the minimum and 0.5.
                                overtakeOffsetIncrement = Mathf.Clamp(this.overtakeOffsetIncrement * Mathf.Clamp(100 / frontDistance[o[2]] * 40 / GetCarSpeed(), 0.02f, 5), overtakeOffsetIncrementMin, 0.5f);
                            }
                            else
                            {
                                overtakeOffsetIncrement = this.overtakeOffsetIncrement;
                            }

                            float oppSideways = OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x;
                            float mySidways = navigateToWaypoints.RelativeWaypointPositionSideways.x;
                            float combinedSideOffset = SIDE_MARGIN + halfWidth + ((opponentHalfWidth < OpponentsVar[o[2]].carWidth / 2) ? OpponentsVar[o[2]].carWidth / 2 : opponentHalfWidth);
                            float combinedOffset = Mathf.Abs(oppSideways - mySidways) - combinedSideOffset;
                            float combinedCatchDist = OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x - navigateToWaypoints.RelativeWaypointPositionSideways.x;
                            // Extra side room asked for around obstacles: the larger of
                            // SIDE_MARGIN and half this car's width.
                            float safeSide = Mathf.Max(SIDE_MARGIN, halfWidth);

                            if (combinedOffset < combinedSideOffset + safeSide || Mathf.Abs(catchdist[o[2]]) < combinedSideOffset + safeSide)
                            {
                                if ((combinedCatchDist <= 0 && !returnEarlyRight) || (returnEarlyLeft))
                                {
                                    bool moved = false;
                                    if (distRight > myWidth + halfWidth && !returnEarlyRight)
                                    {
                                        // The right is only taken if no car alongside on the right
                                        // is within half a width plus margin, and a car alongside
                                        // that is itself an obstacle also blocks it.
                                        if (o[1] == -1 || ((!opponentInRight[o[1]] || !(Mathf.Abs(catchdist[o[1]]) < halfWidth + SIDE_MARGIN)) && (OpponentsVar[o[1]].carInputs.GetDrivetrain() || OpponentsVar[o[1]].isExternalCarPhysics)))
                                        {
                                            if (overtakeOffsetX <= 0 && oppSpeed[o[2]] < 5)
                                            {
                                                overtakeOffsetX += overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                            }
                                            else
                                            {
                                                overtakeOffsetX += overtakeOffsetIncrement;
                                            }
                                            moved = true;
                                        }
                                    }

                                    if (!moved && distLeft > myWidth + halfWidth && !returnEarlyLeft)
                                    {
                                        if (o[1] == -1 || ((!opponentInLeft[o[1]] || !(Mathf.Abs(catchdist[o[1]]) < halfWidth + SIDE_MARGIN)) && (OpponentsVar[o[1]].carInputs.GetDrivetrain() || OpponentsVar[o[1]].isExternalCarPhysics)))
                                        {
                                            if (overtakeOffsetX >= 0 && oppSpeed[o[2]] < 5)
                                            {
                                                overtakeOffsetX -= overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                            }
                                            else
                                            {
                                                overtakeOffsetX -= overtakeOffsetIncrement;
                                            }
                                            moved = true;
                                        }
                                    }

                                    // If both sides were blocked by cars alongside, move to
                                    // whichever side has room anyway.
                                    if (!moved)
                                    {
                                        if (distRight > myWidth + halfWidth && !returnEarlyRight)
                                        {
                                            if (overtakeOffsetX <= 0 && oppSpeed[o[2]] < 5)
                                            {
                                                overtakeOffsetX += overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                            }
                                            else
                                            {
                                                overtakeOffsetX += overtakeOffsetIncrement;
                                            }
                                        }
                                        else if (distLeft > myWidth + halfWidth && !returnEarlyLeft)
                                        {
                                            if (overtakeOffsetX >= 0 && oppSpeed[o[2]] < 5)
                                            {
                                                overtakeOffsetX -= overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                            }
                                            else
                                            {
                                                overtakeOffsetX -= overtakeOffsetIncrement;
                                            }
                                        }
                                    }
                                }
                                else if ((combinedCatchDist > 0 && !returnEarlyLeft) || returnEarlyRight)
                                {
                                    bool moved = false;
                                    if (distLeft > myWidth + halfWidth && !returnEarlyLeft)
                                    {
                                        if (o[1] == -1 || ((!opponentInLeft[o[1]] || !(Mathf.Abs(catchdist[o[1]]) < halfWidth + SIDE_MARGIN)) && (OpponentsVar[o[1]].carInputs.GetDrivetrain() || OpponentsVar[o[1]].isExternalCarPhysics)))
                                        {
                                            if (overtakeOffsetX >= 0 && oppSpeed[o[2]] < 5)
                                            {
                                                overtakeOffsetX -= overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                            }
                                            else
                                            {
                                                overtakeOffsetX -= overtakeOffsetIncrement;
                                            }
                                            moved = true;
                                        }
                                    }

                                    if (!moved && distRight > myWidth + halfWidth && !returnEarlyRight)
                                    {
                                        if (o[1] == -1 || ((!opponentInRight[o[1]] || !(Mathf.Abs(catchdist[o[1]]) < halfWidth + SIDE_MARGIN)) && (OpponentsVar[o[1]].carInputs.GetDrivetrain() || OpponentsVar[o[1]].isExternalCarPhysics)))
                                        {
                                            if (overtakeOffsetX <= 0 && oppSpeed[o[2]] < 5)
                                            {
                                                overtakeOffsetX += overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                            }
                                            else
                                            {
                                                overtakeOffsetX += overtakeOffsetIncrement;
                                            }
                                            moved = true;
                                        }
                                    }

                                    if (!moved)
                                    {
                                        if (distLeft > myWidth + halfWidth && !returnEarlyLeft)
                                        {
                                            if (overtakeOffsetX >= 0 && oppSpeed[o[2]] < 5)
                                            {
                                                overtakeOffsetX -= overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                            }
                                            else
                                            {
                                                overtakeOffsetX -= overtakeOffsetIncrement;
                                            }
                                        }
                                        else if (distRight > myWidth + halfWidth && !returnEarlyRight)
                                        {
                                            if (overtakeOffsetX <= 0 && oppSpeed[o[2]] < 5)
                                            {
                                                overtakeOffsetX += overtakeOffsetIncrement > overtakeOffsetIncrementMax ? overtakeOffsetIncrement : overtakeOffsetIncrementMax;
                                            }
                                            else
                                            {
                                                overtakeOffsetX += overtakeOffsetIncrement;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Not overtaking: step back to the line by backToLineIncrement, snapping to 0 and
            // dropping the target within one step.
            if (!overtaking)
            {
                if (overtakeOffsetX > backToLineIncrement)
                {
                    overtakeOffsetX -= backToLineIncrement;
                }
                else if (overtakeOffsetX < -backToLineIncrement)
                {
                    overtakeOffsetX += backToLineIncrement;
                }
                else
                {
                    overtakeOffsetX = 0;
                    opponentToOvertake = false;
                }
            }
        }
        else if (!threeWideStyle || startTime<10)
        {
            if (overtakeOffsetX > backToLineIncrement)
            {
                overtakeOffsetX -= backToLineIncrement;
            }
            else if (overtakeOffsetX < -backToLineIncrement)
            {
                overtakeOffsetX += backToLineIncrement;
            }
        }

        float minXOffset = -navigateToWaypoints.clampOffsetL;
        float maxXOffset = navigateToWaypoints.clampOffsetR;

        if (o[2] != -1)
        {
            float rMax = 0;
            float rMin = 0;
            // Half widths of both cars, added to SIDE_MARGIN to keep a lane clear beside the car
            // being passed.
            float overtakeOffsetOffset = width[o[2]] / 2 + carWidth / 2;
            if (OpponentsVar[o[2]].carInputs.GetDrivetrain() || OpponentsVar[o[2]].isExternalCarPhysics)
            {
                // While overlapping sideways, the bounds come from the opponent's position ± (half
                // widths + SIDE_MARGIN), unless it is nearly stopped. A car alongside on the left
                // or right moves a bound by one car width. The result always stays within the
                // track clamp.
                if (leaveR)
                {
                    rMax = OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x - overtakeOffsetOffset - SIDE_MARGIN;
                    rMin = OpponentsVar[o[2]].navigateToWaypoints.RelativeWaypointPositionSideways.x + overtakeOffsetOffset + SIDE_MARGIN;
                    if (OpponentsVar[o[2]].GetCarSpeed() < 5)
                    {
                        rMax = minXOffset;
                        rMin = maxXOffset;
                    }
                }
                else
                {
                    rMax = minXOffset;
                    rMin = maxXOffset;
                }

                if (o[1] != -1 && opponentInLeft[o[1]])
                {
                    rMax -= carWidth;
                }

                if (o[1] != -1 && opponentInRight[o[1]])
                {
                    rMin += carWidth;
                }

                overtakeOffsetX = Mathf.Clamp(overtakeOffsetX, (rMax > minXOffset) ? rMax : minXOffset, (rMin < maxXOffset) ? rMin : maxXOffset);
            }
        }
        else
        {
            overtakeOffsetX = Mathf.Clamp(overtakeOffsetX, minXOffset, maxXOffset);
        }

        return overtakeOffsetX;
    }

    /// <summary>
    /// One refuelling step: adds 8 per second to the tank body mass and freezes the car in place.
    /// It returns true only with external physics, which has no tank.
    /// </summary>
    private bool fuelLoad()
    {
        bool iAmFull = false;

        if (!isExternalCarPhysics)
        {
            drivetrain.fuelTankBody.mass += 8 * Time.fixedDeltaTime;
        }
        else
        {
            iAmFull = true;
        }

        if (myBody.constraints != (RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ))
        {
            myBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }
        return iAmFull;
    }

    /// <summary>
    /// One tyre-change step. For the first quarter second of timerTyreChange the car is frozen and
    /// the lift placed under it; until 3 it rises 0.05 per step up to wheel radius + 0.2 above the
    /// pit floor. Once timerTyreChange passes pitsTime, the chosen axles get tyres at 80% of
    /// originalB2 with reset temperatures, and the car and lift are released. It returns true only
    /// on that final step.
    /// </summary>
    private bool tyreChange()
    {
        timerTyreChange += Time.fixedDeltaTime * 4;

        if (timerTyreChange < 1)
        {
            if (myBody.constraints != (RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ))
            {
                myBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            }
            pitLift.transform.position = new Vector3(center.transform.position.x, IRDSWPManager.waypointsPits[myPit].position.y - 0.8f, center.transform.position.z);
            pitLift.transform.rotation = myTransform.rotation;
            pitLift.GetComponent<Collider>().enabled = true;
        }
        if (timerTyreChange < 3)
        {
            if (pitLift.transform.position.y < (IRDSWPManager.waypointsPits[myPit].position.y - 0.5f) + (wheels[0].radius + 0.2f))
            {
                pitLift.transform.Translate(new Vector3(0, 0.05f, 0), Space.Self);
                pitLift.transform.position = new Vector3(center.transform.position.x, pitLift.transform.position.y, center.transform.position.z);
            }
        }

        if (timerTyreChange > pitsTime)
        {
            if (!isExternalCarPhysics)
            {
                for (int i = 0; i < wheels.Length; i++)
                {
                    if (changeFrontTires && wheels[i].wheelPosition.StartsWith("F") || changeRearTires && wheels[i].wheelPosition.StartsWith("R"))
                    {
                        wheels[i].b[2] = wheels[i].originalB2 * 0.8f;
                        wheels[i].tyreTemp = 0;
                        wheels[i].tyreHot = 0;
                    }
                }
            }

            myBody.constraints = RigidbodyConstraints.None;
            pitLift.transform.position = new Vector3(0, 0, 0);
            pitLift.GetComponent<Collider>().enabled = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Advances the stop by one step and returns true while it must continue. Refuelling runs until
    /// the tank reaches fuelTankCapacity, and the tyre change runs on every call until its timer
    /// ends. The stop ends (alreadyPit set, car released) only when tyres are done and fuel is full
    /// or off. With external physics it always returns true, so such a stop ends through
    /// FinishPitting.
    /// </summary>
    public bool pitting()
    {
        bool pitPermited = false;

        if (chargeFuel)
        {
            if (isExternalCarPhysics || drivetrain.fuelTankBody.mass < fuelTankCapacity)
            {
                bool chargedFuel = fuelLoad();

                if (chargedFuel)
                {
                    pitPermited = false;
                }
                else
                {
                    pitPermited = true;
                }
            }
            else {
                pitPermited = false;
            }
        }
        else {
            pitPermited = false;
        }

        // tyreChange is called on every step for drivetrain cars, so the tyre timer advances while
        // fuel is still loading.
        if (!isExternalCarPhysics && tyreChange() && !pitPermited)
        {
            pitPermited = false;
        }
        else
        {
            pitPermited = true;
        }
        alreadyPit = !pitPermited;
        if (alreadyPit)
        {
            myBody.constraints = RigidbodyConstraints.None;
        }
        return pitPermited;
    }

    /// <summary>
    /// Ends a stop in progress from outside, such as for external physics, by marking it done and
    /// unfreezing the car.
    /// </summary>
    public void FinishPitting()
    {
        if (isPitting)
        {
            alreadyPit = true;
            myBody.constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// Off track when the car is left of the left edge marker or right of the right one, in that
    /// marker's space.
    /// </summary>
    private void VerifyOnTrack()
    {
        if (navigateToWaypoints.RelativeWaypointPositionLeftOnCar.x < 0 || navigateToWaypoints.RelativeWaypointPositionRightOnCar.x > 0)
        {
            onTrack = false;
        }
        else
        {
            onTrack = true;
        }
    }

    /// <summary>
    /// Per-step constants. It sets the sideways step from speed (at 10: 1/(10 × 3.6 × 3) ≈ 0.0093;
    /// at 0 the division is infinite and the maximum is used). It ends the race after the last lap,
    /// or after lap 1 when the manager does not auto-close, handing the car to the AI. It then
    /// rebuilds mu, c, mass, d and the speed squared used by the braking maths.
    /// </summary>
    private void GeneralCalculations()
    {

        overtakeOffsetIncrement = Mathf.Clamp(1.0f / ((carInputs.GetCarSpeed() * 3.6f) * 3), overtakeOffsetIncrementMin, overtakeOffsetIncrementMax);

        if (Lap > IRDSStatistics.totalLaps && !endRace)
        {
            CorneringSpeedFactor = 0.8f;
            Lap = IRDSStatistics.totalLaps;
            if (carInputs.carPilot)
            {
                lineCorrectionOffsetX = navigateToWaypoints.RelativeWaypointPositionSideways.x;
            }
            carInputs.carPilot = false;
            endRace = true;
            if (!isExternalCarPhysics)
            {
                drivetrain.automaticClucth = true;
                drivetrain.automatic = false;
                carInputs.soundController.raceEnded = true;
            }
            if (GetManager().raceModes == IRDSManager.RaceModes.CaptureTheFlag)
            {
                // In CaptureTheFlag, when the flag holder finishes, every other car's race ends
                // too.
                if (haveTheFlag)
                {
                    for (int i = 0; i < OpponentsVar.Count; i++)
                    {
                        OpponentsVar[i].SetEndRace(true);
                    }
                }
            }

            IRDSStatistics.ForceStandingsUpdate();
            if (onRaceEnd != null)
            {
                onRaceEnd();
            }
        }
        else if (!waypointscharged.AutoClose && Lap > 1 && !endRace)
        {
            CorneringSpeedFactor = 0.8f;
            Lap = IRDSStatistics.totalLaps;
            if (carInputs.carPilot)
            {
                lineCorrectionOffsetX = navigateToWaypoints.RelativeWaypointPositionSideways.x;
            }
            carInputs.carPilot = false;
            endRace = true;
            if (!isExternalCarPhysics)
            {
                drivetrain.automaticClucth = true;
                drivetrain.automatic = false;
                carInputs.soundController.raceEnded = true;
            }
            if (onRaceEnd != null)
            {
                onRaceEnd();
            }
        }

        mu = kFriction[0] * CorneringSpeedFactor;
        c = kFriction[1] * gravity;

        if (!isExternalCarPhysics)
        {
            if (tireBrakeForce < c) c = tireBrakeForce;
            mass = myBody.mass + drivetrain.fuelTankBody.mass;
        }

        // Here c / gravity replaces kFriction[1], so the brake cap also lowers the drag term.
        d = ((CA * (c / gravity) + CW) / mass);
        currentSpeedSqr = (carInputs.GetCarSpeed() * carInputs.GetCarSpeed());
    }

    /// <summary>
    /// Labels each wheel FL, FR, RL or RR by its position around the car centre. A wheel exactly on
    /// an axis keeps its old label.
    /// </summary>
    private void findIRDSWheelsPosition()
    {
        int i = 0;
        foreach (IRDSWheel wheel in wheels)
        {
            float fwx = center.transform.InverseTransformPoint(wheel.transform.position).x;
            float fwz = center.transform.InverseTransformPoint(wheel.transform.position).z;
            if (fwx < 0 && fwz > 0)
            {
                wheels[i].wheelPosition = "FL";
            }
            else if (fwx > 0 && fwz > 0)
            {
                wheels[i].wheelPosition = "FR";
            }
            else if (fwx < 0 && fwz < 0)
            {
                wheels[i].wheelPosition = "RL";
            }
            else if (fwx > 0 && fwz < 0)
            {
                wheels[i].wheelPosition = "RR";
            }
            i++;
        }
    }

    /// <summary>
    /// Measures the car from carInputs.carSize bounds and creates the Center child at the bounds
    /// centre. The car is moved to the origin with no rotation first, so the world position set
    /// becomes the local offset after parenting; the pose is then restored. Each call creates a new
    /// Center.
    /// </summary>
    private void carSize()
    {
        Bounds bounds = carInputs.carSize;

        Quaternion savedRotation = myTransform.rotation;
        Vector3 savedPosition = myTransform.position;
        myTransform.rotation = Quaternion.Euler(Vector3.zero);
        myTransform.position = Vector3.zero;

        center = new GameObject();
        center.transform.position = Vector3.zero;
        center.transform.eulerAngles = Vector3.zero;
        center.transform.position = bounds.center;
        center.transform.parent = myTransform;
        center.name = "Center";

        carDepth = bounds.size.z;
        carWidth = bounds.size.x;
        carHeight = bounds.size.y;

        myTransform.rotation = savedRotation;
        myTransform.position = savedPosition;
    }

    /// <summary>
    /// Catmull-Rom point at t in [0, 1] across pts, using four points per section. With 10 points
    /// there are 7 sections, so t = 0.5 lands at u = 0.5 in section 3.
    /// </summary>
    private Vector3 Interp(float t, Vector3[] pts)
    {
        int numSections = pts.Length - 3;
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;

        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];

        return .5f * (
            (-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u)
            + (-a + c) * u
            + 2f * b
        );
    }

    /// <summary>
    /// Builds this car's pit line as a spline through the "WaypointsPit" children, with this car's
    /// pit point shifted sideways and the track's entrance and exit waypoints doubled at the ends
    /// so the curve starts and ends on them. Each sample's section is compared with pitNumber to
    /// find myPit. A player car gets a box trigger, parked at -50 until the car enters the lane.
    /// </summary>
    void getWaypointsPits()
    {
        DestroyImmediate(GameObject.Find("PitLine_" + myTransform.GetInstanceID().ToString()));

        GameObject waypointCircuit = new GameObject("PitLine_" + myTransform.GetInstanceID().ToString());

        IRDSManager mgr = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;
        if (mgr)
        {
            waypointCircuit.transform.parent = mgr.transform;
        }
        Transform[] waypointList = GameObject.Find("WaypointsPit").GetComponentsInChildren<Transform>();
        // Points each pit waypoint at the next so their right vector is across the lane.
        for (int i = 1; i < waypointList.Length; ++i)
        {
            if (i + 1 < waypointList.Length)
            {
                waypointList[i].transform.LookAt(waypointList[i + 1]);
            }
        }

        int entranceWaypoint = IRDSWPManager.pitEntrance;
        int exitWaypoint = IRDSWPManager.pitExit;
        int numSegmentsPit = IRDSWPManager.numsegmentsPit;

        pts = new Vector3[waypointList.Length + 2];
        for (int i = 0; i < waypointList.Length - 1; i++)
        {
            Vector3 savedLocalPosition = waypointList[i].localPosition;
            if (i == pitNumber)
            {
                // The pit point is moved only to read its shifted position, then put back, so
                // other cars see the unshifted lane.
                waypointList[i].Translate(IRDSWPManager.pitoffset, 0, 0);
                pts[i + 1] = waypointList[i].position;
            }
            else
            {
                pts[i + 1] = waypointList[i].position;
            }
            waypointList[i].localPosition = savedLocalPosition;
        }

        pts[0] = navigateToWaypoints.waypoints[entranceWaypoint].position;
        pts[1] = navigateToWaypoints.waypoints[entranceWaypoint].position;
        pts[pts.Length - 1] = navigateToWaypoints.waypoints[exitWaypoint].position;
        pts[pts.Length - 2] = navigateToWaypoints.waypoints[exitWaypoint].position;

        int pitsFound = 0;
        for (int i = 0; i < numSegmentsPit; ++i)
        {
            float t = i / (float)numSegmentsPit;
            int pIdx = Mathf.Min(Mathf.FloorToInt(t * (pts.Length - 3)), pts.Length - 3 - 1);
            Vector3 pos = Interp(t, pts);

            GameObject go = new GameObject("WaypointPit_" + i);
            if (pIdx == pitNumber)
            {
                if (pitsFound == 0)
                {
                    myPit = i;
                    pitsFound++;
                }
            }
            go.transform.position = pos;
            go.transform.parent = waypointCircuit.transform;
        }

        // The generated container is removed right away; only myPit and the pit list in
        // IRDSWPManager are used afterwards.
        DestroyImmediate(GameObject.Find("PitLine_" + myTransform.GetInstanceID().ToString()));
        if (carInputs.carPilot)
        {
            IRDSWPManager.waypointsPits[myPit].gameObject.AddComponent<BoxCollider>();
            IRDSWPManager.waypointsPits[myPit].gameObject.GetComponent<BoxCollider>().size = new Vector3(1, 1, 1);
            IRDSWPManager.waypointsPits[myPit].gameObject.GetComponent<BoxCollider>().size = new Vector3(carWidth, carHeight, carDepth);
            IRDSWPManager.waypointsPits[myPit].gameObject.GetComponent<BoxCollider>().center = new Vector3(mgr.waypointsManager.pitoffset1, -50, 0);
            IRDSWPManager.waypointsPits[myPit].gameObject.GetComponent<BoxCollider>().isTrigger = true;
        }
    }

    /// <summary>
    /// Puts wheelsCenter at the centre of the front wheels' renderer bounds, measured with the car
    /// at the origin and zero rotation and then parented, as carSize does. With no front wheels it
    /// returns and wheelsCenter stays unset.
    /// </summary>
    public void IRDSWheelsCenter(Transform[] frontWheels)
    {
        if (frontWheels == null || frontWheels.Length == 0)
        {
            return;
        }

        Bounds bounds;
        Quaternion savedRotation = myTransform.rotation;
        Vector3 savedPosition = myTransform.position;
        myTransform.rotation = Quaternion.Euler(Vector3.zero);
        myTransform.position = Vector3.zero;


        Vector3 firstWheelPosition = frontWheels[0].position;

        bounds = new Bounds(firstWheelPosition, Vector3.zero);

        wheelsCenter = new GameObject();
        wheelsCenter.transform.position = Vector3.zero;
        wheelsCenter.transform.eulerAngles = Vector3.zero;

        foreach (Transform i in frontWheels)
        {
            Renderer[] renderers = i.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }
        }

        wheelsCenter.transform.position = bounds.center;
        wheelsCenter.transform.parent = myTransform;
        wheelsCenter.name = "FrontIRDSWheelsCenter";

        myTransform.rotation = savedRotation;
        myTransform.position = savedPosition;
    }

    /// <summary>
    /// Width of opponent i across this car's heading, w·cos a + l·sin a, with the relative heading
    /// folded into 0–90°. A car 2 wide and 4.5 long at 30° gives about 3.98.
    /// </summary>
    void getOpponentWidth(int i)
    {
        Vector3 opponentForward = center.transform.InverseTransformDirection(OpponentsVar[i].myTransform.forward);
        float forwardX = opponentForward.x;
        float forwardZ = opponentForward.z; //Z AXIS IS FORWARD

        float angle = Mathf.Abs(Mathf.Atan2(forwardX, forwardZ));
        if (angle > 1.570796f)
        {
            angle = Mathf.PI - angle;
        }
        width[i] = Mathf.Abs(OpponentsVar[i].carWidth * Mathf.Cos(angle) + OpponentsVar[i].carDepth * Mathf.Sin(angle));
    }

    /// <summary>
    /// Lists every other car in the manager that has a drivetrain or external physics, and counts
    /// all other cars, obstacles included. It records player one's position in the list for DAC.
    /// </summary>
    void getOpponents()
    {
        OpponentsVar = new List<IRDSCarControllerAI>();
        opponentsQty = 0;
        if (navigateToWaypoints.GetManager().OpponentsVar.Count != 0)
        {
            foreach (IRDSCarControllerAI opponents in navigateToWaypoints.GetManager().OpponentsVar)
            {
                if (gameObject.GetInstanceID() != opponents.gameObject.GetInstanceID())
                {
                    if (opponents.playerNumber == 0)
                    {
                        // Taken before the add, so it is the index player one will get in
                        // OpponentsVar.
                        player1IndexDAC = OpponentsVar.Count;
                    }
                    if (opponents.carInputs.GetDrivetrain() || opponents.isExternalCarPhysics)
                    {
                        OpponentsVar.Add(opponents);
                    }
                    opponentsQty++;
                }
            }
        }

    }

    /// <summary>
    /// Starts a new lap clock; raceStartTime is left as it is.
    /// </summary>
    public void TimerStart()
    {
        startTime = Time.time;
    }

    /// <summary>
    /// Stores the lap time and lets AI-steered cars choose their next sub-track again.
    /// </summary>
    public void getEllapsedTime()
    {
        ellapsedTime = Time.time - startTime;

        if (navigateToWaypoints.GetManager().mainManager.Count != 0)
        {
            if (!carInputs.GetCarPilot() || autoSteering)
            {
                if (!copMode || copPatrolMode)
                {
                    SubTrackChoose();
                }
            }
        }
    }

    /// <summary>
    /// Recomputes grip from the wheels. kFriction[0] is the lowest non-zero lateral friction and
    /// kFriction[1] the mean braking friction. It also builds tireBrakeForce from brake torque per
    /// radius over mass, sets the slip flags and finds the lowest b[2] for tyre wear. Before Start
    /// completes it estimates grip from tyre curve coefficients and each wheel's share of mass,
    /// scaled by the ground's dynamicFriction (1 with no material).
    /// </summary>
    private void getFriction()
    {
        float minFriction = float.MaxValue;
        float minTireWear = float.MaxValue;

        kFriction[0] = 0;
        kFriction[1] = 0;
        tireSlipAngle = false;
        tireSlipRatio = false;
        float rForce = 0;

        for (int i = 0; i < wheels.Length; i++)
        {
            rForce += wheels[i].GetNormalForce();

            // A wheel past its slip limit sets tireSlipAngle (throttle cut); past 30% of it sets
            // tireSlipRatio (steering boost).
            tireSlipAngle = Mathf.Abs(wheels[i].slipAngle / wheels[i].maxAngle) > 1 ? true : tireSlipAngle;
            tireSlipRatio = Mathf.Abs(wheels[i].slipAngle / wheels[i].maxAngle) > 0.3f ? true : tireSlipRatio;

            if (!doitOnce)
            {
                float oppN1 = wheels[i].massFraction * myBody.mass * gravity * 0.001f;
                float Cx1 = wheels[i].b[1] * oppN1 + wheels[i].b[2];

                float tirefriction = (wheels[i].GetHit().collider != null && wheels[i].GetHit().collider.sharedMaterial != null) ? wheels[i].GetHit().collider.sharedMaterial.dynamicFriction : 1;
                float Cx = Cx1 * oppN1 * tirefriction;

                float Cx2 = wheels[i].a[1] * oppN1 + wheels[i].a[2];
                float Cy = Cx2 * oppN1 * tirefriction;

                kFriction[1] += Cx / (oppN1 * 1000f);
                kFriction[0] = Cy / (oppN1 * 1000f);

                if (kFriction[0] < minFriction && kFriction[0] != 0)
                {
                    minFriction = kFriction[0];
                }
            }
            else
            {
                kFriction[1] += wheels[i].friction1;
                kFriction[0] = wheels[i].friction;

                if (kFriction[0] < minFriction && kFriction[0] != 0)
                {
                    minFriction = kFriction[0];
                }
            }

            tireBrakeForce += wheels[i].brakeFrictionTorque / wheels[i].radius / Mathf.Max(wheels[i].radius / wheels[i].inertia / 0.09f, 0.95f);

            tyreWear = wheels[i].b[2];
            if (tyreWear < minTireWear)
            {
                minTireWear = tyreWear;
            }

        }
        tireBrakeForce /= mass;
        kFriction[1] /= wheels.Length;
        kFriction[0] = minFriction;
        tyreWear = minTireWear;
    }

    /// <summary>
    /// Counts time while the car is rolled between 80° and 280°, and with alwaysRespawn also while
    /// it is nearly stopped during the race. It respawns after resetTime, and alwaysRespawn also
    /// gives forward speed.
    /// </summary>
    void Check_If_Car_Is_Flipped()
    {

        if (alwaysRespawn)
        {
            if (IRDSStatistics.GetCanRace())
            {
                if ((carInputs.GetCarSpeed() < 1 && !endRace) || ((myTransform.localEulerAngles.z > 80 && myTransform.localEulerAngles.z < 280)))
                {
                    resetTimer += Time.deltaTime;
                }
                else
                {
                    resetTimer = 0;
                }
            }
            else
            {
                resetTimer = 0;
            }
        }
        else
        {

            if ((myTransform.localEulerAngles.z > 80 && myTransform.localEulerAngles.z < 280))
            {
                resetTimer += Time.deltaTime;
            }
            else
            {
                resetTimer = 0;
            }
        }

        if (resetTimer > resetTime)
        {
            FlipCar();
            if (alwaysRespawn)
            {
                myBody.velocity = myTransform.forward * respawnSpeed;
            }
        }
    }

    /// <summary>
    /// Tries a respawn, raises onRespawn even when the spot was taken, and returns whether the car
    /// was moved.
    /// </summary>
    public bool FlipCar()
    {
        bool spawned = CheckFlipCar();

        if (onRespawn != null)
        {
            onRespawn();
        }
        return spawned;
    }

    /// <summary>
    /// Respawns at the current waypoint, or pit waypoint, facing along it, or straight above the
    /// car. A sphere cast of 1.2 car lengths from 5 above checks for another "Player" car. If one
    /// is there, it returns false and retries about 0.1 s later through resetTimer. On success
    /// velocity, timers, offsets and gear 2 are reset. A trailer is parented during the move so it
    /// comes along.
    /// </summary>
    private bool CheckFlipCar()
    {
        Vector3 respawnPosition = Vector3.zero;

        if (respawnAtWP)
        {
            if (navigateToWaypoints.onPits)
            {
                respawnPosition = IRDSWPManager.waypointsPits[navigateToWaypoints.currentWaypointPit].position + (Vector3.up * respawnHeight);
            }
            else if (navigateToWaypoints.currentWaypointS > 0)
            {
                respawnPosition = navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypointS].position + (Vector3.up * respawnHeight);
            }
            else {
                // At waypoint 0 the last waypoint is used (0 + Count − 1), with a fixed height of
                // 0.5.
                respawnPosition = navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypointS + navigateToWaypoints.waypoints.Count - 1].position + (Vector3.up * 0.5f);
            }
        }
        else
        {
            respawnPosition = myTransform.position + Vector3.up * respawnHeight;
        }

        bool checkEmpty = false;

        while (!checkEmpty)
        {
            RaycastHit[] hit = Physics.SphereCastAll(respawnPosition + (Vector3.up * 5), carDepth * 1.2f, -Vector3.up, LOOKAHEAD_CONST + respawnHeight);
            bool occupied = false;
            for (int hitCount = 0; hitCount < hit.Length; hitCount++)
            {
                if (hit[hitCount].collider.transform.root.CompareTag("Player") && hit[hitCount].collider.transform.root != myTransform)
                {
                    occupied = true;
                }
            }
            if (occupied)
            {
                resetTimer = resetTime - 0.1f;
                Stucked = false;
                return false;
            }
            checkEmpty = true;
        }

        myTransform.position = respawnPosition;

        if (carInputs.trailer != null)
        {
            carInputs.trailer.transform.parent = myTransform;
            carInputs.trailer.transform.localRotation = Quaternion.identity;
        }

        if (navigateToWaypoints)
        {
            if (navigateToWaypoints.onPits)
            {
                myTransform.rotation = Quaternion.LookRotation(IRDSWPManager.waypointsPits[navigateToWaypoints.currentWaypointPit].forward);
            }
            else if (navigateToWaypoints.currentWaypointS > 0)
            {
                myTransform.rotation = Quaternion.LookRotation(navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypointS].forward);
            }
            else {
                myTransform.rotation = Quaternion.LookRotation(navigateToWaypoints.waypoints[navigateToWaypoints.currentWaypointS + navigateToWaypoints.waypoints.Count - 1].forward);
            }
        }
        else {
            myTransform.rotation = Quaternion.LookRotation(myTransform.forward);
        }

        myBody.velocity = Vector3.zero;
        myBody.angularVelocity = Vector3.zero;
        resetTimer = 0;
        unstuckTimer = 0;
        Stucked = false;
        inputTorque = 0;
        if (!isExternalCarPhysics)
        {
            drivetrain.gearWanted = 2;
            drivetrain.gear = 2;
        }
        else
        {
            carInputs.targetGearExtarnelPhysics = 2;
        }
        overtakeOffsetX = 0;
        sideCollisionOffsetX = 0;
        trackLimitOffsetX = 0;
        lineCorrectionOffsetX = 0;

        if (carInputs.trailer != null)
        {
            carInputs.trailer.transform.parent = null;
        }
        return true;
    }

    /// <summary>
    /// Places the car at a chosen waypoint, clamped into the list, optionally keeping its sideways
    /// offset and speed. The same occupied check as CheckFlipCar applies; if blocked it returns
    /// without moving. All waypoint pointers are then reset: the steering target is two ahead,
    /// wrapping to waypoint 2 near the end.
    /// </summary>
    public void RespawnAtWaypoint(int waypointToRespawn, bool useRelativePosition, bool resetSpeedToZero)
    {
        Vector3 respawnPosition = Vector3.zero;

        if (waypointToRespawn < 0)
        {
            waypointToRespawn = 0;
        }
        if (waypointToRespawn >= navigateToWaypoints.waypoints.Count)
        {
            waypointToRespawn = navigateToWaypoints.waypoints.Count - 1;
        }

        respawnPosition = navigateToWaypoints.waypoints[waypointToRespawn].position + (Vector3.up * respawnHeight);
        if (useRelativePosition)
        {
            respawnPosition += navigateToWaypoints.waypoints[waypointToRespawn].right * navigateToWaypoints.RelativeWaypointPositionSideways.x;
        }
        else
        {
            overtakeOffsetX = 0;
            sideCollisionOffsetX = 0;
            trackLimitOffsetX = 0;
            lineCorrectionOffsetX = 0;
        }



        bool checkEmpty = false;

        while (!checkEmpty)
        {
            RaycastHit[] hit = Physics.SphereCastAll(respawnPosition + (Vector3.up * 5), carDepth * 1.2f, -Vector3.up, LOOKAHEAD_CONST + respawnHeight);
            bool occupied = false;
            for (int hitCount = 0; hitCount < hit.Length; hitCount++)
            {
                if (hit[hitCount].collider.transform.root.CompareTag("Player") && hit[hitCount].collider.transform.root != myTransform)
                {
                    occupied = true;
                }
            }
            if (occupied)
            {
                resetTimer = resetTime - 0.1f;
                Stucked = false;
                return;
            }
            checkEmpty = true;
        }
        myTransform.position = respawnPosition;

        if (carInputs.trailer != null)
        {
            carInputs.trailer.transform.parent = myTransform;
            carInputs.trailer.transform.localRotation = Quaternion.identity;
        }

        if (navigateToWaypoints)
        {
            myTransform.rotation = Quaternion.LookRotation(navigateToWaypoints.waypoints[waypointToRespawn].forward);
        }

        if (resetSpeedToZero)
        {
            myBody.velocity = Vector3.zero;
            myBody.angularVelocity = Vector3.zero;
            if (!isExternalCarPhysics)
            {
                drivetrain.gearWanted = 2;
                drivetrain.gear = 2;
            }
            else
            {
                carInputs.targetGearExtarnelPhysics = 2;
            }
        }
        else {
            // Keeps the car's speed, now pointing along the new heading.
            myBody.velocity = (myTransform.forward * GetCarSpeed());
        }


        navigateToWaypoints.previousWaypointSteer = navigateToWaypoints.previousWaypoint = navigateToWaypoints.currentWaypointB = navigateToWaypoints.currentWaypointS = navigateToWaypoints.currentWaypointLaps = waypointToRespawn;
        navigateToWaypoints.currentWaypoint = (navigateToWaypoints.currentWaypointS + 2 < navigateToWaypoints.waypoints.Count) ? navigateToWaypoints.currentWaypointS + 2 : 2;
        navigateToWaypoints.currentWaypointLeftOnCar = navigateToWaypoints.managerCurrentWaypointLeft[navigateToWaypoints.currentWaypointS];
        navigateToWaypoints.currentWaypointRightOnCar = navigateToWaypoints.managerCurrentWaypointRight[navigateToWaypoints.currentWaypointS];
        navigateToWaypoints.currentWaypointLeft = navigateToWaypoints.managerCurrentWaypointLeft[navigateToWaypoints.currentWaypoint];
        navigateToWaypoints.currentWaypointRight = navigateToWaypoints.managerCurrentWaypointRight[navigateToWaypoints.currentWaypoint];

        if (carInputs.trailer != null)
        {
            carInputs.trailer.transform.parent = null;
        }
    }

    /// <summary>
    /// Stores a speed restriction range and sets yellowFlag, which stops overtakes except of
    /// obstacles.
    /// </summary>
    public void EnableSpeedRestriction(int firstWaypoint, int lastWaypoint, bool flag, float speedLimit)
    {
        firstWaypointSpdRest = firstWaypoint;
        lastWaypointSpdRest = lastWaypoint;
        yellowFlag = flag;
        spdLimit = speedLimit;
    }

    public void DisableSpeedRestriction()
    {
        firstWaypointSpdRest = 0;
        lastWaypointSpdRest = 0;
        yellowFlag = false;
        spdLimit = 0;
    }

    /// <summary>
    /// Formats seconds as text. Under an hour it is minutes:seconds:milliseconds, so 75.25 gives
    /// 01:15:250; from an hour up the days and hours fields are added. The {0:00} format pads to
    /// two digits only, so milliseconds show three digits when over 99.
    /// </summary>
    private string timeFormat(float ellapsedTime)
    {
        int d = 0; //days
        int h = 0; //hours
        int m = 0; //minutes
        int s = 0; //seconds
        int ms = 0; //milliSeconds
        float allSeconds = ellapsedTime;
        h = Mathf.FloorToInt(allSeconds / 3600);
        m = Mathf.FloorToInt((allSeconds - (h * 3600)) / 60);
        s = Mathf.FloorToInt(allSeconds - (h * 3600) - (m * 60));
        ms = Mathf.FloorToInt((allSeconds - (h * 3600) - (m * 60) - s) * 1000);
        string timeText;

        if (d == 0)
        {
            timeText = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", h, m, s, ms);
        }

        if (h == 0)
        {
            timeText = string.Format("{0:00}:{1:00}:{2:00}", m, s, ms);
        }
        else
        {
            timeText = string.Format("{0:00}:{1:00}:{2:00}:{3:00}:{4:00}", d, h, m, s, ms);
        }
        return timeText;
    }

    /// <summary>
    /// Sets opponentsQty from the manager's list less this car and reallocates every per-opponent
    /// array to it, clearing all per-opponent state. When that count differs from OpponentsVar
    /// (obstacles are present), a trigger sphere of radius frontCollDist is added once. When they
    /// match, the sphere is removed.
    /// </summary>
    public void UpdateOppQuantity()
    {
        opponentsQty = GetManager().OpponentsVar.Count - 1;

        if (opponentsQty != OpponentsVar.Count && obstacleSensor == null)
        {
            if (carInputs.GetDrivetrain() || isExternalCarPhysics)
            {
                obstacleSensor = myTransform.gameObject.AddComponent<SphereCollider>();
                obstacleSensor.isTrigger = true;
                obstacleSensor.radius = frontCollDist;
                // Adding a collider to the car's body shifts Unity's automatic centre of mass, so
                // it is set again.
                carInputs.SetCenterOfMass();
            }
        }
        else if (opponentsQty == OpponentsVar.Count)
        {
            Destroy(obstacleSensor);
            obstacleSensor = null;
        }

        width = new float[opponentsQty];
        opponentInRight = new bool[opponentsQty];
        opponentInLeft = new bool[opponentsQty];
        opponentInFront = new bool[opponentsQty];
        opponentColl = new bool[opponentsQty];
        overTakeOP = new bool[opponentsQty];
        catchdist = new float[opponentsQty];
        frontDistance = new float[opponentsQty];
        oppSpeed = new float[opponentsQty];
        sidedist = new float[opponentsQty];
        lastOvertakeTime = new float[opponentsQty];
        obstacleIsInRange = new bool[opponentsQty];
    }

    /// <summary>
    /// One recorded pose of a cop's target: position and rotation, and the speed to follow it at
    /// (MaxValue when unlimited).
    /// </summary>
    public struct IRDSCopTrails
    {
        public Vector3 position;
        public Quaternion rotation;
        public float speed;

        public IRDSCopTrails(Vector3 pos, Quaternion rot, float spd)
        {
            position = pos;
            speed = spd;
            rotation = rot;
        }
    }

    /// <summary>
    /// Chooses the next track for carrying on (0 main, j + 1 sub-track j) and stores it in
    /// nextTrack. Random picks 0 to Count inclusive. Fastest takes the sub-track with the largest
    /// average radius that beats its main section. Shortest takes the shortest one under a full
    /// main lap. Fastest_and_Shortest compares distance / average radius against the main section
    /// it replaces. The last three only choose from the main track and otherwise stay at 0.
    /// </summary>
    private void SubTrackChoose()
    {
        int p = 0;
        int mode = 0;

        switch (subTrackChoosedMode)
        {
            case SubTrackChooseModes.All:
                // Range with integers excludes the top, so this gives 0 to 3 and never repeats
                // All.
                mode = UnityEngine.Random.Range(0, 4);
                break;
            case SubTrackChooseModes.Fastest:
                mode = 1;
                break;
            case SubTrackChooseModes.Randomly:
                mode = 0;
                break;
            case SubTrackChooseModes.Shortest:
                mode = 2;
                break;
            case SubTrackChooseModes.Fastest_and_Shortest:
                mode = 3;
                break;
        }

        switch (mode)
        {
            case 0:
                p = UnityEngine.Random.Range(0, navigateToWaypoints.GetManager().mainManager.Count + 1);
                break;
            case 1:
                if (navigateToWaypoints.currentTrack == 0)
                {
                    float bestRadius = float.Epsilon;

                    for (int j = 0; j < navigateToWaypoints.GetManager().mainManager.Count; j++)
                    {
                        if (navigateToWaypoints.GetManager().mainManager[j].avarageRadiusForSpeedSubTrack > bestRadius && navigateToWaypoints.GetManager().mainManager[j].avarageRadiusForSpeedSubTrack > navigateToWaypoints.GetManager().mainManager[j].avarageRadiusForSpeedMainTrack)
                        {
                            bestRadius = navigateToWaypoints.GetManager().mainManager[j].avarageRadiusForSpeedSubTrack;
                            p = j + 1;
                        }
                    }
                }
                break;
            case 2:
                float shortestDistance = float.MaxValue;
                if (navigateToWaypoints.currentTrack == 0)
                {
                    for (int j = 0; j < navigateToWaypoints.GetManager().mainManager.Count; j++)
                    {
                        if (navigateToWaypoints.GetManager().mainManager[j].myTotalDistance < shortestDistance && navigateToWaypoints.GetManager().mainManager[j].myTotalDistance < IRDSWPManager.SegmentDistanceFromStart[waypointscharged.waypointsSerialized.Count - 1])
                        {
                            shortestDistance = navigateToWaypoints.GetManager().mainManager[j].myTotalDistance;
                            p = j + 1;
                        }
                    }
                }
                break;
            case 3:
                if (navigateToWaypoints.currentTrack == 0)
                {
                    float bestTime = float.MaxValue;

                    for (int j = 0; j < navigateToWaypoints.GetManager().mainManager.Count; j++)
                    {
                        float subtrackTime = navigateToWaypoints.GetManager().mainManager[j].myTotalDistance / navigateToWaypoints.GetManager().mainManager[j].avarageRadiusForSpeedSubTrack;
                        float maintrackTime = (waypointscharged.SegmentDistanceFromStart1[navigateToWaypoints.GetManager().mainManager[j].myRealMainTrackEndWaypoint] - waypointscharged.SegmentDistanceFromStart1[navigateToWaypoints.GetManager().mainManager[j].myRealMainTrackInitialWaypoint]) / navigateToWaypoints.GetManager().mainManager[j].avarageRadiusForSpeedMainTrack;
                        if (subtrackTime < bestTime && subtrackTime < maintrackTime)
                        {
                            // The stored best uses the sub-track's last segment distance, which
                            // may differ from myTotalDistance in the test.
                            bestTime = navigateToWaypoints.GetManager().mainManager[j].SegmentDistanceFromStart1[navigateToWaypoints.GetManager().mainManager[j].numSegments - 1] / navigateToWaypoints.GetManager().mainManager[j].avarageRadiusForSpeedSubTrack;
                            p = j + 1;
                        }
                    }
                }
                break;
        }
        navigateToWaypoints.nextTrack = p;
    }

    /// <summary>
    /// Callbacks raised by this class: lap completion when leaving pits across the line, race end,
    /// the start, respawn, and the start and end of unstuck.
    /// </summary>
    public delegate void OnLapCompleted();
    public delegate void OnLapCompletedValue(int lap);
    public delegate void OnRaceEnd();
    public delegate void OnRaceStart();
    public delegate void OnRespawn();
    public delegate void OnUnStucked();
    public delegate void OnUnstuck();

    /// <summary>
    /// Reallocates every per-opponent array to the current OpponentsVar count after a car is
    /// removed, so indexes line up again. All per-opponent state is cleared.
    /// </summary>
    private void UpdateOppVarsQty()
    {
        opponentColl = new bool[OpponentsVar.Count];
        opponentInLeft = new bool[OpponentsVar.Count];
        opponentInRight = new bool[OpponentsVar.Count];
        opponentInFront = new bool[OpponentsVar.Count];
        width = new float[OpponentsVar.Count];
        overTakeOP = new bool[OpponentsVar.Count];
        catchdist = new float[OpponentsVar.Count];
        frontDistance = new float[OpponentsVar.Count];
        oppSpeed = new float[OpponentsVar.Count];
        sidedist = new float[OpponentsVar.Count];
        lastOvertakeTime = new float[OpponentsVar.Count];
        obstacleIsInRange = new bool[OpponentsVar.Count];
    }
}
