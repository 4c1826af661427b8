/*
 * Moves a car's waypoint cursors around a track made of a main loop, optional subtracks and a pit
 * lane, once per physics step. FixedUpdate runs NavigateToWaypoints, which expresses the car and
 * its target point in the local frames of centre-line and edge waypoints. From the sign of those
 * local z values it steps several cursors forward or back, counts laps and refreshes the car
 * controller's maxSpeed table over a window ahead; CheckWrongWay then compares headings.
 * SwitchTrack rebinds the shared waypoint lists and per-waypoint arrays to another track and moves
 * every cursor to one waypoint. Update turns the sideways cursor into a race distance used for
 * position ranking.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Awake reads IRDSCarControllerAI and IRDSCarControllInput from this GameObject, and the
/// navigation code uses both without null checks, so both components must sit beside this one.
/// Index fields are waypoint numbers into whichever lists are currently bound, except where the pit
/// lane is noted.
/// </summary>
public class IRDSNavigateTWaypoints : MonoBehaviour
{
    /// <summary>
    /// Car position in the local frame of waypoints[currentWaypoint]; negative z means the car is
    /// still behind that waypoint, and NavigateToWaypoints advances the cursor once z rises above
    /// -lookAheadDistance.
    /// </summary>
    public Vector3 RelativeWaypointPosition = Vector3.zero;
    /// <summary>
    /// Car position in the frames of the edge waypoints paired with currentWaypoint; written when
    /// the main cursor steps forward or back.
    /// </summary>
    public Vector3 RelativeWaypointPositionRight = Vector3.zero;
    public Vector3 RelativeWaypointPositionLeft = Vector3.zero;
    /// <summary>
    /// Car centre in the frames of the edge waypoints paired with the sideways cursor, so it
    /// describes where the car sits across the track rather than where it is heading.
    /// </summary>
    public Vector3 RelativeWaypointPositionRightOnCar = Vector3.zero;
    public Vector3 RelativeWaypointPositionLeftOnCar = Vector3.zero;
    /// <summary>
    /// Car position in the frame of waypoints[currentWaypointS], or of a pit waypoint while onPits;
    /// positive z means the car has passed that waypoint and the sideways cursor moves on.
    /// </summary>
    public Vector3 RelativeWaypointPositionSideways = Vector3.zero;
    /// <summary>
    /// Car centre in the frame of waypoints[currentWaypointLaps]; its z and x decide when the lap
    /// cursor advances.
    /// </summary>
    public Vector3 RelativeWaypointPositionLaps = Vector3.zero;
    /// <summary>
    /// Position of the AI's current target transform in the frame of the right edge waypoint; any
    /// positive x is zeroed at the end of each navigation step.
    /// </summary>
    public Vector3 relativeRWPosition = Vector3.zero;
    /// <summary>
    /// Same for the left edge, where any negative x is zeroed instead.
    /// </summary>
    public Vector3 relativeLWPosition = Vector3.zero;
    public bool debugMode = false;
    /// <summary>
    /// Main steering cursor, kept roughly lookAheadDistance ahead of the car; it moves back only
    /// once the car is more than twice that distance behind it, so in the band between those
    /// distances it holds still.
    /// </summary>
    public int currentWaypoint = 0;             //The current waypoint
    public int currentWaypointRight = 0;
    public int currentWaypointLeft = 0;
    public int currentWaypointRightOnCar = 0;
    public int currentWaypointLeftOnCar = 0;
    /// <summary>
    /// Sideways cursor: the centre-line waypoint just ahead of the car, used for the wrong-way
    /// test, edge lookups and race distance. While onPits it indexes IRDSWPManager.waypointsPits
    /// instead.
    /// </summary>
    public int currentWaypointS = 0;
    /// <summary>
    /// Lap cursor, advanced on its own so a lap is counted when it wraps past the last waypoint.
    /// </summary>
    public int currentWaypointLaps = 0;
    public int currentWaypointB = 0;
    /// <summary>
    /// Index into IRDSWPManager.waypointsPits used as the steering target in the pit-lane branch;
    /// set back to 0 when the car leaves the pits.
    /// </summary>
    public int currentWaypointPit = 0;
    /// <summary>
    /// Waypoint one step behind the sideways cursor; when the car falls behind it the sideways
    /// cursor steps back. Update also interpolates race distance between it and currentWaypointS.
    /// </summary>
    public int previousWaypoint = 0;
    /// <summary>
    /// Value currentWaypoint held before its last step.
    /// </summary>
    public int previousWaypointSteer = 0;
    /// <summary>
    /// Largest sideways offset, in the lap waypoint's local x, at which passing it still advances
    /// the lap cursor; 0 turns the width test off.
    /// </summary>
    public float lapCounterWidth = 50.0f;
    public float waypointTimer;
	private IRDSCarControllerAI carControllerAI;
	private IRDSCarControllInput carInputs;
    private Transform myTransform;
    private IRDSManager manager;
    /// <summary>
    /// Leading edge of the window in which maxSpeed entries are recomputed; it moves one waypoint
    /// per physics step while it is less than a fifth of the track ahead of currentWaypointS.
    /// </summary>
    public int currentWaypointsForSpeed = 0;
    /// <summary>
    /// Leading edge at the previous step; indices from here up to currentWaypointsForSpeed are
    /// recomputed, wrapping past the end of the list when this value is larger.
    /// </summary>
    public int lastWaypointsForSpeed = 0;
    /// <summary>
    /// 0 is the main track; a value n selects manager.mainManager[n - 1].
    /// </summary>
    public int currentTrack = 0;
    /// <summary>
    /// Subtrack requested next; AddNextTrackToPath expands it into nextTrackPath and leaves it at
    /// 0.
    /// </summary>
    public int nextTrack = 0;
    /// <summary>
    /// Subtracks still to enter, with the next one to enter last; SwitchTrack removes entries as
    /// they are entered and clears the list when the main track is rebound or a subtrack is closed.
    /// </summary>
    public List<int> nextTrackPath = new List<int>();
    /// <summary>
    /// These lists and arrays belong to the active track and are rebound together by Awake and
    /// SwitchTrack; all are indexed by that track's waypoint numbers.
    /// </summary>
    public List<Transform> waypoints;
    public List<Transform> waypointsRight;
    public List<Transform> waypointsLeft;
    public float[] SegmentDistanceFromStart;
    /// <summary>
    /// Maps a centre-line waypoint index to the index of the matching left edge waypoint;
    /// managerCurrentWaypointRight does the same for the right edge.
    /// </summary>
    public int[] managerCurrentWaypointLeft;
    public int[] managerCurrentWaypointRight;
    public float[] radius;
    public float[] radiusHill;
    public float[] bankedAngle;
    /// <summary>
    /// Car centre in the frame of waypoints[previousWaypoint]; negative z means the car has dropped
    /// behind it.
    /// </summary>
    public Vector3 RelativeWaypointPositionPrevious;
    /// <summary>
    /// Sideways distance from the left edge waypoint to the current centre-line waypoint, taken as
    /// an absolute value; clampOffsetR is the same measure on the right.
    /// </summary>
    public float clampOffsetL;
    public float clampOffsetR;
    /// <summary>
    /// True once the sideways cursor has switched from main-track indices to pit-lane indices.
    /// </summary>
    public bool onPits = false;
    /// <summary>
    /// Set when a lap was counted at the pit lane's midpoint, so leaving the pits does not count it
    /// again.
    /// </summary>
    public bool countedLapOnPits = false;

    public IRDSManager GetManager()
    {
        return manager;
    }

    /// <summary>
    /// A manager set here before Awake stops Awake from searching the scene for one.
    /// </summary>
    public void SetManager(IRDSManager val)
    {
        manager = val;
    }

    /// <summary>
    /// Puts the car back into its start-of-main-track state: clears the pit flags, path, cursors
    /// and relative positions, then reruns Awake so the lists are bound to the waypoint manager's
    /// serialized main-track data again.
    /// </summary>
    public void Initialize()
    {
        onPits = false;
        countedLapOnPits = false;
        nextTrack = 0;        
        currentTrack = 0;
        currentWaypoint = 0;
        RelativeWaypointPosition = Vector3.zero;
        RelativeWaypointPositionRight = Vector3.zero;
        RelativeWaypointPositionLeft = Vector3.zero;
        RelativeWaypointPositionRightOnCar = Vector3.zero;
        RelativeWaypointPositionLeftOnCar = Vector3.zero;
        RelativeWaypointPositionSideways = Vector3.zero;
        RelativeWaypointPositionLaps = Vector3.zero;
        relativeRWPosition = Vector3.zero;
        relativeLWPosition = Vector3.zero;
        currentWaypointRight = 0;        
        currentWaypointLeft = 0;         
        currentWaypointRightOnCar = 0;   
        currentWaypointLeftOnCar = 0;    
        currentWaypointS = 0;
        currentWaypointLaps = 0;
        currentWaypointB = 0;
        currentWaypointPit = 0;
        previousWaypoint = 0;
        previousWaypointSteer = 0;
        waypointTimer = 0.0f;
        nextTrackPath.Clear();
        // Awake runs last because it rebinds the waypoint lists and per-waypoint arrays, which
        // subtrack travel may have swapped out.
        Awake();
    }

    /// <summary>
    /// Finds the scene's IRDSManager and IRDSWPManager when none were assigned, caches the
    /// transform and sibling components, and binds the main-track lists. When no manager or
    /// waypoint manager is found, the lists keep whatever was serialized on this component.
    /// </summary>
    void Awake()
    {
        if (manager == null)
        {
            manager = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;
        }
        if (manager != null && manager.waypointsManager == null){
            manager.waypointsManager = FindObjectOfType(typeof(IRDSWPManager)) as IRDSWPManager;
        }
        myTransform = transform;
        carControllerAI = GetComponent<IRDSCarControllerAI>();
		carInputs = GetComponent<IRDSCarControllInput>();
        if (manager != null && manager.waypointsManager != null)
        {
            waypoints = manager.waypointsManager.waypointsSerialized;
            waypointsRight = manager.waypointsManager.waypointsRightSerialized;
            waypointsLeft = manager.waypointsManager.waypointsLeftSerialized;
            SegmentDistanceFromStart = manager.waypointsManager.SegmentDistanceFromStart1;
            managerCurrentWaypointLeft = manager.waypointsManager.currentWaypointLeft1;
            managerCurrentWaypointRight = manager.waypointsManager.currentWaypointRight1;
            radius = manager.waypointsManager.radius1;
            radiusHill = manager.waypointsManager.radiusHill1;
            bankedAngle = manager.waypointsManager.bankedAngle1;
        }

    }

    /// <summary>
    /// Navigation runs before CheckWrongWay because the wrong-way test reads the sideways cursor
    /// that navigation has just moved.
    /// </summary>
    void FixedUpdate()
    {
        NavigateToWaypoints();
        CheckWrongWay();        
    }

    /// <summary>
    /// Rebinds the active track to trackToNumber and moves every cursor to wpNumber. A wpNumber of
    /// -1 means the end waypoint of the subtrack being left, for the main track or a return, which
    /// reads mainManager[currentTrack - 1], so currentTrack must then be a subtrack; when entering
    /// a subtrack it means waypoint 0. Returns false and clears the path when the target subtrack
    /// is closed and not being returned to.
    /// </summary>
    public bool SwitchTrack(int trackToNumber, bool returningFromSubtrack, int wpNumber)
    {
        switch (trackToNumber)
        {
            case 0:
                nextTrackPath.Clear();
                // The main track is bound from IRDSWPManager's static lists, not from the
                // serialized copies that Awake uses.
                waypoints = IRDSWPManager.waypoints;
                waypointsRight = IRDSWPManager.waypointsRight;
                waypointsLeft = IRDSWPManager.waypointsLeft;
                SegmentDistanceFromStart = IRDSWPManager.SegmentDistanceFromStart;
                managerCurrentWaypointLeft = IRDSWPManager.currentWaypointLeft;
                managerCurrentWaypointRight = IRDSWPManager.currentWaypointRight;
                radius = IRDSWPManager.radius;
                radiusHill = IRDSWPManager.radiusHill;
                bankedAngle = IRDSWPManager.bankedAngle;
                if (wpNumber == -1)
                {
                    wpNumber = manager.mainManager[currentTrack - 1].mainTrackEndWaypoint;
                }
                currentWaypoint = currentWaypointS = previousWaypoint = previousWaypointSteer = currentWaypointRightOnCar = currentWaypointRight = currentWaypointLeftOnCar = currentWaypointLeft = currentWaypointLaps = wpNumber;
                // Puts the speed window's trailing edge 15 waypoints back, wrapping: wpNumber 40
                // gives 25, while wpNumber 10 on a 200-waypoint track gives 185, so the next step
                // recomputes maxSpeed from there, across the wrap, up to currentWaypointsForSpeed.
                if (currentWaypoint - 15 > 0)
                {
                    lastWaypointsForSpeed = currentWaypoint - 15;
                }
                else lastWaypointsForSpeed = waypoints.Count - 15;
                currentTrack = trackToNumber;
                // Picks the first checkpoint at or beyond wpNumber; if no checkpoint lies that far
                // on, currentCheckPoint keeps its value.
                for (int i = 0; i < manager.waypointsManager.checkPoints.Count; i++)
                {
                    if (manager.waypointsManager.checkPoints[i].myCheckPointWaypoint >= wpNumber)
                    {
                        carControllerAI.currentCheckPoint = i;
                        break;
                    }
                }
                return true;
            default:
                // A closed subtrack can still be rebound when the car is returning to it from a
                // nested subtrack.
                if (manager.mainManager[trackToNumber - 1].isOpen || returningFromSubtrack)
                {
                    waypoints = manager.mainManager[trackToNumber - 1].waypointsSerialized;
                    waypointsRight = manager.mainManager[trackToNumber - 1].waypointsRightSerialized;
                    waypointsLeft = manager.mainManager[trackToNumber - 1].waypointsLeftSerialized;
                    SegmentDistanceFromStart = manager.mainManager[trackToNumber - 1].SegmentDistanceFromStart1;
                    managerCurrentWaypointLeft = manager.mainManager[trackToNumber - 1].currentWaypointLeft1;
                    managerCurrentWaypointRight = manager.mainManager[trackToNumber - 1].currentWaypointRight1;
                    radius = manager.mainManager[trackToNumber - 1].radius1;
                    radiusHill = manager.mainManager[trackToNumber - 1].radiusHill1;
                    bankedAngle = manager.mainManager[trackToNumber - 1].bankedAngle1;
                    if (returningFromSubtrack)
                    {
                        if (wpNumber == -1)
                        {
                            wpNumber = manager.mainManager[currentTrack - 1].mainTrackEndWaypoint;
                        }
                        // Trailing and leading speed edges are both set to wpNumber, so no
                        // recompute window carries over from the previous track.
                        currentWaypoint = currentWaypointS = previousWaypoint = lastWaypointsForSpeed = previousWaypointSteer = currentWaypointsForSpeed = currentWaypointRightOnCar = currentWaypointRight = currentWaypointLeftOnCar = currentWaypointLeft = currentWaypointLaps = wpNumber;

                        for (int i = 0; i < manager.mainManager[trackToNumber - 1].checkPoints.Count; i++)
                        {
                            if (manager.mainManager[trackToNumber - 1].checkPoints[i].myCheckPointWaypoint >= wpNumber)
                            {
                                carControllerAI.currentCheckPoint = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The entered subtrack leaves the path. Entering resets the checkpoint to
                        // 0, and -1 means the subtrack's first waypoint.
                        nextTrackPath.Remove(trackToNumber);
                        if (wpNumber == -1)
                        {
                            wpNumber = 0;
                        }
                        currentWaypoint = currentWaypointS = previousWaypoint = lastWaypointsForSpeed = previousWaypointSteer = currentWaypointsForSpeed = currentWaypointRightOnCar = currentWaypointRight = currentWaypointLeftOnCar = currentWaypointLeft = currentWaypointLaps = wpNumber;
                        carControllerAI.currentCheckPoint = 0;
                    }
                    // Speed at the landing waypoint is recomputed at once from the new radius and
                    // banking arrays; the window loop in NavigateToWaypoints covers only indices
                    // the window moves across.
                    carControllerAI.maxSpeed[currentWaypoint] = carControllerAI.GetMaxSpeed(currentWaypoint, radius[currentWaypoint], ref waypoints, ref bankedAngle);
                    currentTrack = trackToNumber;
                    return true;
                }
                // Closed subtrack: clearing the path stops later steps from trying it again.
                nextTrackPath.Clear();
                return false;
        }

    }

    /// <summary>
    /// One physics step of navigation. With a drivetrain or external physics, and the car heading
    /// into the pits at the entrance waypoint on the main track, it follows the pit lane and
    /// returns early. Otherwise it refreshes all local positions, recomputes part of the maxSpeed
    /// table, then steps the sideways, lap and main cursors in that order, each from the sign of
    /// its own local z.
    /// </summary>
    void NavigateToWaypoints()
    {
        // Expanding a pending nextTrack first makes its path available to the subtrack switch
        // later in this step.
        AddNextTrackToPath();
        if (carInputs.GetDrivetrain() || carControllerAI.isExternalCarPhysics)
        {
            // currentWaypoint stays at pitEntrance while the car is in the pit lane, because this
            // branch steers by currentWaypointPit and returns before currentWaypoint can move; the
            // branch keeps being taken until the exit sets currentWaypoint to pitExit.
            if (carInputs.GetGoPits() && currentWaypoint == IRDSWPManager.pitEntrance && currentTrack == 0)
            {
                RelativeWaypointPosition = IRDSWPManager.waypointsPits[currentWaypointPit].InverseTransformPoint(myTransform.position);
                // Until the sideways cursor reaches the pit entrance it still indexes main-track
                // waypoints; once onPits is set it indexes pit waypoints.
                if (IRDSWPManager.pitEntrance > IRDSWPManager.pitExit)
                {
                    if (!onPits){
                        RelativeWaypointPositionSideways = manager.waypointsManager.waypointsSerialized[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
                    }
                    else{
                        RelativeWaypointPositionSideways = IRDSWPManager.waypointsPits[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
                    }
                }else
                {
                    if (!onPits){
                        RelativeWaypointPositionSideways = manager.waypointsManager.waypointsSerialized[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
                    }
                    else{
                        RelativeWaypointPositionSideways = IRDSWPManager.waypointsPits[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
                    }
                }
                // Advance threshold for the pit cursor, normally -lookAheadDistance.
                float d = -carControllerAI.lookAheadDistance;

                // Near the car's own pit box (within pitStopSector pit waypoints of GetMyPit) and
                // when not driving through, the threshold shrinks to a third of lookAheadDistance,
                // clamped between -3×carDepth and -carDepth/2. For example, lookAheadDistance 45
                // and carDepth 4 give -15, which is clamped to -12, so the car targets points
                // closer to its box.
                if (!carControllerAI.driveThroughPits && currentWaypointPit + IRDSWPManager.pitStopSector >= carControllerAI.GetMyPit() && currentWaypointPit <= carControllerAI.GetMyPit() + IRDSWPManager.pitStopSector)
                {
                    d = -carControllerAI.lookAheadDistance / 3;
                    d = Mathf.Clamp(d, -carControllerAI.carDepth * 3f, -carControllerAI.carDepth / 2);
                }

                // Passing the threshold moves to the next pit waypoint; running off the end of the
                // pit list is the pit exit.
                if (RelativeWaypointPosition.z > d)
                {
                    currentWaypointPit++;
                    if (currentWaypointPit >= IRDSWPManager.waypointsPits.Count)
                    {
                        // Leaving the pits: the steering, steer-history and lap cursors land on
                        // pitExit, and the sideways cursor, still a pit-lane index, is mapped back
                        // to a main-track index below.
                        carControllerAI.alreadyPit = false;
                        currentWaypointPit = 0;
                        currentWaypoint = IRDSWPManager.pitExit;
                        previousWaypointSteer = IRDSWPManager.pitExit;
                        currentWaypointLaps = IRDSWPManager.pitExit;
                        int newWaypointPositionSideways = 0;
                        int newPreviousWaypoint = 0;
                        // When pitExit < pitEntrance the pit lane spans the start of the main
                        // list, so pit indices are split in proportion to the main-track waypoints
                        // on each side of the wrap. With 100 waypoints, entrance 90, exit 10 and
                        // 20 pit segments: pLenght 9, pLenght2 10, ratio 9/19, midWaypoint 9; pit
                        // index 5 maps to Lerp(90, 99, 5/9.47) ≈ 95, and pit index 15 maps to
                        // Lerp(0, 10, 6/10.53) ≈ 6.
                        if (IRDSWPManager.pitExit < IRDSWPManager.pitEntrance)
                        {
                            int pLenght = manager.waypointsManager.waypointsSerialized.Count - 1 - IRDSWPManager.pitEntrance;
                            int pLenght2 = IRDSWPManager.pitExit;
                            float ratio = (float)pLenght / (pLenght + pLenght2);
                            int midWaypoint = Mathf.RoundToInt(IRDSWPManager.numsegmentsPit * ratio);
                            if (currentWaypointS < midWaypoint)
                            {
                                newWaypointPositionSideways = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.pitEntrance, manager.waypointsManager.waypointsSerialized.Count - 1, currentWaypointS / (IRDSWPManager.numsegmentsPit * ratio)));
                                // previousWaypoint is first clamped to 0..numsegmentsPit-1, and
                                // Mathf.Lerp clamps t to 0..1, so the mapped value stays inside
                                // its section of the main track.
                                newPreviousWaypoint = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.pitEntrance, manager.waypointsManager.waypointsSerialized.Count - 1, Mathf.Clamp(previousWaypoint, 0, IRDSWPManager.numsegmentsPit - 1) / (IRDSWPManager.numsegmentsPit * ratio)));
                            }
                            else
                            {
                                int pastMidWaypoint = Mathf.RoundToInt(currentWaypointS - midWaypoint);
                                int pastMidPrevious = Mathf.RoundToInt(previousWaypoint - midWaypoint);
                                ratio = (float)pLenght2 / (pLenght + pLenght2);
                                newWaypointPositionSideways = Mathf.RoundToInt(Mathf.Lerp(0, IRDSWPManager.pitExit, pastMidWaypoint / (IRDSWPManager.numsegmentsPit * ratio)));
                                newPreviousWaypoint = Mathf.RoundToInt(Mathf.Lerp(0, IRDSWPManager.pitExit, Mathf.Clamp(pastMidPrevious, 0, IRDSWPManager.numsegmentsPit - 1) / (IRDSWPManager.numsegmentsPit * ratio)));
                            }
                        }
                        else
                        {
                            // Pit lane without the wrap: a straight proportional map from entrance
                            // to exit. For example, entrance 20, exit 40, 10 segments and pit
                            // index 5 give 30.
                            newWaypointPositionSideways = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.pitEntrance, IRDSWPManager.pitExit, (float)currentWaypointS / IRDSWPManager.numsegmentsPit));
                            newPreviousWaypoint = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.pitEntrance, IRDSWPManager.pitExit, (float)Mathf.Clamp(previousWaypoint, 0, IRDSWPManager.numsegmentsPit - 1) / IRDSWPManager.numsegmentsPit));
                        }
                        currentWaypointS = newWaypointPositionSideways;
                        previousWaypoint = newPreviousWaypoint;
                        // Edge cursors follow the new main-track indices through the lookup
                        // arrays, and the local positions are refreshed so the next step starts
                        // from consistent values.
                        currentWaypointLeftOnCar = managerCurrentWaypointLeft[currentWaypointS];
                        currentWaypointRightOnCar = managerCurrentWaypointRight[currentWaypointS];
                        currentWaypointLeft = managerCurrentWaypointLeft[currentWaypoint];
                        currentWaypointRight = managerCurrentWaypointRight[currentWaypoint];
                        RelativeWaypointPositionSideways = IRDSWPManager.waypoints[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
                        RelativeWaypointPositionRightOnCar = waypointsRight[currentWaypointRightOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
                        RelativeWaypointPositionLeftOnCar = waypointsLeft[currentWaypointLeftOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
                        carInputs.SetGoPits(false);
                        onPits = false;
                        // If the lap was not already counted at the pit-lane midpoint, lap time is
                        // taken here; the lap number rises only when the pit lane crosses the
                        // start of the list.
                        if (!countedLapOnPits)
                        {
                            carControllerAI.getEllapsedTime();
                            carControllerAI.TimerStart();
                            if (!carControllerAI.GetEndRace())
                            {
                                carControllerAI.SetTotalTime(carControllerAI.GetTotalTime() + carControllerAI.GetEllapsedTime());
                                if (carControllerAI.GetEllapsedTime() < carControllerAI.fastestLapTime || carControllerAI.fastestLapTime == 0)
                                {
                                    carControllerAI.fastestLapTime = carControllerAI.GetEllapsedTime();
                                }
                                if (IRDSWPManager.pitExit < IRDSWPManager.pitEntrance)
                                {
                                    carControllerAI.SetLap(carControllerAI.GetLap() + 1);
                                    if (carControllerAI.onLapCompleted != null) carControllerAI.onLapCompleted();
                                    if (carControllerAI.onLapCompletedValue != null) carControllerAI.onLapCompletedValue(carControllerAI.GetLap());
                                }
                            }
                        }
                        // Cleared so the next pit stop starts uncounted.
                        countedLapOnPits = false;
                        carControllerAI.ResetOvertakeOffsets();
                    }
                    // currentWaypointPit may have just wrapped to 0, so the target position is
                    // read again.
                    RelativeWaypointPosition = IRDSWPManager.waypointsPits[currentWaypointPit].InverseTransformPoint(myTransform.position);


                }

                // Sideways tracking in the pit branch; the car is still on the main list until the
                // sideways cursor reaches the entrance index.
                if (carInputs.GetGoPits() && RelativeWaypointPositionSideways.z > 0)
                {
                    previousWaypoint = currentWaypointS;
                    currentWaypointS++;
                    // Reaching pitEntrance on the main list switches the sideways cursor to pit
                    // index 0 and sets onPits.
                    if (!onPits && currentWaypointS >= IRDSWPManager.pitEntrance)
                    {
                        currentWaypointS = 0;
                        previousWaypoint = 0;
                        onPits = true;
                        RelativeWaypointPositionSideways = IRDSWPManager.waypointsPits[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
                    }
                    else if (onPits)
                    {
                        if (currentWaypointS >= IRDSWPManager.waypointsPits.Count) currentWaypointS = IRDSWPManager.pitExit;
                        if (previousWaypoint >= IRDSWPManager.waypointsPits.Count) previousWaypoint = IRDSWPManager.pitExit;
                        // Same split as at the exit. When the sideways pit index lands exactly on
                        // midWaypoint, the car is crossing the start of the main list inside the
                        // pit lane, so lap time and fastest lap are updated there, and for a
                        // wrapping pit lane the lap number too; countedLapOnPits then stops the
                        // exit from counting it again.
                        int pLenght = waypoints.Count - 1 - IRDSWPManager.pitEntrance;
                        int pLenght2 = IRDSWPManager.pitExit;
                        float ratio = (float)pLenght / (pLenght + pLenght2);
                        int midWaypoint = Mathf.RoundToInt(IRDSWPManager.numsegmentsPit * ratio);
                        if (currentWaypointS == midWaypoint)
                        {
                            carControllerAI.getEllapsedTime();
                            carControllerAI.TimerStart();
                            if (!carControllerAI.GetEndRace())
                            {
                                carControllerAI.SetTotalTime(carControllerAI.GetTotalTime() + carControllerAI.GetEllapsedTime());
                                if (carControllerAI.GetEllapsedTime() < carControllerAI.fastestLapTime || carControllerAI.fastestLapTime == 0)
                                {
                                    carControllerAI.fastestLapTime = carControllerAI.GetEllapsedTime();
                                }
                                if (IRDSWPManager.pitExit < IRDSWPManager.pitEntrance){
                                    carControllerAI.SetLap(carControllerAI.GetLap() + 1);
                                    countedLapOnPits = true;
                                    if (carControllerAI.onLapCompleted != null) carControllerAI.onLapCompleted();
                                    if (carControllerAI.onLapCompletedValue != null) carControllerAI.onLapCompletedValue(carControllerAI.GetLap());
                                }
                            }
                        }
                        RelativeWaypointPositionSideways = IRDSWPManager.waypointsPits[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
                    }
                }
                // Returning here leaves the speed window, lap cursor and main cursor untouched
                // while the car is in the pit lane.
                return;
            }
            else
            {
                // Every local position is refreshed from the current cursors before any cursor
                // moves in this step.
                RelativeWaypointPosition = waypoints[currentWaypoint].InverseTransformPoint(myTransform.position);
                // relativeRWPosition and relativeLWPosition place the AI's target transform, not
                // the car, against the track edges.
                relativeRWPosition = waypointsRight[currentWaypointRight].InverseTransformPoint(carControllerAI.currentWaypointTransform.position);
                relativeLWPosition = waypointsLeft[currentWaypointLeft].InverseTransformPoint(carControllerAI.currentWaypointTransform.position);
                RelativeWaypointPositionRightOnCar = waypointsRight[currentWaypointRightOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
                RelativeWaypointPositionLeftOnCar = waypointsLeft[currentWaypointLeftOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
                RelativeWaypointPositionSideways = waypoints[currentWaypointS].InverseTransformPoint(myTransform.position);
                RelativeWaypointPositionLaps = waypoints[currentWaypointLaps].InverseTransformPoint(carControllerAI.GetCenter().position);
            }
        }
        else
        {
            // Without a drivetrain or external physics the pit branch is skipped, but the same
            // positions are refreshed.
            RelativeWaypointPosition = waypoints[currentWaypoint].InverseTransformPoint(myTransform.position);
            relativeRWPosition = waypointsRight[currentWaypointRight].InverseTransformPoint(carControllerAI.currentWaypointTransform.position);
            relativeLWPosition = waypointsLeft[currentWaypointLeft].InverseTransformPoint(carControllerAI.currentWaypointTransform.position);
            RelativeWaypointPositionRightOnCar = waypointsRight[currentWaypointRightOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
            RelativeWaypointPositionLeftOnCar = waypointsLeft[currentWaypointLeftOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
            RelativeWaypointPositionSideways = waypoints[currentWaypointS].InverseTransformPoint(myTransform.position);
            RelativeWaypointPositionLaps = waypoints[currentWaypointLaps].InverseTransformPoint(carControllerAI.GetCenter().position);
        }

        // Recomputes maxSpeed for the waypoints the leading edge moved over since the previous
        // step. Both edges are wrapped to 0 first; when last > current the range crosses the end
        // of the list and is done in two loops, last..Count-1 and then 0..current-1.
        if (lastWaypointsForSpeed != currentWaypointsForSpeed)
        {
            if (currentWaypointsForSpeed >= waypoints.Count) currentWaypointsForSpeed = 0;
            if (lastWaypointsForSpeed >= waypoints.Count) lastWaypointsForSpeed = 0;
            if (lastWaypointsForSpeed > currentWaypointsForSpeed)
            {
                for (int i = lastWaypointsForSpeed; i < waypoints.Count; i++)
                {
                    // Under a yellow flag the full recompute is replaced: indices strictly between
                    // firstWaypointSpdRest and lastWaypointSpdRest get spdLimit and the others
                    // keep their stored value. When first > last the zone wraps; first 190 and
                    // last 10 on 200 waypoints cover 195 and 5 but not 100.
                    if (!carControllerAI.yellowFlag)
                    {
                        carControllerAI.maxSpeed[i] = carControllerAI.GetMaxSpeed(i, radius[i], ref waypoints, ref bankedAngle);
                    }
                    else
                    {
                        if ((i > carControllerAI.firstWaypointSpdRest && i < carControllerAI.lastWaypointSpdRest)
                            || (carControllerAI.firstWaypointSpdRest > carControllerAI.lastWaypointSpdRest && (i > carControllerAI.firstWaypointSpdRest || i < carControllerAI.lastWaypointSpdRest)))
                        {
                            carControllerAI.maxSpeed[i] = carControllerAI.spdLimit;
                        }

                    }

                }
                // Second half of a wrapped range, from the start of the list up to the leading
                // edge.
                for (int i = 0; i < currentWaypointsForSpeed; i++)
                {
                    if (!carControllerAI.yellowFlag)
                    {
                        carControllerAI.maxSpeed[i] = carControllerAI.GetMaxSpeed(i, radius[i], ref waypoints, ref bankedAngle);
                    }
                    else
                    {
                        if ((i > carControllerAI.firstWaypointSpdRest && i < carControllerAI.lastWaypointSpdRest)
                            || (carControllerAI.firstWaypointSpdRest > carControllerAI.lastWaypointSpdRest && (i > carControllerAI.firstWaypointSpdRest || i < carControllerAI.lastWaypointSpdRest)))
                        {
                            carControllerAI.maxSpeed[i] = carControllerAI.spdLimit;
                        }
                    }

                }
            }
            else
            {

                // Range without a wrap; usually one index, since the leading edge moves at most
                // one per step, but wider after SwitchTrack moves the trailing edge back.
                for (int i = lastWaypointsForSpeed; i < currentWaypointsForSpeed; i++)
                {
                    if (!carControllerAI.yellowFlag)
                    {
                        carControllerAI.maxSpeed[i] = carControllerAI.GetMaxSpeed(i, radius[i], ref waypoints, ref bankedAngle);
                    }
                    else
                    {
                        if ((i > carControllerAI.firstWaypointSpdRest && i < carControllerAI.lastWaypointSpdRest)
                            || (carControllerAI.firstWaypointSpdRest > carControllerAI.lastWaypointSpdRest && (i > carControllerAI.firstWaypointSpdRest || i < carControllerAI.lastWaypointSpdRest)))
                        {
                            carControllerAI.maxSpeed[i] = carControllerAI.spdLimit;
                        }
                    }

                }
            }



        }


        // How far the leading edge is ahead of the sideways cursor, counted across the wrap: on
        // 200 waypoints, S 190 and edge 5 give 5 + 10 = 15, while S 50 and edge 70 give 20.
        int difference = currentWaypointS > currentWaypointsForSpeed ? currentWaypointsForSpeed + (waypoints.Count - currentWaypointS) : (waypoints.Count - currentWaypointS) - (waypoints.Count - currentWaypointsForSpeed);
        lastWaypointsForSpeed = currentWaypointsForSpeed;
        // The leading edge moves one waypoint per step while it is under a fifth of the track
        // ahead (40 on 200 waypoints, by integer division). Setting last just before the increment
        // makes the next step's window that single index.
        if (difference < waypoints.Count / 5) currentWaypointsForSpeed++;


        // Sideways cursor: it steps forward when the car has passed waypoint S and back when the
        // car has fallen behind the previous waypoint; between the two it stays.
        RelativeWaypointPositionPrevious = waypoints[previousWaypoint].InverseTransformPoint(carControllerAI.GetCenter().position);
        if (RelativeWaypointPositionSideways.z > 0)
        {
            previousWaypoint = currentWaypointS;
            currentWaypointS++;
            // The forward wrap to 0 does not depend on AutoClose.
            if (currentWaypointS >= waypoints.Count) currentWaypointS = 0;
            if (previousWaypoint >= waypoints.Count) previousWaypoint = 0;
            RelativeWaypointPositionSideways = waypoints[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
            currentWaypointLeftOnCar = managerCurrentWaypointLeft[currentWaypointS];
            currentWaypointRightOnCar = managerCurrentWaypointRight[currentWaypointS];
            RelativeWaypointPositionRightOnCar = waypointsRight[currentWaypointRightOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
            RelativeWaypointPositionLeftOnCar = waypointsLeft[currentWaypointLeftOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
            RelativeWaypointPositionPrevious = waypoints[previousWaypoint].InverseTransformPoint(carControllerAI.GetCenter().position);
        }
        else if (RelativeWaypointPositionPrevious.z < 0)
        {
            // On a subtrack the cursor does not step back below 0; on the main track index 0 steps
            // back to the last waypoint when AutoClose is set and otherwise stays at 0. After the
            // step, previousWaypoint equals currentWaypointS.
            if ((currentTrack == 0 || currentWaypointS > 0))
            {
                currentWaypointS--;
                previousWaypoint = currentWaypointS;
                if (currentWaypointS < 0 && manager.waypointsManager.AutoClose) currentWaypointS = waypoints.Count - 1;
                else if (currentWaypointS < 0 && !manager.waypointsManager.AutoClose) currentWaypointS = 0;
                if (previousWaypoint < 0 && manager.waypointsManager.AutoClose) previousWaypoint = waypoints.Count - 1;
                else if (previousWaypoint < 0 && !manager.waypointsManager.AutoClose) previousWaypoint = 0;
                RelativeWaypointPositionSideways = waypoints[currentWaypointS].InverseTransformPoint(carControllerAI.GetCenter().position);
                currentWaypointLeftOnCar = managerCurrentWaypointLeft[currentWaypointS];
                currentWaypointRightOnCar = managerCurrentWaypointRight[currentWaypointS];
                RelativeWaypointPositionRightOnCar = waypointsRight[currentWaypointRightOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
                RelativeWaypointPositionLeftOnCar = waypointsLeft[currentWaypointLeftOnCar].InverseTransformPoint(carControllerAI.GetCenter().position);
                RelativeWaypointPositionPrevious = waypoints[previousWaypoint].InverseTransformPoint(carControllerAI.GetCenter().position);
            }
        }

        // The lap cursor advances when the car passes its waypoint within lapCounterWidth
        // sideways. Passing the last waypoint wraps it to 0 and closes a lap: the lap time is
        // taken, the timer restarts and, unless the race has ended, the lap number, total time,
        // fastest lap and callbacks are updated.
        if (RelativeWaypointPositionLaps.z > 0)
        {
            if (Mathf.Abs(RelativeWaypointPositionLaps.x) < lapCounterWidth || lapCounterWidth == 0)
            {
                currentWaypointLaps++;
                if (currentWaypointLaps > waypoints.Count - 1)
                {
                    currentWaypointLaps = 0;
                    carControllerAI.getEllapsedTime();
                    carControllerAI.TimerStart();
                    if (!carControllerAI.GetEndRace())
                    {
                        carControllerAI.SetLap(carControllerAI.GetLap() + 1);
                        carControllerAI.SetTotalTime(carControllerAI.GetTotalTime() + carControllerAI.GetEllapsedTime());
                        if (carControllerAI.GetEllapsedTime() < carControllerAI.fastestLapTime || carControllerAI.fastestLapTime == 0)
                        {
                            carControllerAI.fastestLapTime = carControllerAI.GetEllapsedTime();
                        }
                        if (carControllerAI.onLapCompleted != null) carControllerAI.onLapCompleted();
                        if (carControllerAI.onLapCompletedValue != null) carControllerAI.onLapCompletedValue(carControllerAI.GetLap());
                    }
                }
            }
        }

        // The main cursor steps forward once the car is less than lookAheadDistance behind its
        // waypoint; with lookAheadDistance 20 it holds at z = -25 and advances at z = -15.
        if (RelativeWaypointPosition.z > -carControllerAI.lookAheadDistance)
        {
            // Under a yellow flag, a current waypoint inside the restricted zone gets spdLimit
            // written at both the main and the sideways index.
            if (!carControllerAI.yellowFlag)
            {
            }
            else
            {
                if ((currentWaypoint > carControllerAI.firstWaypointSpdRest && currentWaypoint < carControllerAI.lastWaypointSpdRest)
                    || (carControllerAI.firstWaypointSpdRest > carControllerAI.lastWaypointSpdRest && (currentWaypoint > carControllerAI.firstWaypointSpdRest || currentWaypoint < carControllerAI.lastWaypointSpdRest)))
                {
                    carControllerAI.maxSpeed[currentWaypoint] = carControllerAI.spdLimit;
                    carControllerAI.maxSpeed[currentWaypointS] = carControllerAI.spdLimit;
                }
            }
            previousWaypointSteer = currentWaypoint;
            currentWaypoint++;
            // At the end of the list a subtrack hands back to its end track through SwitchTrack
            // with -1, landing on this subtrack's end waypoint; the main track wraps to 0.
            if (currentWaypoint >= waypoints.Count)
            {
                if (currentTrack > 0)
                    SwitchTrack(manager.mainManager[currentTrack - 1].myMainTrackEnd, true, -1);
                else currentWaypoint = 0;
            }
            if (previousWaypointSteer >= waypoints.Count) previousWaypointSteer = 0;
            // When the next subtrack on the path starts at the new waypoint, the car enters it; on
            // success nextTrack becomes that subtrack's end track, which AddNextTrackToPath
            // expands on the next step. SwitchTrack is evaluated last, so it runs only after the
            // waypoint match.
            if ((nextTrackPath.Count != 0 && nextTrackPath[nextTrackPath.Count - 1] > 0) && currentWaypoint == manager.mainManager[nextTrackPath[nextTrackPath.Count - 1] - 1].mainTrackInitialWaypoint &&
                SwitchTrack(nextTrackPath[nextTrackPath.Count - 1], false, -1))
            {
                nextTrack = manager.mainManager[currentTrack - 1].myMainTrackEnd;
            }

            // Edge cursors and edge-relative positions are refreshed after any switch, so they
            // index the newly bound lists.
            currentWaypointLeft = managerCurrentWaypointLeft[currentWaypoint];
            currentWaypointRight = managerCurrentWaypointRight[currentWaypoint];
            relativeLWPosition = waypointsLeft[currentWaypointLeft].InverseTransformPoint(carControllerAI.currentWaypointTransform.position);
            relativeRWPosition = waypointsRight[currentWaypointRight].InverseTransformPoint(carControllerAI.currentWaypointTransform.position);
            RelativeWaypointPosition = waypoints[currentWaypoint].InverseTransformPoint(myTransform.position);
            RelativeWaypointPositionRight = waypointsRight[currentWaypointRight].InverseTransformPoint(myTransform.position);
            RelativeWaypointPositionLeft = waypointsLeft[currentWaypointLeft].InverseTransformPoint(myTransform.position);
            // Sideways distance from each edge waypoint to the centre point at the current
            // waypoint, taken as absolute values.
            clampOffsetL = Mathf.Abs(waypointsLeft[currentWaypointLeft].InverseTransformPoint(waypoints[currentWaypoint].position).x);
            clampOffsetR = Mathf.Abs(waypointsRight[currentWaypointRight].InverseTransformPoint(waypoints[currentWaypoint].position).x);
        }

        else if (RelativeWaypointPosition.z < (-carControllerAI.lookAheadDistance * 2))
        {
            // Steps back only when the car is more than twice lookAheadDistance behind (z < -40
            // for 20), with the same subtrack and AutoClose rules as the sideways cursor.
            if (currentTrack == 0 || currentWaypoint > 0)
            {
                previousWaypointSteer = currentWaypoint;
                currentWaypoint--;
                if (currentWaypoint < 0 && manager.waypointsManager.AutoClose) currentWaypoint = waypoints.Count - 1;
                else if (currentWaypoint < 0 && !manager.waypointsManager.AutoClose) currentWaypoint = 0;
                if (previousWaypointSteer < 0 && manager.waypointsManager.AutoClose) previousWaypointSteer = waypoints.Count - 1;
                else if (previousWaypointSteer < 0 && !manager.waypointsManager.AutoClose) previousWaypointSteer = 0;
                currentWaypointLeft = managerCurrentWaypointLeft[currentWaypoint];
                currentWaypointRight = managerCurrentWaypointRight[currentWaypoint];
                relativeLWPosition = waypointsLeft[currentWaypointLeft].InverseTransformPoint(carControllerAI.currentWaypointTransform.position);
                relativeRWPosition = waypointsRight[currentWaypointRight].InverseTransformPoint(carControllerAI.currentWaypointTransform.position);
                RelativeWaypointPosition = waypoints[currentWaypoint].InverseTransformPoint(myTransform.position);
                RelativeWaypointPositionRight = waypointsRight[currentWaypointRight].InverseTransformPoint(myTransform.position);
                RelativeWaypointPositionLeft = waypointsLeft[currentWaypointLeft].InverseTransformPoint(myTransform.position);
                clampOffsetL = Mathf.Abs(waypointsLeft[currentWaypointLeft].InverseTransformPoint(waypoints[currentWaypoint].position).x);
                clampOffsetR = Mathf.Abs(waypointsRight[currentWaypointRight].InverseTransformPoint(waypoints[currentWaypoint].position).x);
            }
        }

        // Yellow lines join the car to the edge points level with it; white and red lines join the
        // target to the right and left edge points.
        if (debugMode)
        {
            Debug.DrawLine(myTransform.position, waypointsRight[currentWaypointRightOnCar].position, Color.yellow);
            Debug.DrawLine(myTransform.position, waypointsLeft[currentWaypointLeftOnCar].position, Color.yellow);
            Debug.DrawLine(carControllerAI.currentWaypointTransform.position, waypointsRight[currentWaypointRight].position, Color.white);
            Debug.DrawLine(carControllerAI.currentWaypointTransform.position, waypointsLeft[currentWaypointLeft].position, Color.red);
        }

        // Zeroes the target's sideways offset when it lies on the far side of an edge: the left
        // keeps only x ≥ 0 and the right only x ≤ 0.
        relativeLWPosition = (relativeLWPosition.x < 0) ? new Vector3(0, relativeLWPosition.y, relativeLWPosition.z) : relativeLWPosition;
        relativeRWPosition = (relativeRWPosition.x > 0) ? new Vector3(0, relativeRWPosition.y, relativeRWPosition.z) : relativeRWPosition;
    }

    /// <summary>
    /// Flags wrong way when the sideways waypoint's forward and the car's forward differ by more
    /// than 120 degrees; both are unit vectors, so a dot product below -0.5 means that angle.
    /// </summary>
    void CheckWrongWay()
    {
        if (Vector3.Dot(waypoints[currentWaypointS].forward, myTransform.forward) < -0.5f)
        {
            carControllerAI.wrongWay = true;
        }
        else
        {
            carControllerAI.wrongWay = false;
        }
    }

    /// <summary>
    /// Walks back from the requested subtrack through each one's myMainTrackInitial until it
    /// reaches the main track (0), appending as it goes, so the path ends with the subtrack the car
    /// can reach from where it is. For example, nextTrack 3, which starts on track 2, which starts
    /// on the main track, gives [3, 2]; 2 is entered first and removed, leaving [3].
    /// </summary>
    void AddNextTrackToPath()
    {
        while (nextTrack > 0)
        {
            nextTrackPath.Add(nextTrack);
            nextTrack = manager.mainManager[nextTrack - 1].myMainTrackInitial;
        }
    }

    /// <summary>
    /// Each frame, converts the sideways cursor into a race distance and a ranking value. Distances
    /// come from the main track's SegmentDistanceFromStart1, so on a subtrack or in the pit lane
    /// the cursors are first mapped onto the main-track stretch they stand beside.
    /// </summary>
    void Update()
    {
        float distanceToLast = RelativeWaypointPositionSideways.z;
        float d = distanceToLast - RelativeWaypointPositionPrevious.z;
        // Fraction of the current segment still ahead: with the car 3 behind waypoint S (z -3) and
        // 7 past the previous one (z 7), d = -10 and lerpRatio = 0.3. A zero-length segment gives
        // 0.
        float lerpRatio = d == 0 ? 0 : (distanceToLast / d);
        int sectorIndex = currentWaypointS;
        int prevSectorindex = previousWaypoint;
        float lastPieceDistance = 0;
        if (currentTrack != 0)
        {
            // The subtrack index is mapped proportionally onto the main-track stretch from its
            // initial to its end waypoint, using numSegments.
            sectorIndex = Mathf.RoundToInt(Mathf.Lerp(manager.mainManager[currentTrack - 1].mainTrackInitialWaypoint, manager.mainManager[currentTrack - 1].mainTrackEndWaypoint, (float)currentWaypointS / manager.mainManager[currentTrack - 1].numSegments));
            prevSectorindex = Mathf.RoundToInt(Mathf.Lerp(manager.mainManager[currentTrack - 1].mainTrackInitialWaypoint, manager.mainManager[currentTrack - 1].mainTrackEndWaypoint, (float)previousWaypoint / manager.mainManager[currentTrack - 1].numSegments));
            // At the subtrack's first segment the local z to its waypoint 0 is carried as
            // lastPieceDistance.
            if (currentWaypointS == 0) lastPieceDistance = RelativeWaypointPositionSideways.z;
        }
        // In the pit lane the indices are mapped with the same split as at the pit exit.
        if (onPits)
        {
            if (carInputs.GetDrivetrain() || carControllerAI.isExternalCarPhysics)
            {
                if (carInputs.GetGoPits() && currentWaypoint == IRDSWPManager.pitEntrance && currentTrack == 0)
                {
                    if (IRDSWPManager.pitExit < IRDSWPManager.pitEntrance)
                    {
                        int pLenght = waypoints.Count - 1 - IRDSWPManager.pitEntrance;
                        int pLenght2 = IRDSWPManager.pitExit;
                        float ratio = (float)pLenght / (pLenght + pLenght2);
                        int midWaypoint = Mathf.RoundToInt(IRDSWPManager.numsegmentsPit * ratio);
                        if (currentWaypointS < midWaypoint)
                        {
                            sectorIndex = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.pitEntrance, manager.waypointsManager.waypointsSerialized.Count - 1, currentWaypointS / (IRDSWPManager.numsegmentsPit * ratio)));
                            prevSectorindex = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.pitEntrance, manager.waypointsManager.waypointsSerialized.Count - 1, Mathf.Clamp(previousWaypoint, 0, IRDSWPManager.numsegmentsPit - 1) / (IRDSWPManager.numsegmentsPit * ratio)));
                            if (currentWaypointS == 0) lastPieceDistance = RelativeWaypointPosition.z;
                        }
                        else
                        {
                            int pastMidWaypoint = Mathf.RoundToInt(currentWaypointS - midWaypoint);
                            int pastMidPrevious = Mathf.RoundToInt(previousWaypoint - midWaypoint);
                            ratio = (float)pLenght2 / (pLenght + pLenght2);
                            sectorIndex = Mathf.RoundToInt(Mathf.Lerp(0, IRDSWPManager.pitExit, pastMidWaypoint / (IRDSWPManager.numsegmentsPit * ratio)));
                            prevSectorindex = Mathf.RoundToInt(Mathf.Lerp(0, IRDSWPManager.pitExit, Mathf.Clamp(pastMidPrevious, 0, IRDSWPManager.numsegmentsPit - 1) / (IRDSWPManager.numsegmentsPit * ratio)));
                            if (currentWaypointS == 0) lastPieceDistance = RelativeWaypointPosition.z;
                        }
                    }
                    else
                    {
                        sectorIndex = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.pitEntrance, IRDSWPManager.pitExit, (float)currentWaypointPit / IRDSWPManager.numsegmentsPit));
                        prevSectorindex = Mathf.RoundToInt(Mathf.Lerp(IRDSWPManager.pitEntrance, IRDSWPManager.pitExit, (float)Mathf.Clamp(currentWaypointPit, 0, IRDSWPManager.numsegmentsPit - 1) / IRDSWPManager.numsegmentsPit));
                        if (currentWaypointPit == 0) lastPieceDistance = RelativeWaypointPosition.z;
                    }
                }
            }
        }

        // Interpolates only when moving forward between distinct sectors; distances 100 and 110
        // with lerpRatio 0.3 give -110 + 10 × 0.3 = -107. myDistance is negative and falls as the
        // car advances.
        if (prevSectorindex < sectorIndex)
        {
            carControllerAI.myDistance = (-manager.waypointsManager.SegmentDistanceFromStart1[sectorIndex]) + ((manager.waypointsManager.SegmentDistanceFromStart1[sectorIndex] - manager.waypointsManager.SegmentDistanceFromStart1[prevSectorindex]) * lerpRatio) + lastPieceDistance;
        }
        else
        {
            // Otherwise, as when the previous index lies past S across the wrap, no interpolation
            // is done.
            carControllerAI.myDistance = (-manager.waypointsManager.SegmentDistanceFromStart1[sectorIndex]) + lastPieceDistance;
        }
        // Each completed lap subtracts 1.5 lap lengths (the last entry of
        // SegmentDistanceFromStart1), which exceeds any distance within a lap, so a car a lap up
        // ranks ahead; half the car depth is also subtracted. On lap 3 with a lap length of 1000,
        // the lap term is 3000.
        if (!carControllerAI.GetEndRace()) carControllerAI.SetPosition((carControllerAI.myDistance) - (carControllerAI.GetLap() - 1) * 1.5f * manager.waypointsManager.SegmentDistanceFromStart1[manager.waypointsManager.numSegments - 1] - carControllerAI.GetCarDepth() / 2f);
        // On lap 1, before the first lap waypoint is passed, the ranking value is the
        // straight-line distance to that waypoint instead.
        if (currentWaypointLaps == 0 && carControllerAI.GetLap() == 1 && !carControllerAI.GetEndRace())
        {
            carControllerAI.SetPosition(RelativeWaypointPositionLaps.magnitude);
        }
    }
}
