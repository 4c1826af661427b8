/*
 * Keeps the track setup for a race: a list of subtrack records with waypoint transforms,
 * per-segment arrays and checkpoints. It also holds the race mode and references to the waypoint
 * manager, GUI, statistics and countdown components. Awake publishes this component in the static
 * instance field, so when several exist, the last one to awake is stored. Start then clears
 * settings that belong to other modes. lastManStandingIsByTime goes false unless the mode is
 * LastManStanding, and checkPointStartTime becomes -1 unless the mode is CheckPoints.
 */
using UnityEngine;
using System.Collections.Generic;

public class IRDSManager : MonoBehaviour 
{
	[SerializeField()]
	public List<IRDSSubTrackData> mainManager = new List<IRDSSubTrackData>();
	
	public float roadWidth;
	
	public IRDSWPManager waypointsManager;
	
	public Object[] logos;
	
	public IRDSPlaceMarkers script;
	
	public BoxCollider[] pitEntranceExit;
	
	public IRDSCarGUI carGui;
	
	public IRDSStatistics stadistics;
	
	public GUIText initialCounter;
	public IRDSInitialCounter initialCounterVars;
	
	public bool showGUI;
	
	public GameObject markersContainer;
	
	public int currentTrackEdited;
	
	public bool showToolTips = true;
	public int selected = 100;
	public int selectedPoints = 100;
	public int selectedSubSettings = 100;
	public bool hideGUI = true;
	public RaceModes raceModes;
	public bool lastManStandingIsByTime;
	public float lastManStandingCounterTime = 25;
	public List<IRDSCarControllerAI> OpponentsVar = new List<IRDSCarControllerAI>();
	public float checkPointStartTime = 50;
	public int subtrackOptions = 100;

	/// <summary>
	/// Static, so one value serves every scene and every reader; each Awake overwrites it.
	/// </summary>
	public static IRDSManager instance;
	
	public bool editMode;
	public float markersRefreshrate = 0.2f;
	public bool addTrackLimitAndRacingLine;
	public bool showSplineControlPoints =  true;
	public bool showMoveRotateHandles = true;
	public bool showHandlesForSelected = true;
	
	/// <summary>
	/// Per-subtrack record: container objects, per-segment arrays whose names end in 1, serialized
	/// waypoint lists and main-track link indices. For a new record, numSegments starts at 1000,
	/// dataNotProcessed starts true and checkPoints starts as an empty list.
	/// </summary>
	[System.Serializable()]
	public class IRDSSubTrackData
	{
		public GameObject trackCenterContainer;
		public GameObject racingLine;
		public GameObject trackCenter;
		public GameObject waypointContainer;
		public GameObject trackRightContainer;
		public GameObject trackLeftContainer;
		public GameObject subTrackContainer;
		public GameObject checkPointsContainer;
		public float[] SegmentDistanceFromStart1;
		public int numSegments = 1000;
		public bool dataNotProcessed = true;
		public float[] radius1;
		public float[] radiusHill1;
		public float[] radiusPit1;
		public float[] bankedAngle1;
		public int[] currentWaypointLeft1;
		public int[] currentWaypointRight1;
		public Color redLineColor = Color.red;
		public Color trackLimitsColor = Color.yellow;
		
		public bool processAllData;
		public List<Transform> waypointsSerialized;
		public List<Transform> waypointsRightSerialized;
		public List<Transform> waypointsLeftSerialized;
		public List<Transform> waypointsPitsSerialized;
		
		public int mainTrackInitialWaypoint;
		public int mainTrackEndWaypoint;
		public bool isMainTrack;
		
		public int myMainTrackInitial;
		public int myMainTrackEnd;
	    
		public float totalSubTrackDisance;
	    
		public float avarageRadiusForSpeedSubTrack;
		public float avarageRadiusForSpeedMainTrack;
		
		public bool isOpen = true;
		
		public int myRealMainTrackInitialWaypoint;
		public int myRealMainTrackEndWaypoint;
		public float myTotalDistance;
		public BoxCollider myEntrance;
		public int myEntrancePlace;
		
		public int copEntranceWP;
		public int myEntranceWP;
		
		public List<IRDSCheckPoints> checkPoints = new List<IRDSCheckPoints>();
	}
	
	public enum RaceModes
	{
		Circuit,
		LastManStanding,
		CheckPoints,
		CaptureTheFlag,
		SpeedTrap,
		Sprint
	};

	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		if(raceModes != RaceModes.LastManStanding)
		{
			lastManStandingIsByTime = false;
		}
		
		if(raceModes != RaceModes.CheckPoints)
		{
			checkPointStartTime = -1;
		}
	}
	
	
	

}
