/*
 * Turns a track laid out as scene transforms (racing line, left and right limits, pit line and
 * sub-tracks held by the root IRDSManager) into per-waypoint arrays: distance from start, curve
 * radius, hill radius, banking and nearest limit points. Awake runs ProcessTrackData once while
 * dataNotProcessed is set, which drives ProcessLine through ProcessDistances, GetRadius,
 * GetRadiusHill, GetNearWaytpointTrackLimit and GetForwardAngle, and stores results in serialized
 * fields ending in 1. Awake then copies those fields into static fields that every instance
 * shares, so the last instance to wake decides what readers see. ProcessDistances writes the
 * static scratch arrays SegmentDistance, SegmentDistanceC and segmentsIsCurve that GetRadius reads
 * next, so each line must be measured right before its radii are computed. In the editor,
 * OnDrawGizmos draws the lines colored by radius and ActivateMarkerRenderers shows or hides marker
 * meshes to follow EditMode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using System.Linq;

[Serializable]
public class IRDSWPManager : MonoBehaviour
{
    #region Variables
    public bool AutoClose = true;

    /// <summary>
    /// Each entry's transform and all its descendants get their markers toggled along with the
    /// containers in ActivateMarkerRenderers; the array is read through Length, so it must be
    /// assigned.
    /// </summary>
    public Transform[] AditionalPointsToShow;

    /// <summary>
    /// Shared by all instances; Awake points them at this instance's serialized lists, or at lists
    /// rebuilt from the scene hierarchy when those hold fewer than two entries.
    /// </summary>
    public static List<Transform> waypoints;
    public static List<Transform> waypointsRight;
    public static List<Transform> waypointsLeft;

    public static List<Transform> waypointsPits;

    private Vector3[] pts;

    public bool pitsActive = true;
    public bool waypointscreated = false;
    public bool CalculateBanked;

    private int gizmoDrawCount = 0;

    /// <summary>
    /// ProcessTrackData overwrites this with the racing line's waypoint count, so the inspector
    /// value only stands until the data has been processed.
    /// </summary>
    public int numSegments = 1000;
    /// <summary>
    /// Inspector pit settings; Awake copies them into the static pitEntrance, pitExit,
    /// numsegmentsPit, pitoffset, pitMaxSpeed and pitStopSector, which is where GetPitMaxSpeed
    /// reads.
    /// </summary>
    public int pitEntrance1 = 1990, pitExit1 = 60, numsegmentsPit1 = 25;
    public float pitoffset1 = 1.5f;
    public float pitMaxSpeed1 = 10;
    public int pitStopSector1 = 25;
    public GameObject trackCenterContainer;

    public GameObject waypointContainer;
    public GameObject waypointPitsContainer;

    public GameObject trackRightContainer;
    public GameObject trackLeftContainer;

    public GameObject roadCameraPositionContainer;
    #endregion

    public static Vector3 waypointsDistanceLeft;
    public static Vector3 waypointsDistanceRight;

    public static float trackWidth = 25;

    #region Public Static Variables      
    /// <summary>
    /// SegmentDistanceFromStart, the radius arrays, bankedAngle and the nearest-limit arrays are
    /// filled in Awake from the serialized copies ending in 1. SegmentDistance, SegmentDistanceC
    /// and segmentsIsCurve are scratch that ProcessDistances rewrites for whichever line it
    /// measured last.
    /// </summary>
    public static float[] SegmentDistanceFromStart;
    public static float[] SegmentDistance;
    public static float[] SegmentDistanceC;

    /// <summary>
    /// Filled by ProcessTrackData for the main racing line only, using isHill.
    /// </summary>
    public static float[] SegmentDistanceHill;
    public static float[] SegmentDistanceHillC;

    public static int[] segmentsInCurve;
    public static int[] segmentsInSTR;
    public static bool[] segmentsIsCurve;

    public static float[] radius;
    public static float[] radiusPit;
    public static float[] radiusHill;
    /// <summary>
    /// One of "UP", "DOWN" or "STR" per racing-line waypoint, set from the height change to the
    /// next waypoint.
    /// </summary>
    public static string[] isHill;
    public static float[] bankedAngle;   
    public int initalPitNumber_;
    public int finalPitNumber_;

    public static int pitStopSector;    
    public static int initalPitNumber, finalPitNumber, pitEntrance, pitExit, numsegmentsPit;
    public static float pitoffset;
    public static float pitMaxSpeed;

    /// <summary>
    /// For each racing-line waypoint, the index into waypointsLeft or waypointsRight of the limit
    /// point GetNearWaytpointTrackLimit picked as nearest.
    /// </summary>
    public static int[] currentWaypointLeft, currentWaypointRight;

    public Mesh Marker;   
    public Material MarkerMaterial;

    public bool EditMode;

    public float Height;

    public static float[] currentWaypointLeftLimit, currentWaypointRightLimit ;


    #endregion

    #region Serialize Variables

    /// <summary>
    /// Scene references kept between sessions; Awake trusts a list only when it holds at least two
    /// entries.
    /// </summary>
    public List<Transform> waypointsSerialized = new List<Transform>();  
    public List<Transform> waypointsRightSerialized = new List<Transform>();  
    public List<Transform> waypointsLeftSerialized = new List<Transform>();

    public List<Transform> waypointsPitsSerialized = new List<Transform>();

    #endregion

  

    /// <summary>
    /// Results written by ProcessTrackData and kept with the scene; Awake publishes them to the
    /// static arrays of the same names without the trailing 1.
    /// </summary>
    public float[] SegmentDistanceFromStart1;
    public float[] radius1;
    public float[] radiusHill1;
    public float[] radiusPit1;
    public float[] bankedAngle1;
    public int[] currentWaypointLeft1, currentWaypointRight1;
    /// <summary>
    /// While true, Awake runs ProcessTrackData, which clears it at the end, so the arrays are
    /// computed once and then reused from the serialized fields.
    /// </summary>
    public bool dataNotProcessed = true;
    public bool processAllData = false;

    public bool copModeActive = false;

    public int mainTrackInitialWaypoint;
    public int mainTrackEndWaypoint;
    public bool isMainTrack;
    public int myMainTrackInitial;
    public int myMainTrackEnd;

    public GameObject trackCenter;
    public GameObject racingLine;
    public GameObject trackLimitRight;
    public GameObject trackLimitLeft;
    public GameObject pitLine;

    public GameObject checkPointsContainer;
    public GameObject defaultCheckPointModel;
    public List<IRDSCheckPoints> checkPoints = new List<IRDSCheckPoints>();

    public bool dnfCarsOnOtherLayer;
    public LayerMask dnfLayer = 0;


    public static float GetPitMaxSpeed()
    {
        return pitMaxSpeed;
    }

    #region Comon Track Functions
    public int GetNumsegments()
    {
        return numSegments;
    }

    public static List<Transform> GetWaypointsList()
    {
        return IRDSWPManager.waypoints;
    }

    public static List<Transform> GetWaypointsPitsList()
    {
        return IRDSWPManager.waypointsPits;
    }

    #endregion

    #region MonoFunctions
    void Awake()
    {
        // Processing runs first so the serialized arrays exist before the copies below publish
        // them into the statics.
        if (dataNotProcessed)
        {
            ProcessTrackData();
        }

        //Serialized to static variables
        SegmentDistanceFromStart = SegmentDistanceFromStart1;
        radius = radius1;
        radiusHill = radiusHill1;
        radiusPit = radiusPit1;
        currentWaypointLeft = currentWaypointLeft1;
        currentWaypointRight = currentWaypointRight1;
        bankedAngle = bankedAngle1;

        initalPitNumber = initalPitNumber_;
        finalPitNumber = finalPitNumber_;

        pitMaxSpeed = pitMaxSpeed1;
        pitEntrance = pitEntrance1;
        pitStopSector = pitStopSector1;
        pitExit = pitExit1;
        numsegmentsPit = numsegmentsPit1;
        pitoffset = pitoffset1;

        //Waypoints
        waypoints = waypointsSerialized;
        // With fewer than two waypoints the racing line is rebuilt from the "RacingLine" object;
        // if that is missing, the static list stays as the short serialized list.
        if (waypoints == null || waypoints.Count<2)
        {
            GetWaypoinsInitial();
        }       

        //Track Limits
        waypointsLeft = waypointsLeftSerialized;
        waypointsRight = waypointsRightSerialized;
        
        if (waypointsLeft == null || waypointsRight == null || waypointsRight.Count < 2 || waypointsLeft.Count < 2)
        {
            GetTrackLimitsInitial();
        }

        // With pits off, waypointsPits is not reassigned and keeps whatever value the static
        // already held.
        if (pitsActive)
        {
            waypointsPits = waypointsPitsSerialized;
            if (waypointsPits == null || waypointsPits.Count < 2)
            {
                GetWaypoinsPitsInitial();
            }

            pitMaxSpeed = pitMaxSpeed1;
            pitEntrance = pitEntrance1;
            pitExit = pitExit1;
            numsegmentsPit = numsegmentsPit1;
            pitoffset = pitoffset1;
        }
        
    }

    void Start()
    {
    }

    /// <summary>
    /// Looks for a child named "RacingLine" of this object's parent. GetComponentsInChildren
    /// returns the container itself first, so the loop starts at 1 and takes every active
    /// descendant in hierarchy order; the order of children therefore sets the driving order.
    /// Assigning back to waypointsSerialized makes the serialized and static fields refer to the
    /// same list.
    /// </summary>
    private void GetWaypoinsInitial()
    {
        Transform racingLine = transform.parent.Find("RacingLine");
        if (racingLine == null)
        {
            Debug.LogError("No racing line found, please Add the racing line on IRDSManager Object");
            // Debug.Break pauses play in the editor so the error is noticed; the method returns
            // with both lists unchanged.
            Debug.Break();
            return;
        }

        Transform[] pathTransforms = racingLine.GetComponentsInChildren<Transform>();
        waypoints = new List<Transform>();
        for (var i = 1; i < pathTransforms.Length; i++)
        {
            waypoints.Add(pathTransforms[i].transform);
        }

        waypointsSerialized = waypoints;
    }

    /// <summary>
    /// Same scheme as GetWaypoinsInitial for the object named "PitLine_Track" under the parent,
    /// filling waypointsPits and its serialized twin.
    /// </summary>
    private void GetWaypoinsPitsInitial()
    {
        Transform PitLine_Track = transform.parent.Find("PitLine_Track");
        if (PitLine_Track == null)
        {
            Debug.LogError("No Pit line found, please Add the Pit line on IRDSManager Object");
            Debug.Break();
            return;
        }

        Transform[] pathTransforms = PitLine_Track.GetComponentsInChildren<Transform>();
        waypointsPits = new List<Transform>();
        for (var i = 1; i < pathTransforms.Length; i++)
        {
            waypointsPits.Add(pathTransforms[i].transform);
        }

        waypointsPitsSerialized = waypointsPits;  
    }

    /// <summary>
    /// Both limit containers must be found before either list is rebuilt; when only the left one is
    /// missing, the trackLimitRight field is already set but neither list changes. Index 0, the
    /// container itself, is skipped for each side.
    /// </summary>
    private void GetTrackLimitsInitial()
    {

        Transform trackLimitRight = transform.parent.Find("trackLimitRight");
        if (trackLimitRight == null)
        {
            Debug.LogError("No trackLimitRight line found, please Add the racing line on IRDSManager Object");
            Debug.Break();
            return;
        }
        this.trackLimitRight = trackLimitRight.gameObject;

        Transform trackLimitLeft = transform.parent.Find("trackLimitLeft");
        if (trackLimitLeft == null)
        {
            Debug.LogError("No trackLimitLeft line found, please Add the racing line on IRDSManager Object");
            Debug.Break();
            return;
        }
        this.trackLimitLeft = trackLimitLeft.gameObject;
        waypointsRight = new List<Transform>();
        waypointsLeft = new List<Transform>();

        Transform[] pathTransforms = this.trackLimitRight.GetComponentsInChildren<Transform>();
        for (var i = 1; i < pathTransforms.Length; i++)
        {
            waypointsRight.Add(pathTransforms[i]);
        }

        pathTransforms = this.trackLimitLeft.GetComponentsInChildren<Transform>();
        for (var i = 1; i < pathTransforms.Length; i++)
        {
            waypointsLeft.Add(pathTransforms[i]);
        }

        waypointsLeftSerialized = waypointsLeft;
        waypointsRightSerialized = waypointsRight;
    }

    #endregion

    #region Editor Gizmos and Functions
    /// <summary>
    ///  Draw the editor lines to assit user in the  paths (Main methods of the editor)
    /// </summary>
    /// 
    public IRDSManager manager;

    /// <summary>
    /// Runs on every scene repaint in the editor. The main track is drawn only when trackCenter and
    /// both limit containers are set and EditMode is on; sub-track lines also need EditMode, while
    /// their join cubes are drawn regardless.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (manager == null)
        {
            // The manager is looked up lazily on the root object and cached; the sub-track section
            // below reads manager.mainManager.
            manager = transform.root.GetComponent<IRDSManager>();
        }

        if (trackCenter && trackRightContainer && trackLeftContainer)
        {
            int i = 0;
            Gizmos.color = Color.red;
            // These arrays hold the container at index 0, so a container with k children has
            // Length k + 1; that is why lengths are compared as Length - 1.
            Transform[] RightLimit = trackRightContainer.GetComponentsInChildren<Transform>();
            Transform[] LeftLimit = trackLeftContainer.GetComponentsInChildren<Transform>();

            // Arrays are resized to the waypoint count; radiusHill1 is then refreshed from each
            // waypoint's IRDSSpeedLimits during drawing, so this gizmo pass also updates the
            // serialized hill radii.
            if (radiusHill1 == null || radiusHill1.Length != waypointsSerialized.Count)
            {
                radiusHill1 = new float[waypointsSerialized.Count];
            }

            if (radius1 == null || radius1.Length != waypointsSerialized.Count)
            {
                radius1 = new float[waypointsSerialized.Count];
            }

            // length is the longest of the racing line, right limit and (below) pit line, so each
            // is walked to its own end; the i < Length checks stop shorter lines from drawing past
            // their end.
            int length = waypointsSerialized.Count >= RightLimit.Length - 1 ? waypointsSerialized.Count : RightLimit.Length - 1;

            bool isWaypointsEmpty = waypointsSerialized == null || waypointsSerialized.Count <= 1 || waypointsSerialized[0] == null ? true : false;

            Transform[] PitLine = new Transform[0];

            // A GameObject converts to true when it exists, so this is true when an object named
            // "PitLine_Track" is found in the loaded scenes.
            bool pitLineExists = GameObject.Find("PitLine_Track");

            if (pitsActive && pitLineExists)
            {
                if (pitLine == null)
                {
                    pitLine = GameObject.Find("PitLine_Track");
                }

                PitLine = pitLine.GetComponentsInChildren<Transform>();

                length = length >= PitLine.Length - 1 ? length : PitLine.Length - 1;
            }            

            if (EditMode)
            {
                for (i = 0; i < length; i++)
                {
                    Vector3 leftPoint = Vector3.zero;
                    Vector3 rightPoint = Vector3.zero;
                    if (i < RightLimit.Length)
                    {
                        rightPoint = RightLimit[i < RightLimit.Length ? i : 1].position;
                    }
                    if (i < LeftLimit.Length)
                    {
                        leftPoint = LeftLimit[i < LeftLimit.Length ? i : 1].position;
                    }

                    //PitLine
                    Vector3 PitLinPos = Vector3.zero;
                    if (pitsActive && pitLineExists)
                    {
                        PitLinPos = PitLine[i < PitLine.Length ? i : 0].position;
                    }

                    // Segments run from element i - 1 to element i, starting at i = 2.
                    if (!isWaypointsEmpty && i > 1 && i < length)
                    {
                        Vector3 waypointPoint = isWaypointsEmpty ? Vector3.zero : waypointsSerialized[i < waypointsSerialized.Count ? i : 0].position;

                        int waypointId = i - 1 < waypointsSerialized.Count ? i - 1 : 0;
                        IRDSSpeedLimits isp = waypointsSerialized[waypointId].GetComponent<IRDSSpeedLimits>();
                        radiusHill1[waypointId] = isp.hillRadius;

                        // f takes the hill radius when it is below float.MaxValue, else the curve
                        // radius. Red is oRATE = 300 / f and green rRATE = f / 300: f = 100 gives
                        // red 3, green 0.33; f = 300 gives 1 and 1; f = 900 gives 0.33 and 3, so
                        // tighter sections lean red and wider ones green.
                        float f = radiusHill1[waypointId] != float.MaxValue && radiusHill1[waypointId] < float.MaxValue ? radiusHill1[waypointId] : radius1[waypointId];
                        float rRATE = (f) / 300;

                        float oRATE = 300 / (f);

                        Gizmos.color = new Color(oRATE, rRATE, 0, 1);
                        Vector3 previousWaypointPoint = waypointsSerialized[waypointId].position;
                        Gizmos.DrawLine(previousWaypointPoint, waypointPoint);
                    }

                    // Track limits in yellow and the pit line in green use the same i - 1 to i
                    // pairing; an index beyond an array's end falls back to element 1 or 0.
                    if (i > 1 && i < length)
                    {
                        Vector3 previousRightPoint = Vector3.zero;
                        Vector3 previousLeftPoint = Vector3.zero;

                        Gizmos.color = Color.yellow;

                        if (i < RightLimit.Length)
                        {
                            previousRightPoint = RightLimit[i - 1 < RightLimit.Length ? i - 1 : 1].position;
                            Gizmos.DrawLine(previousRightPoint, rightPoint);
                        }                            

                        if (i < LeftLimit.Length)
                        {
                            previousLeftPoint = LeftLimit[i - 1 < LeftLimit.Length ? i - 1 : 1].position;
                            Gizmos.DrawLine(previousLeftPoint, leftPoint);
                        }

                        //PitLine
                        if (pitsActive && pitLineExists)
                        {
                            if (i < PitLine.Length)
                            {
                                Vector3 PitLinePos = PitLine[i - 1 < PitLine.Length ? i - 1 : 0].position;

                                Gizmos.color = Color.green;
                                Gizmos.DrawLine(PitLinePos, PitLinPos);
                            }
                        }
                    }
                }
                gizmoDrawCount++;

                //Auto Close functionality for waypoints
                if (AutoClose)
                {
                    if (waypointsSerialized.Count > 1)
                    {
                        Gizmos.color = Color.red;
                        Gizmos.DrawLine(isWaypointsEmpty ? Vector3.zero : waypointsSerialized[waypointsSerialized.Count - 1].position,
                            isWaypointsEmpty ? Vector3.zero : waypointsSerialized[1].position);
                    }

                    if (RightLimit.Length > 1)
                    {
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawLine(RightLimit[RightLimit.Length - 1].position, RightLimit[1].position);
                    }

                    if (LeftLimit.Length > 1)
                    {
                        Gizmos.DrawLine(LeftLimit[LeftLimit.Length - 1].position, LeftLimit[1].position);
                    }
                }

            }            
        }
     

        //Main Tracks
        if (manager.mainManager.Count > 0)
        {
            // Each sub-track entry with a trackCenter draws its own racing line and limits in its
            // redLineColor and trackLimitsColor; these arrays also hold the container at index 0.
            foreach(IRDSManager.IRDSSubTrackData wmST in manager.mainManager)
            {                
                if (wmST.trackCenter)
                {                   
                    int i = 0;                    
                    Gizmos.color = Color.red;

                    Transform[] RacingLine = wmST.racingLine.GetComponentsInChildren<Transform>();
                    Transform[] RightLimit = wmST.trackRightContainer.GetComponentsInChildren<Transform>();
                    Transform[] LeftLimit = wmST.trackLeftContainer.GetComponentsInChildren<Transform>();                    

                    int length = RacingLine.Length >= RightLimit.Length ? RacingLine.Length : RightLimit.Length;

                    // Length is read before the null checks, so these flags only guard against
                    // fewer than two elements and a missing first element.
                    bool isWaypointsEmpty = RacingLine.Length <= 1 || RacingLine == null || RacingLine[0] == null ? true : false;
                    bool isTrackLimitsEmpty = RightLimit.Length <= 1 || RightLimit == null || RightLimit[0] == null || LeftLimit.Length <= 1 || LeftLimit == null || LeftLimit[0] == null ? true : false;
                   

                    if (EditMode)
                    {
                        for (i = 0; i < length; i++)
                        {                           
                            if (i > 1 && i < length)
                            {                                
                                if (!isWaypointsEmpty)
                                {
                                    Gizmos.color = wmST.redLineColor;
                                    Vector3 waypointPoint = RacingLine[i < RacingLine.Length ? i : 0].position;
                                    Vector3 previousWaypointPoint = RacingLine[i - 1 < RacingLine.Length ? i - 1 : 0].position;
                                    Gizmos.DrawLine(previousWaypointPoint, waypointPoint);                                    
                                }

                                if (!isTrackLimitsEmpty)
                                {
                                    Vector3 leftPoint = LeftLimit[i < LeftLimit.Length ? i : 0].position;
                                    Vector3 rightPoint = RightLimit[i < RightLimit.Length ? i : 0].position;
                                    Vector3 previousRightPoint = RightLimit[i - 1 < RightLimit.Length ? i - 1 : 0].position;
                                    Vector3 previousLeftPoint = LeftLimit[i - 1 < LeftLimit.Length ? i - 1 : 0].position;
                                    
                                    Gizmos.color = wmST.trackLimitsColor;
                                    Gizmos.DrawLine(previousRightPoint, rightPoint);
                                    Gizmos.DrawLine(previousLeftPoint, leftPoint);
                                }

                            }
                        }
                        gizmoDrawCount++;
                    }

                    //Ini and End waypoints for Track Change Calculation
                    if(wmST.myMainTrackInitial==0)
                    {
                        // Cubes of size 2.5 mark where the sub-track leaves and rejoins. A
                        // myMainTrackInitial or myMainTrackEnd of 0 selects the main track's
                        // waypointsSerialized, a value n selects mainManager[n - 1];
                        // mainTrackInitialWaypoint and mainTrackEndWaypoint index into that list.
                        Gizmos.DrawCube(manager.waypointsManager.waypointsSerialized[wmST.mainTrackInitialWaypoint].transform.position, Vector3.one * 2.5f);
                        Gizmos.DrawCube((wmST.myMainTrackEnd == 0 ? manager.waypointsManager.waypointsSerialized : manager.mainManager[wmST.myMainTrackEnd - 1].waypointsSerialized)[wmST.mainTrackEndWaypoint].transform.position, Vector3.one * 2.5f);
                    }
                    else
                    {
                        Gizmos.DrawCube(manager.mainManager[(wmST.myMainTrackInitial - 1)].waypointsSerialized[wmST.mainTrackInitialWaypoint].transform.position, Vector3.one * 2.5f);
                        Gizmos.DrawCube((wmST.myMainTrackEnd == 0 ? manager.waypointsManager.waypointsSerialized : manager.mainManager[wmST.myMainTrackEnd - 1].waypointsSerialized)[wmST.mainTrackEndWaypoint].transform.position, Vector3.one * 2.5f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides marker meshes on every transform under the waypoint, pit, camera and track
    /// center containers, the containers themselves included, to follow EditMode, then records
    /// EditMode in previouseditMode. All these containers and manager must be assigned.
    /// </summary>
    public void ActivateMarkerRenderers()
    {
        Transform[] waypointsToActivate = waypointContainer.GetComponentsInChildren<Transform>();
        Transform[] cameraPositionsToActivate = roadCameraPositionContainer.GetComponentsInChildren<Transform>();
        Transform[] PitWaypointsToActivate = waypointPitsContainer.GetComponentsInChildren<Transform>();

        activateMeshWaypoints(waypointsToActivate, EditMode, false);
        activateMeshWaypoints(PitWaypointsToActivate, EditMode, false);
        activateMeshWaypoints(cameraPositionsToActivate, EditMode, false);

        activateMeshWaypoints(trackCenterContainer.GetComponentsInChildren<Transform>(), EditMode, false);

        // Each listed transform contributes itself and all its descendants.
        if (AditionalPointsToShow.Length != 0)
        {
            foreach (Transform pts in AditionalPointsToShow)
            {
                Transform[] tempCont = pts.GetComponentsInChildren<Transform>();

                activateMeshWaypoints(tempCont, EditMode, false);
            }
        }

        //Main Tracks
        if (manager.mainManager.Count > 0)
        {
            // Sub-tracks need a trackCenter to take part, as in OnDrawGizmos.
            foreach (IRDSManager.IRDSSubTrackData wmST in manager.mainManager)
            {
                if (wmST.trackCenter)
                {
                    Transform[] subTrackWaypoints = wmST.waypointContainer.GetComponentsInChildren<Transform>();
                    activateMeshWaypoints(subTrackWaypoints, EditMode, false);

                    activateMeshWaypoints(wmST.trackCenterContainer.GetComponentsInChildren<Transform>(), EditMode, false);
                }
            }
        }

        previouseditMode = EditMode;
    }

    private bool previouseditMode;

    /// <summary>
    ///  Draw the waypoint mesh
    /// </summary>
    void activateMeshWaypoints(Transform[] waypointsToActivate, bool activate, bool fromDrawGizmos)
    {

        foreach (Transform waypoint in waypointsToActivate)
        {
            if (!waypoint.gameObject.GetComponent<MeshFilter>())
            {
                waypoint.gameObject.AddComponent<MeshFilter>();
            }

            if (!waypoint.gameObject.GetComponent<MeshRenderer>())
            {
                waypoint.gameObject.AddComponent<MeshRenderer>();
            }

            if (activate)
            {
                waypoint.gameObject.GetComponent<MeshFilter>().mesh = Marker;
                waypoint.gameObject.GetComponent<MeshRenderer>().material = MarkerMaterial;
                waypoint.gameObject.GetComponent<MeshRenderer>().enabled = true;

                if (fromDrawGizmos)
                {
                    Gizmos.DrawSphere(waypoint.position, 0.5f);
                }
            }
            else
            {
                waypoint.gameObject.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    #endregion

    //This functions find the limits closest to the current waypoint. It help to detect how close are the AI to the Right and Left limits
    public static int GetNearWaytpointTrackLimit(Transform waypoint, List<Transform> waypointTrackLimit, bool checkIfAreParallel)
    {
        // Linear scan over every limit point. Distance is taken from InverseTransformPoint, so it
        // is in the waypoint's local units (world units when its scale is 1); closestSqrMag holds
        // that plain distance. With checkIfAreParallel, only points whose forward is within about
        // 25.8 degrees of the waypoint's (dot of unit forwards above 0.9) count. Ties keep the
        // lower index, and an empty list or no qualifying point returns 0.
        float closestSqrMag = float.MaxValue;

        float currentmagnitude = 0.0f;

        int currentMagnitudeID = 0;

        for (int i = 0; i < waypointTrackLimit.Count; ++i)
        {
            // get the vector from the waypoint to this waypoint thats being checked           
            Vector3 cpos = waypoint.InverseTransformPoint(waypointTrackLimit[i].transform.position);

            float location = Vector3.Dot(waypoint.forward, waypointTrackLimit[i].forward);

            if (checkIfAreParallel == false)
            {
                // Forcing location to 1 lets every point pass the direction test.
                location = 1;
            }


            currentmagnitude = cpos.magnitude;

            // if cpos magnitude is less than the closest so far...
            if (currentmagnitude < closestSqrMag && location > 0.9f)
            {
                closestSqrMag = currentmagnitude;
                currentMagnitudeID = i;
            }
        }

        return currentMagnitudeID;
    }

    public static int GetNearWaytpointTrackLimit(Transform waypoint, List<IRDSMarker> waypointTrackLimit)
    {
        // Same nearest-point scan over IRDSMarker components, with no direction test.
        float closestSqrMag = float.MaxValue;

        float currentmagnitude = 0.0f;

        int currentMagnitudeID = 0;

        for (int i = 0; i < waypointTrackLimit.Count; ++i)
        {
            // get the vector from the waypoint to this waypoint thats being checked           
            Vector3 cpos = waypoint.InverseTransformPoint(waypointTrackLimit[i].transform.position);

            currentmagnitude = cpos.magnitude;

            // if cpos magnitude is less than the closest so far...
            if (currentmagnitude < closestSqrMag)
            {
                closestSqrMag = currentmagnitude;
                currentMagnitudeID = i;
            }
        }

        return currentMagnitudeID;
    }

    #region CalculateValues For EditorGizmos

    /// <summary>
    /// The track processing step: finds the racing line, the track limits and the pit line when they
    /// are not set, and computes with the helpers below each waypoint's distance from the start,
    /// curve radius, hill radius, banking and nearest track limits, for the main track, the pit
    /// line and every sub-track not processed yet.
    /// </summary>
    private void ProcessTrackData()
    {
        // Missing lists are rebuilt from the scene first, since everything below indexes into
        // them.
        if (waypointsSerialized == null || waypointsSerialized.Count < 2)
        {
            GetWaypoinsInitial();
        }
        if (waypointsLeftSerialized == null || waypointsRightSerialized == null || waypointsLeftSerialized.Count < 2 || waypointsRightSerialized.Count < 2)
        {
            GetTrackLimitsInitial();
        }
        waypoints = waypointsSerialized;
        numSegments = waypointsSerialized.Count;
        // Besides its out arrays, ProcessLine leaves the main line's values in the static
        // SegmentDistance, SegmentDistanceC and segmentsIsCurve until the pit line or a sub-track
        // is measured.
        ProcessLine(waypointsSerialized, waypointsLeftSerialized, waypointsRightSerialized, out SegmentDistanceFromStart1, out radius1, out radiusHill1, out bankedAngle1, out currentWaypointLeft1, out currentWaypointRight1);

        isHill = new string[waypoints.Count];
        SegmentDistanceHill = new float[waypoints.Count];
        SegmentDistanceHillC = new float[waypoints.Count];
        for (int i = 0; i < waypoints.Count; i++)
        {
            // The modulo compares the last waypoint with the first. A rise of 0.5 gives "UP", -0.5
            // gives "DOWN", and anything within plus or minus 0.01, such as 0.005, gives "STR".
            float rise = waypoints[(i + 1) % waypoints.Count].position.y - waypoints[i].position.y;
            isHill[i] = rise > 0.01f ? "UP" : rise < -0.01f ? "DOWN" : "STR";
        }
        // This runs in a second loop because each call reads isHill ahead of its own index.
        for (int i = 0; i < waypoints.Count; i++)
        {
            GetDistanceOfSegmentsHill(i);
        }

        if (pitsActive)
        {
            if (waypointsPitsSerialized == null || waypointsPitsSerialized.Count < 2)
            {
                GetWaypoinsPitsInitial();
            }
            float[] pitDistance;
            // pitDistance is not kept; the call is needed because it refills SegmentDistance and
            // SegmentDistanceC with the pit line's values, which GetRadius reads on the next line.
            ProcessDistances(waypointsPitsSerialized, out pitDistance);
            radiusPit1 = GetRadius(waypointsPitsSerialized, waypointsPitsSerialized.Count, SegmentDistance, SegmentDistanceC);
        }

        // Sub-tracks come after the main track because ProcessSubTrack reads the main track's
        // waypointsSerialized and radius1. They go in list order, and entries already processed
        // are skipped.
        if (manager != null)
        {
            foreach (IRDSManager.IRDSSubTrackData subTrack in manager.mainManager)
            {
                if (subTrack.dataNotProcessed)
                {
                    ProcessSubTrack(subTrack);
                }
            }
        }
        dataNotProcessed = false;
    }

    /// <summary>
    /// A sub-track's lists from its containers, its data as the main track's, its length (with the
    /// ways from and back to the track it leaves) and the mean radius of its own waypoints and of
    /// the part of the main track it replaces, which the AI weighs when it chooses a way.
    /// </summary>
    private void ProcessSubTrack(IRDSManager.IRDSSubTrackData subTrack)
    {
        // A sub-track's lists are always rebuilt from its containers, without the fewer-than-two
        // fallback used for the main track.
        subTrack.waypointsSerialized = ChildrenOf(subTrack.racingLine);
        subTrack.waypointsLeftSerialized = ChildrenOf(subTrack.trackLeftContainer);
        subTrack.waypointsRightSerialized = ChildrenOf(subTrack.trackRightContainer);
        subTrack.numSegments = subTrack.waypointsSerialized.Count;
        ProcessLine(subTrack.waypointsSerialized, subTrack.waypointsLeftSerialized, subTrack.waypointsRightSerialized, out subTrack.SegmentDistanceFromStart1, out subTrack.radius1, out subTrack.radiusHill1, out subTrack.bankedAngle1, out subTrack.currentWaypointLeft1, out subTrack.currentWaypointRight1);

        // 0 means the main track and n means mainManager[n - 1], as in OnDrawGizmos.
        List<Transform> from = subTrack.myMainTrackInitial == 0 ? waypointsSerialized : manager.mainManager[subTrack.myMainTrackInitial - 1].waypointsSerialized;
        List<Transform> to = subTrack.myMainTrackEnd == 0 ? waypointsSerialized : manager.mainManager[subTrack.myMainTrackEnd - 1].waypointsSerialized;
        subTrack.totalSubTrackDisance = subTrack.SegmentDistanceFromStart1[subTrack.numSegments - 1];
        // Example: 400 along the sub-track, 12 from the leaving waypoint to its first point and 8
        // from its last point to the rejoin waypoint give a myTotalDistance of 420. The two joins
        // are straight 3D distances, while the sub-track length is measured flat in x and z.
        subTrack.myTotalDistance = subTrack.totalSubTrackDisance
            + Vector3.Distance(from[subTrack.mainTrackInitialWaypoint].position, subTrack.waypointsSerialized[0].position)
            + Vector3.Distance(subTrack.waypointsSerialized[subTrack.numSegments - 1].position, to[subTrack.mainTrackEndWaypoint].position);
        // A sub-track that branches from another sub-track takes that one's real main-track
        // waypoint, so chains end on main-track indices; the referenced entry must already hold
        // its values, which is the case when it comes earlier in the list.
        subTrack.myRealMainTrackInitialWaypoint = subTrack.myMainTrackInitial == 0 ? subTrack.mainTrackInitialWaypoint : manager.mainManager[subTrack.myMainTrackInitial - 1].myRealMainTrackInitialWaypoint;
        subTrack.myRealMainTrackEndWaypoint = subTrack.myMainTrackEnd == 0 ? subTrack.mainTrackEndWaypoint : manager.mainManager[subTrack.myMainTrackEnd - 1].myRealMainTrackEndWaypoint;

        float sum = 0;
        foreach (float r in subTrack.radius1)
        {
            sum += r;
        }
        subTrack.avarageRadiusForSpeedSubTrack = sum / subTrack.numSegments;
        sum = 0;
        int count = 0;
        // Walks the main track from the real leaving waypoint to the real rejoin waypoint,
        // wrapping. With 200 waypoints, start 190 and end 10, it sums indices 190 to 199 and 0 to
        // 9, 20 radii. If start equals end, count stays 0 and the mean becomes float.MaxValue.
        for (int i = subTrack.myRealMainTrackInitialWaypoint; i != subTrack.myRealMainTrackEndWaypoint; i = (i + 1) % waypointsSerialized.Count)
        {
            sum += radius1[i];
            count++;
        }
        subTrack.avarageRadiusForSpeedMainTrack = count > 0 ? sum / count : float.MaxValue;
        subTrack.dataNotProcessed = false;
    }

    /// <summary>
    /// Skips index 0, which GetComponentsInChildren fills with the container itself.
    /// </summary>
    private List<Transform> ChildrenOf(GameObject container)
    {
        List<Transform> list = new List<Transform>();
        Transform[] all = container.GetComponentsInChildren<Transform>();
        for (int i = 1; i < all.Length; i++)
        {
            list.Add(all[i]);
        }
        return list;
    }

    /// <summary>
    /// One line's data: its distances and curve radii (GetDistanceOfSegments, GetSegmentIsCurve,
    /// GetRadius), hill radii, banking across its limits (when CalculateBanked; a left-hand curve is
    /// banked with its right side up) and the nearest limit points of each waypoint.
    /// </summary>
    private void ProcessLine(List<Transform> line, List<Transform> left, List<Transform> right, out float[] distanceFromStart, out float[] radiusOut, out float[] hillRadius, out float[] banked, out int[] nearLeft, out int[] nearRight)
    {
        int count = line.Count;
        // ProcessDistances must run before GetRadius, which reads the static SegmentDistance and
        // SegmentDistanceC it fills.
        ProcessDistances(line, out distanceFromStart);
        radiusOut = GetRadius(line, count, SegmentDistance, SegmentDistanceC);
        hillRadius = null;
        GetRadiusHill(ref hillRadius, line);

        nearLeft = new int[count];
        nearRight = new int[count];
        banked = new float[count];
        for (int i = 0; i < count; i++)
        {
            nearLeft[i] = GetNearWaytpointTrackLimit(line[i], left, true);
            nearRight[i] = GetNearWaytpointTrackLimit(line[i], right, true);
            // Banking is the angle between the nearest left and right limit points. Without
            // CalculateBanked the array stays at zero.
            if (CalculateBanked)
            {
                float angle = GetForwardAngle(left[nearLeft[i]], right[nearRight[i]]);
                banked[i] = line[i].tag == "LFT" ? -angle : angle;
            }
        }
    }

    /// <summary>
    /// Each waypoint's distance from the first along the line, and into SegmentDistance and
    /// SegmentDistanceC the arc and chord from it five segments on, for GetRadius.
    /// </summary>
    private void ProcessDistances(List<Transform> line, out float[] distanceFromStart)
    {
        // The scratch arrays are created fresh for each line, so the += in GetDistanceOfSegments
        // starts every sum at zero.
        int count = line.Count;
        SegmentDistance = new float[count];
        SegmentDistanceC = new float[count];
        segmentsIsCurve = new bool[count];
        distanceFromStart = new float[count];
        for (int i = 0; i < count; i++)
        {
            GetDistanceOfSegments(i, line, ref SegmentDistance);
            // GetSegmentIsCurve runs after GetDistanceOfSegments, so the tag-based value replaces
            // the true written there.
            GetSegmentIsCurve(i, ref line, ref segmentsIsCurve);
            if (i > 0)
            {
                // Flat distance in x and z with height ignored; the first waypoint stays at 0.
                // Example: from (0,0,0) to (3,5,4) adds 5.
                distanceFromStart[i] = distanceFromStart[i - 1] + Vector2.Distance(new Vector2(line[i - 1].position.x, line[i - 1].position.z), new Vector2(line[i].position.x, line[i].position.z));
            }
        }
    }

    /// <summary>
    /// Adds the flat x and z lengths of five consecutive segments starting at waypoint i, wrapping
    /// past the end, into SegmentDistance[i]. It then stores the straight chord from i to the
    /// waypoint five ahead in SegmentDistanceC[i]. The ratio of chord to arc is what GetRadius
    /// turns into a radius.
    /// </summary>
    private void GetDistanceOfSegments(int i, List<Transform> Waypoints, ref float[] SegmentDistance)
    {
        int iniSegment = i;

        int previousSegment = i;
        int nextSegment = i + 1;

        if (nextSegment >= Waypoints.Count)
        {
            nextSegment = 0;
        }

        if (i >= Waypoints.Count)
        {
            i = 0;
            iniSegment = i;
        }

        if (previousSegment >= Waypoints.Count)
        {
            previousSegment = 0;
        }

        int s = 0;

        while (s < 5)
        {
            SegmentDistance[iniSegment] += Vector2.Distance(new Vector2(Waypoints[i].transform.position.x, Waypoints[i].transform.position.z),
                                                                    new Vector2(Waypoints[nextSegment].transform.position.x, Waypoints[nextSegment].transform.position.z));
            previousSegment = nextSegment;

            i++;
            s++;

            nextSegment = nextSegment + 1;
            if (nextSegment >= Waypoints.Count)
            {
                nextSegment = 0;
            }

            if (i >= Waypoints.Count)
            {
                i = 0;
            }
        }

        if (iniSegment < segmentsIsCurve.Length)
        {
            segmentsIsCurve[iniSegment] = true;
            SegmentDistanceC[iniSegment] = Vector2.Distance(new Vector2(Waypoints[iniSegment].transform.position.x, Waypoints[iniSegment].transform.position.z),
                                                                        new Vector2(Waypoints[previousSegment].transform.position.x, Waypoints[previousSegment].transform.position.z));

            // A straight run gives chord equal to arc, and GetRadius would then divide by zero.
            // Example: points 10 apart in a line give arc 50 and chord 50, so the chord becomes
            // 49.9999 and the radius comes out very large instead.
            if (SegmentDistance[iniSegment] <= SegmentDistanceC[iniSegment])
            {
                SegmentDistanceC[iniSegment] = SegmentDistance[iniSegment] - 0.0001f;
            }
        }
    }

    /// <summary>
    /// Only waypoints marked "DOWN" get a value. From such a waypoint it adds segment lengths seen
    /// in the z-y and x-y planes, through "DOWN" and "UP" waypoints alike, and stops on the first
    /// "STR" one. The chord is taken in the same two planes to that "STR" waypoint. Other waypoints
    /// keep 0 for the length, and the clamp below then sets their chord to -0.0001.
    /// </summary>
    private void GetDistanceOfSegmentsHill(int i)
    {
        int iniSegment = i;

        int previousSegment = i;
        int nextSegment = i + 1;

        if (nextSegment >= waypoints.Count)
        {
            nextSegment = 0;
        }

        if (i >= waypoints.Count)
        {
            i = 0;
        }

        if (previousSegment >= waypoints.Count)
        {
            previousSegment = 0;
        }

        int s = 0;

        if (isHill[previousSegment] == "DOWN")
        {
            // The loop ends only on reaching a waypoint marked "STR".
            while (isHill[i] != "STR")
            {
                SegmentDistanceHill[iniSegment] += Vector2.Distance(new Vector2(waypoints[i].transform.position.z, waypoints[i].transform.position.y),
                                                                    new Vector2(waypoints[nextSegment].transform.position.z, waypoints[nextSegment].transform.position.y));

                SegmentDistanceHill[iniSegment] += Vector2.Distance(new Vector2(waypoints[i].transform.position.x, waypoints[i].transform.position.y),
                                                                    new Vector2(waypoints[nextSegment].transform.position.x, waypoints[nextSegment].transform.position.y));

                previousSegment = nextSegment;

                i++;
                s++;

                nextSegment = nextSegment + 1;
                if (nextSegment >= waypoints.Count)
                {
                    nextSegment = 0;
                }

                if (i >= waypoints.Count)
                {
                    i = 0;
                }
            }

            SegmentDistanceHillC[iniSegment] = Vector2.Distance(new Vector2(waypoints[iniSegment].transform.position.z, waypoints[iniSegment].transform.position.y),
                                                                new Vector2(waypoints[previousSegment].transform.position.z, waypoints[previousSegment].transform.position.y));

            SegmentDistanceHillC[iniSegment] += Vector2.Distance(new Vector2(waypoints[iniSegment].transform.position.x, waypoints[iniSegment].transform.position.y),
                                                                new Vector2(waypoints[previousSegment].transform.position.x, waypoints[previousSegment].transform.position.y));

        }

        if (SegmentDistanceHill[iniSegment] - SegmentDistanceHillC[iniSegment] <= 0)
        {
            SegmentDistanceHillC[iniSegment] = SegmentDistanceHill[iniSegment] - 0.0001f;
        }
    }

    /// <summary>
    /// Only the tags "LFT" and "RGT" mark a waypoint as part of a curve.
    /// </summary>
    private void GetSegmentIsCurve(int i, ref List<Transform> waypointsSerialized, ref bool[] segmentsIsCurve)
    {
        if (waypointsSerialized[i].tag == "LFT" || waypointsSerialized[i].tag == "RGT")
        {
            segmentsIsCurve[i] = true;
        }
        else
        {
            segmentsIsCurve[i] = false;
        }
    }

    /// <summary>
    /// For a circular arc with half-angle theta, chord over arc equals sin(theta) / theta. The loop
    /// solves sin(theta) = fraction * theta by six Newton steps, from the series guess sqrt(6 - 6 *
    /// fraction). Radius is then arc length over the full angle 2 * theta. Example: arc 100, chord
    /// 90 gives fraction 0.9, a first guess of 0.775, then about 0.786, so the angle is near 1.57
    /// and the radius about 63.7.
    /// </summary>
    private float[] GetRadius(List<Transform> Waypoints, int numsegment, float[] segmentDistance, float[] segmentDistanceC)
    {
        float[] tempRadius = new float[numsegment];

        // calculate Radius of segment
        for (int i = 0; i < Waypoints.Count; i++)
        {
            float bigR = segmentDistance[i];
            float fraction = segmentDistanceC[i] / bigR;
            float smallR = 0;

            float[] theta = new float[7];
            theta[0] = Mathf.Sqrt(6 - 6 * fraction);

            float[] sinLine = new float[7];
            sinLine[0] = Mathf.Cos(theta[0]);

            for (int j = 1; j < 7; j++)
            {
                theta[j] = theta[j - 1] - (Mathf.Sin(theta[j - 1]) - fraction * theta[j - 1]) / (sinLine[j - 1] - fraction);
                sinLine[j] = Mathf.Cos(theta[j]);
            }

            smallR = 2 * theta[6];

            float res = bigR / smallR;

            // A result that is not a number, as when all five points coincide and the arc is zero,
            // takes the previous waypoint's radius.
            if (float.IsNaN(res) && i > 0)
            {
                tempRadius[i] = tempRadius[i - 1];
            }
            else
            {
                tempRadius[i] = bigR / smallR;
            }
        }

        // Waypoint 0 copies waypoint 1, so the line needs at least two waypoints.
        tempRadius[0] = tempRadius[1];

        //After caluculatin every radius the radius of the corners must be the minimal radius of the corner itself        
        for (int i = 0; i < Waypoints.Count; i++)
        {
            // For a run of consecutive waypoints with the same curve tag, it finds the smallest
            // radius in the run. Each radius from the run's start up to that minimum is moved
            // halfway toward it. Example: radii 80, 60, 40 with the minimum third become 60, 50,
            // 40. The minimum and the waypoints after it keep their values.
            if (Waypoints[i].tag == "RGT" || Waypoints[i].tag == "LFT")
            {
                int j = i;
                int nSegmentsInCurve = 0;
                int nDataInCurve = 0;
                int tempMinorIndex = 0;

                float minRadius = float.MaxValue;

                while (Waypoints[i].tag == Waypoints[j].tag && nSegmentsInCurve < numsegment)
                {
                    nSegmentsInCurve++;

                    if (tempRadius[j] < minRadius)
                    {
                        minRadius = tempRadius[j];
                        tempMinorIndex = j;
                        nDataInCurve++;
                    }

                    j++;

                    if (j >= Waypoints.Count)
                    {
                        j = 0;
                    }
                }

                // The minimum lies before i when the run wraps past the last waypoint, so the
                // halving goes from i to the end and then from 0 up to the minimum.
                if (tempMinorIndex < i)
                {
                    int tempCountStep2 = 0;

                    for (int t = i; t < Waypoints.Count; t++)
                    {
                        tempRadius[t] = tempRadius[t] - ((tempRadius[t] - tempRadius[tempMinorIndex]) * 0.5f);
                        tempCountStep2++;
                    }

                    for (int t = 0; t < tempMinorIndex; t++)
                    {
                        tempRadius[t] = tempRadius[t] - ((tempRadius[t] - tempRadius[tempMinorIndex]) * 0.5f);
                        tempCountStep2++;
                    }
                }
                else
                {
                    int tempCountStep2 = 0;
                    for (int t = i; t < tempMinorIndex; t++)
                    {
                        tempRadius[t] = tempRadius[t] - ((tempRadius[t] - tempRadius[tempMinorIndex]) * 0.5f);
                        tempCountStep2++;
                    }
                }
                // i jumps forward by the run length, so a run is handled once from its first
                // waypoint.
                i = i + nSegmentsInCurve;
            }
        }

        return tempRadius;
    }

    /// <summary>
    /// Every waypoint must carry an IRDSSpeedLimits component. Waypoint 0 copies waypoint 1, as in
    /// GetRadius.
    /// </summary>
    private void GetRadiusHill(ref float[] radiusHill1, List<Transform> waypoints)
    {
        radiusHill1 = new float[waypoints.Count];
        int index = 0;

        foreach (Transform wp in waypoints)
        {
            radiusHill1[index] = wp.GetComponent<IRDSSpeedLimits>().hillRadius;
            index++;
        }

        radiusHill1[0] = radiusHill1[1];
    }

    /// <summary>
    /// Puts the second point into the first's local space and takes Atan2(x, y) in degrees minus
    /// 90. Example: a right point level and straight out along local x gives 90 - 90 = 0, and one
    /// at x = 10, y = 10 gives 45 - 90 = -45.
    /// </summary>
    private float GetForwardAngle(Transform waypointFirst, Transform waypointSecond)
    {
        Vector3 fwd = waypointFirst.InverseTransformPoint(waypointSecond.position);
        float angle = Mathf.Atan2(fwd.x, fwd.y) * Mathf.Rad2Deg - 90;

        return angle;
    }
    #endregion
}
