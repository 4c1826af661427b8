/*
 * Holds race setup values as public fields: track, laps, race mode, AI count and level range,
 * driver aids, respawn, cop, nitro, flag and grid options, plus per-driver tuning and control
 * mappings. DriversSettings, AICarsDrivers, IRDSControlAsigment and IRDSOtherPlayers are
 * serializable data classes nested in the singleton's fields, so Unity stores them along with it.
 * The singleton's only logic runs in Awake. When destroy is false, the object survives scene
 * loads, so settings made in one scene are still there after another loads. With the default of
 * true, it is unloaded with its scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AI driver tuning values, each stored as a Min and Max pair. Every default keeps Min at or below
/// Max, and several pairs start equal, such as shiftUpFactor at 0.95 for both, so they span a range
/// of zero width.
/// </summary>
[Serializable()]
public class DriversSettings
{
	public float humanErrorMin;
	public float humanErrorMax;
	/// <summary>
	/// Only this mode and LookAheadConst are single values rather than Min/Max pairs; the mode
	/// defaults to Fastest.
	/// </summary>
	public IRDSCarControllerAI.SubTrackChooseModes subTrackChoosedMode = IRDSCarControllerAI.SubTrackChooseModes.Fastest;
	public float AggressivenessOnBrakeMin = 1;
	public float AggressivenessOnBrakeMax = 1.2f;
	public float speedSteeringFactorMin = 2;
	public float speedSteeringFactorMax = 3.5f;
	public float LOOKAHEAD_FACTORMin = 1;
	public float LOOKAHEAD_FACTORMax = 1;
	public float LookAheadConst = 10;
	public float CorneringSpeedFactorMin = 1.5f;
	public float CorneringSpeedFactorMax = 1.6f;
	public float maxDriftAngleMin = 0.8f;
	public float maxDriftAngleMax = 5;
	public float driftingThrotleFactorMin = 0.3f;
	public float driftingThrotleFactorMax = 0.5f;
	public float steeringDriftFactorMin = 0.1f;
	public float steeringDriftFactorMax = 0.35f;
	public float sideAvoidingFactorMin = 1;
	public float sideAvoidingFactorMax = 1;
	public float collisionSideFactorMin = 1;
	public float collisionSideFactorMax = 1;
	public float overtakeFactorMin = 1;
	public float overtakeFactorMax = 1;
	/// <summary>
	/// Defaults run from -3 to 1, so this pair may hold negative values.
	/// </summary>
	public float overtakeSpeedDiferenceMin = -3;
	public float overtakeSpeedDiferenceMax = 1;
	/// <summary>
	/// These four values bound two ranges: the minimum increment lies in 0.015 to 0.03 and the
	/// maximum increment in 0.03 to 0.035. With the defaults the two ranges meet at 0.03 and do not
	/// overlap beyond it.
	/// </summary>
	public float overtakeOffsetIncrementMinMin = 0.015f;
	public float overtakeOffsetIncrementMinMax = 0.03f;
	public float overtakeOffsetIncrementMaxMin = 0.03f;
	public float overtakeOffsetIncrementMaxMax = 0.035f;
	public float backToLineIncrementMin = 0.01f;
	public float backToLineIncrementMax = 0.012f;
	public float shifFactorMin = 0.35f;
	public float shifFactorMax = 0.55f;
	public float shiftUpFactorMin = 0.95f;
	public float shiftUpFactorMax = 0.95f;
	public float tyrechangePorcentageMin = 0.1f;
	public float tyrechangePorcentageMax = 0.25f;
	public float fuelloadPorcentageMin = 0.1f;
	public float fuelloadPorcentageMax = 0.25f;
	public float FullAccelMaringMin = 1;
	public float FullAccelMaringMax = 2;
	public float frontCollDistMin = 50;
	public float frontCollDistMax = 100;
	public float backCollDistMin = 25;
	public float backCollDistMax = 50;
	public float sideMarginMin = 0.2f;
	public float sideMarginMax = 0.3f;
	public float heightMarginMin = 5;
	public float heightMarginMax = 10;
	public float LENGTH_MARGINMin = 0.5f;
	public float LENGTH_MARGINMax = 1;
	public float SIDE_MARGINMin = 0.2f;
	public float SIDE_MARGINMax = 0.25f;
	public float offTrackThrottleMulpilierMin = 1;
	public float offTrackThrottleMulpilierMax = 1;
	public float jumpThrottleMulpilierMin = 1;
	public float jumpThrottleMulpilierMax = 1;
	public float jumpThrottleTimeMin = 0.5f;
	public float jumpThrottleTimeMax = 0.5f;
	/// <summary>
	/// Defaults are symmetric around zero, -25 to 25, so negative values are expected here.
	/// </summary>
	public float trgtDistFromPlayerMin = -25;
	public float trgtDistFromPlayerMax = 25;
	public float trgtDistPlayerThresholdMin = 25;
	public float trgtDistPlayerThresholdMax = 50;
	/// <summary>
	/// These DAC pairs bound a min and a max per quantity in the same nested way. For example,
	/// minAgressOnBrkDAC at 0.5 to 0.8 sits below maxAgressOnBrkDAC at 1 to 2.
	/// </summary>
	public float minAgressOnBrkDACMin = 0.5f;
	public float minAgressOnBrkDACMax = 0.8f;
	public float maxAgressOnBrkDACMin = 1;
	public float maxAgressOnBrkDACMax = 2;
	public float minCornerSpdFctrDACMin = 0.8f;
	public float minCornerSpdFctrDACMax = 1.1f;
	public float maxCornerSpdFctrDACMin = 1.5f;
	public float maxCornerSpdFctrDACMax = 2;
}

/// <summary>
/// One car-to-driver entry. driverSettings is created at construction, so a fresh entry carries the
/// DriversSettings defaults instead of null, and carColor starts white.
/// </summary>
[Serializable()]
public class AICarsDrivers
{
	public string car;
	public string driverName;
	public Color carColor = Color.white;
	public int gridPosNumber;
	public bool useOwnSettings;
	public bool showSettings;
	public DriversSettings driverSettings = new DriversSettings();
}

/// <summary>
/// Input mapping for one player: axis and button names as strings, keyboard alternatives as KeyCode
/// values, and press and release times per control.
/// </summary>
[Serializable()]
public class IRDSControlAsigment
{
	public float veloSteerReleaseTime;
	public IRDSPlayerControls.ControlType controlType;
	public bool overrideThrottleAxis;
	public bool overrideBrakeAxis;
	public int mobileControlSelected;
	public bool useGearShifter;
	public bool useCarInputControls;
	public bool combinedAxisPedals;
	public float throttleTime = 1;
	public float throttleTimeTraction = 10;
	public float throttleReleaseTime = 0.5f;
	public float throttleReleaseTimeTraction = 0.1f;
	public float steerTime = 1.2f;
	public float veloSteerTime = 0.1f;
	public float steerReleaseTime = 0.6f;
	public float steerCorrectionFactor = 4;
	public string steeringAxis = "Horizontal";
	/// <summary>
	/// Both steering buttons default to the steering axis name, and the throttle and brake buttons
	/// likewise default to their axis names. By default, each button entry names the same input as
	/// its axis.
	/// </summary>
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
	
	public KeyCode throttleKey = KeyCode.UpArrow;
	public KeyCode altThrottleKey = KeyCode.LeftShift;
	public KeyCode brakesKey = KeyCode.DownArrow;
	public KeyCode leftKey = KeyCode.LeftArrow;
	public KeyCode rightKey = KeyCode.RightArrow;
	public KeyCode handbrakeKey = KeyCode.Space;
	public KeyCode shiftUpKey = KeyCode.A;
	public KeyCode shiftDownKey = KeyCode.Z;
	public KeyCode clutchKey = KeyCode.S;
	public float clutchTime = 1;
	public float clutchReleaseTime = 0.5f;
	public float handbrakeTime = 1;
	public float handbrakeReleaseTime = 1;
	public KeyCode startEngineKey = KeyCode.Q;
	public string startEngineButton = "StartEngine";
	public KeyCode nitroKey = KeyCode.LeftControl;
	public string nitroButton = "Nitro";
	public KeyCode activateSirenKey = KeyCode.E;
	public string activateSirenButton = "Siren";
	
	/// <summary>
	/// Created empty at declaration, so a new mapping holds no mobile controls rather than a null
	/// list. gearShifterButtons below follows the same rule.
	/// </summary>
	public List<IRDSPlayerControls.IRDSMobileControlers> mobileControls = new List<IRDSPlayerControls.IRDSMobileControlers>();
	
	
	/// <summary>
	/// One raw-input holder per analogue input (steer, throttle, brake and clutch), each built at
	/// declaration.
	/// </summary>
	[SerializeField()]
	public IRDSPlayerControls.IRDSAnalogueRawInputs steerRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
	[SerializeField]
	public IRDSPlayerControls.IRDSAnalogueRawInputs throttleRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
	[SerializeField]
	public IRDSPlayerControls.IRDSAnalogueRawInputs brakeRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
	[SerializeField]
	public IRDSPlayerControls.IRDSAnalogueRawInputs clutchRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
	
	// new input system for gear shifter
	public List<string> gearShifterButtons = new List<string>();
}

/// <summary>
/// Per-player set of the options the singleton also holds at top level: name, car, colors, aids and
/// their strengths, grid position and control mapping. Entries of otherPlayers use this type.
/// </summary>
[Serializable()]
public class IRDSOtherPlayers
{
	public string playerName;
	public Color32[] selectedCarColor;
	public string selectedCar = string.Empty;
	public bool controlDigital;
	public bool automaticGearShifting;
	public bool pitsAutoPilot;
	public bool autoSteering;
	public bool autoBrake;
	public bool autoThrottle;
	public int gridPosNumber;
	public bool automaticClutch = true;
	public bool startEngineOnStart = true;
	public bool imACop;
	public string preferredCameraView = string.Empty;
	public bool enableTCL = true;
	/// <summary>
	/// Aid strengths share their defaults with the singleton's own fields: tcl 0.45, abs 0.4, esc 1
	/// and steerHelp 0.01.
	/// </summary>
	public float tcl = 0.45f;
	public float tclMinSpd = 1;
	public bool enableABS = true;
	public float abs = 0.4f;
	public bool enableESC = true;
	public float esc = 1;
	public bool enableSteerHelp = true;
	public float steerHelp = 0.01f;
	[SerializeField()]
	public IRDSControlAsigment controlAsigments;
}

/// <summary>
/// Has no behavior beyond Awake, so the field initializers below are only the values a newly added
/// component starts with; values saved in the scene replace them.
/// </summary>
public class IRDSLevelLoadVariables : CustomUnitySingleton<IRDSLevelLoadVariables> 
{
	public bool respwanActive = true;
	public bool respawnAtWP = true;
	public float respawnTime = 3;
	public float unstuckTime = 2;
	public bool initialPreviewOnRace;
	public string[] driversNames;
	public string playerName;
	public string selectedCar = string.Empty;
	public int numberOfAiCars;
	public int levelOfAICarsMin;
	public int levelOfAICarsMax;
	public Color32[] selectedCarColor;
	public Color32[] carAiColors;
	public int trackToRace;
	public bool threeWideStyle;
	public int laps;
	public bool controlDigital;
	public bool automaticClutch = true;
	public bool automaticGearShifting;
	public bool pitsAutoPilot;
	public bool disableDamage;
	public bool autoSteering;
	public bool autoBrake;
	public bool autoThrottle;
	public bool startEngineOnStart = true;
	public bool AIcarDemo;
	public Shader[] carShader;
	public string[] shaderColorPropertyName;
	public string[] carsFolders;
	public bool activateNitro;
	public bool activateCopMode;
	public int numberOfCops;
	public int fuelComsumptionMultiplier = 1;
	public string preferredCameraView = string.Empty;
	public string[] copCarsFolders;
	public bool useRandomCopCarsColors;
	public bool spawnCopsAtRandomPos;
	public bool destroy = true;
	public bool randomAIDrivers = true;
	public bool activateNitroForAI = true;
	public bool activateNitroForPlayers = true;
	public float agresivenessMultiplier = 1;
	public float copBrakeRange = 10;
	public float copLockOnDistance = 5;
	public float copPatrolSpeed = 27;
	public bool dontAddCops = true;
	public int gridPosNumber;
	public bool randomGrid = true;
	public bool randomGridAI = true;
	public bool imACop;
	public float initialViewSpeed = 50;
	[SerializeField()]
	public DriversSettings[] driverSettings;
	public bool assignCarsToAIDrivers;
	[SerializeField()]
	public List<AICarsDrivers> carsDrivers;
	[SerializeField()]
	public IRDSControlAsigment controlAsigments;
	[SerializeField()]
	public IRDSOtherPlayers[] otherPlayers;
	public IRDSManager.RaceModes raceModes;
	public bool lastManStandingIsByTime;
	public float lastManStandingCounterTime = 25;
	public GameObject flag;
	public GameObject[] CarsForRace;
	public GameObject[] copsForRace;
	public bool enableDAC;
	public bool addDriverNamesOnTopOfCars;
	public GameObject driverNameslabel;
	public Quaternion flagRotation = Quaternion.identity;
	public bool flagByWaypoint = true;
	public Vector3 flagInitialPosition = new Vector3(0, 0, 0);
	public int flagInitialWaypoint = 10;
	public bool enableTCL = true;
	public float tcl = 0.45f;
	public float tclMinSpd = 1;
	public bool enableABS = true;
	public float abs = 0.4f;
	public bool enableESC = true;
	public float esc = 1;
	public bool enableSteerHelp = true;
	public float steerHelp = 0.01f;
	public Vector3 labelOffset = new Vector3(0, 0.2f, 0);
	public float lapCounterWidth = 50;
	public bool uniquePlayersCars = false;
	public bool uniqueAICars = false;
	public bool alwaysRespawnPlayers = false;
	public bool alwaysRespawnAI = false;
	public float respawnSpeed = 15;
	public bool overrideNitroInputPlayer = false;
	public bool overrideNitroInputAI = false;
	/// <summary>
	/// Assigning 0 through LayerMask's implicit int conversion gives an empty mask with no layers
	/// selected.
	/// </summary>
	public LayerMask dnfLayer = 0;
	public bool dnfCarsOnOtherLayer = false;
	public bool instantiateCarsManually = false;
	public float respawnHeight = 0.5f;
	public bool preloadCarsEnabled = false;
	/// <summary>
	/// Both preload lists start empty, one for race cars and one for cop cars; each entry groups
	/// paths under a folder name.
	/// </summary>
	[SerializeField()]
	public System.Collections.Generic.List<IRDSCarsPaths> preloadedCarsPath = new System.Collections.Generic.List<IRDSCarsPaths>();
	[SerializeField()]
	public System.Collections.Generic.List<IRDSCarsPaths> preloadedCopsCarsPath = new System.Collections.Generic.List<IRDSCarsPaths>();
	public float captureTheFlagHitStrength = 1;
	public bool startRaceManually = false;
	public enum RaceStartType
	{
		Standing,
		Rolling
	};
	public RaceStartType raceStartType;
	public float rollingStartInitialSpeed = 20;
	public float rollingStartSpeedRestriction = 20;
	public bool disableRacingLine = false;

	/// <summary>
	/// One preload folder: its name, the paths inside it (starting as an empty list), and three
	/// flags that all default to true, one overall and one each for AI and players.
	/// </summary>
	[System.Serializable()]
	public class IRDSCarsPaths
	{
		public string folderName;
		public List<string> preloadedCarsPath = new List<string>();
		public bool enabled = true;
		public bool enabledForAI = true;
		public bool enabledForPlayers = true;
	}

	/// <summary>
	/// Passes the serialized destroy flag to getDestroyed when the component loads, which happens
	/// before any Start in the scene.
	/// </summary>
	void Awake()
	{
		getDestroyed(destroy);
	}

	/// <summary>
	/// With destroyOBJ false, DontDestroyOnLoad keeps this object across scene loads; with true,
	/// nothing happens and the object goes away with its scene. Unity applies this only to root
	/// objects.
	/// </summary>
	private void getDestroyed(bool destroyOBJ)
	{
		if(!destroyOBJ)
		{
			DontDestroyOnLoad(transform.gameObject);		
		}
	}

}
