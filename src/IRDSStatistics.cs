/*
 * Drives the race HUD: a countdown that releases the cars, the player's position, lap and lap-time
 * labels, a minimap with one icon per car, a per-car standings list, and extra textures and labels
 * that react to race mode and wrong-way driving. Start pulls the eligible cars from the parent
 * IRDSManager and builds one child object per car, holding a minimap icon and a standings line. It
 * then lays every element out in pixels scaled by screen width over 1500, and hides it all. Update
 * shows the HUD once the camera has a target and runs the countdown until canRace turns true. It
 * also sorts the car list into standing order every frame and, every nextActionTime seconds,
 * writes racePosition into each car and redraws icons and rows. The car list and the icon list are
 * matched by index, so each add or remove on one is mirrored on the other.
 */
using System.Collections.Generic;

using System.Text;

using UnityEngine;

/// Shows some useful information about a race in a nice GUI.
/// Must be a child of the IRDSManager in the hierachy.
public class IRDSStatistics : MonoBehaviour {

    /// <summary>
    /// startRace plays StartRace on each new counted second; on the second that releases the race
    /// it plays StartRace2 instead.
    /// </summary>
    public AudioClip StartRace;
    public AudioClip StartRace2;
    /// <summary>
    /// Both sources are created by Start only while still null, so a rerun of Start through
    /// Initialize reuses them rather than adding more audio children.
    /// </summary>
    AudioSource stratRaceSource;
    AudioSource stratRace2Source;
    public Font statsFonts;
    public int statsFontSize;
    /// <summary>
    /// When false, in-game standings rows get no new text; end-race rows are still drawn if
    /// enableEndRaceStandings is set and the current car has finished.
    /// </summary>
    public bool playerStats = true;

    public bool position = true;
    public bool lap = true;
    public bool lapTimes = true;

    /// <summary>
    /// mapOffSetX and mapOffSetY multiply the screen space left after the map's own scaled size.
    /// With 0 the map sits at the left or bottom edge, with 1 at the right or top edge.
    /// </summary>
    public bool miniMaps = true;
    public float mapOffSetX = 762;
    public float mapOffSetY = 510;
    public float miniMapwidth = 200;
    public float miniMapheight = 200;
    /// <summary>
    /// Drawn purely at its pixelInset rectangle, because createMinimap zeroes its transform
    /// position and scale.
    /// </summary>
    public GUITexture miniMap;

    public float sceneWidth = 500;
    public float sceneHeight = 500;

    /// <summary>
    /// One child GameObject per tracked car, index-matched to OpponentsVar. Its GUITexture is that
    /// place's minimap icon and its GUIText that place's standings row. drawPlayersStats indexes
    /// both lists with the same i, so their counts must stay equal.
    /// </summary>
    private List<GameObject> carsMinimap = new List<GameObject>();
    public float iconSize = 10;
    public GameObject player;
    public Texture2D playerIcon;
    public Texture2D enemyIcon;
    /// <summary>
    /// Half of iconSize, set at the end of Start. Scaled by proportionalSize, it is subtracted from
    /// each icon position so the icon is centred on the car.
    /// </summary>
    private float  iconHalfSize;

    /// <summary>
    /// Multiply SscreenWidth and SscreenHeight, the screen minus the scaled stats block. The first
    /// standings row is drawn there and each later row steps downward.
    /// </summary>
    public float statsOffSetX = 762;
    public float statsOffSetY = 510;
    public Color statsColor = Color.white;
    public Color statsHighlightColor = Color.yellow;
    public float statsWidth = 200;
    public float statsHeight = 200;

    public bool showCarName = false;
    public bool showDriverName = true;
    public bool showDriverLapTime = false;
    public bool showDriverLaps = false;
    public bool showDriverTotalTime = false;

    /// <summary>
    /// Time of the last stats tick. Update measures from it to throttle the standings redraw and
    /// the lap check to once per nextActionTime.
    /// </summary>
    private float startTime;
    /// <summary>
    /// Time the countdown clock began, set by Start and StartTheRace; countdown seconds are
    /// measured from it.
    /// </summary>
    public static float startTime1;
    /// <summary>
    /// Seconds since the last stats tick, refreshed each active Update.
    /// </summary>
    public static float ellapsedT;
    /// <summary>
    /// Seconds between stats ticks; 0.2 redraws standings and icons about five times a second.
    /// </summary>
    public float nextActionTime = 0.2f;
    private int day;
    private int hour;
    private int min;
    private int sec;
    private int fraction;
    /// <summary>
    /// Scratch string written by timeFormat through its out parameter and shared by every caller in
    /// this class.
    /// </summary>
    private string timeCounter;

    /// <summary>
    /// Screen size minus the scaled minimap (M) or stats block (S): the span over which the map and
    /// stats offsets move. Example: a 1920-wide screen gives proportionalSize 1.28, so a 200-pixel
    /// map leaves MscreenWidth 1664.
    /// </summary>
    float MscreenWidth;
    float MscreenHeight;
    float SscreenWidth;
    float SscreenHeight;

    public Vector2 positionPos;
    public Vector2 positionLabelPos;
    public GUIText positionOBJ;
    public GUIText positionLabelOBJ;
    public Font positionFonts;
    public int positionFontSize;
    public Color positionColor = Color.white;
    public Color positionLabelColor = Color.white;
    public Font positionLabelFonts;
    public int positionLabelFontSize;

    public Vector2 lapsPos;
    public Vector2 lapsLabelPos;
    public GUIText lapsOBJ;
    public Color lapsColor;
    public GUIText lapsLabelOBJ;
    public Color lapsLabelColor = Color.white;
    public Font lapsFonts;
    public int lapsFontSize;
    public Font lapsLabelFonts;
    public int lapsLabelFontSize;

    /// <summary>
    /// Last racePosition read from CurrentCar. It starts at 0, so the first nonzero place always
    /// rewrites the position label.
    /// </summary>
    private int currentCarPosition = 0;

    public GUIText lapTime;
    public int lapTimeFontSize;
    public Color lapTimeColor = Color.white;
    public string laptimeText = "Lap time: ";
    public Font latTimeFonts;
    public Vector2 lapTimeOffSet;
    /// <summary>
    /// The player's car. Many HUD parts check it for null, and it decides which standings row gets
    /// the highlight colour.
    /// </summary>
    public IRDSCarControllerAI CurrentCar;
    /// <summary>
    /// Cars in the standings, re-sorted every active frame by compareOppPosition. After a stats
    /// tick, car i holds place i + 1. Awake replaces the list with a new empty one.
    /// </summary>
    private List<IRDSCarControllerAI> OpponentsVar = new List<IRDSCarControllerAI>();

    /// <summary>
    /// Replaces the number on the counter when the count reaches startCounterTime + 1.
    /// </summary>
    public string initialCounterFinalText = "Race!";

    /// <summary>
    /// World extent mapped onto the minimap: x for world x, y for world z. While left at zero with
    /// an active terrain, the terrain's size is used instead.
    /// </summary>
    public Vector2 terrainSize = new Vector2(0, 0);

    public IRDSCarCamera carCameraScript;
    /// <summary>
    /// Shared flag: false during the countdown and set true by startRace when the count finishes.
    /// Awake resets it. While it is true, Update takes the racing branch.
    /// </summary>
    public static bool canRace = false;

    /// <summary>
    /// When true, the counter shows startCounterTime + 1 minus the elapsed second (4, 3, 2, 1 for a
    /// count of 3); when false, it shows the elapsed second itself.
    /// </summary>
    public bool reverseCountDown = true;
    public int startCounterTime = 3;
    /// <summary>
    /// Second last counted. Once racing, Update recomputes it only to hide the counter.
    /// </summary>
    int counterSecond;


    // GUI
    public bool[] stickTogether = new bool[9];
    /// <summary>
    /// On the area minimap it is subtracted, scaled, from each icon position. On a line minimap its
    /// x (vertical line) or y (horizontal line) is the fixed coordinate of the line.
    /// </summary>
    public Vector2 mapIconsOffset = Vector2.zero;
    /// <summary>
    /// Screen width divided by 1500. Every HUD size and font is multiplied by it, so a
    /// 3000-pixel-wide screen draws everything twice the authored size.
    /// </summary>
    float proportionalSize;
    float screenWidth;
    float screenHeight;
    /// <summary>
    /// Set once activateGUI has run after the camera got a target. Awake clears it, so a restart
    /// shows the HUD again.
    /// </summary>
    bool GUIactivated = false;
    /// <summary>
    /// Second seen on the previous countdown frame; a change from it triggers the tick sound.
    /// </summary>
    int lastCount;

    /// <summary>
    /// Extra HUD textures. createNewTexturesAndLabels lays them out, and CheckOtherTexturesStatus
    /// shows or hides them by their flags.
    /// </summary>
    [SerializeField]
    public IRDSTextures[] newTextures;
    /// <summary>
    /// Extra labels. Their display flags decide what CheckOtherTexturesStatus writes into them or
    /// when it shows them.
    /// </summary>
    [SerializeField]
    public IRDSLabels[] newLabels;
    public bool newLabAndTexturesInitialized = false;

    /// <summary>
    /// Raised from the stats tick with the current car's lap count whenever it differs from
    /// currentCarLastLap.
    /// </summary>
    public delegate void OnCurrentCarLapCompleted(int currentLap);
    public event OnCurrentCarLapCompleted onCurrentCarLapCompleted;

    /// <summary>
    /// Raised from startRace on the frame the countdown releases the cars.
    /// </summary>
    public delegate void OnRaceStart();
    public event OnRaceStart onRaceStart;

    /// <summary>
    /// Settings for one extra texture. OffSetX/Y multiply the screen size, or the screen minus the
    /// texture when oldPosition is false; width and height are scaled by proportionalSize. The use
    /// and display flags tie its visibility to race end or wrong way.
    /// </summary>
    [System.Serializable]
    public class IRDSTextures
    {
        public GUITexture guiTexture;
        public float OffSetX = 0;
        public float OffSetY = 0;
        public float width = 200;
        public float height = 200;
        public bool stickTogether = false;
        public bool useForInGameStandings = false;
        public bool useForFinalStandings = false;
        public bool displayOnWrangway = false;
        public bool active = true;
        /// <summary>
        /// When true, the texture is placed against the full screen size. When false, it is placed
        /// against the screen minus its own scaled size, which keeps an offset of 1 on screen.
        /// </summary>
        public bool oldPosition = true;
    }

    /// <summary>
    /// Settings for one extra label. position multiplies the screen size, and the display flags
    /// pick a timer, the speed trap value or wrong-way visibility.
    /// </summary>
    [System.Serializable]
    public class IRDSLabels
    {
        public GUIText guitext;
        public Vector2 position = Vector2.zero;
        public bool stickTogether = false;
        public int fontSize = 10;
        public Color color = new Color(1, 1, 1);
        public bool active = true;
        public bool displayCheckPointTimer = false;
        public bool displayOnWrangway = false;
        public bool displayLastManTimer = false;
        public bool displaySpeedTrap = false;
        /// <summary>
        /// Unit for the speed trap text: KPH multiplies the value by 3.6 and MPH by 2.25; any other
        /// choice shows it unscaled.
        /// </summary>
        public IRDSCarGUI.DigitalOdometerType DisplaySpeed = IRDSCarGUI.DigitalOdometerType.KPH;
    }

    /// <summary>
    /// Time.time at which the countdown released the cars; every tracked driver gets this same
    /// value through SetStartTime.
    /// </summary>
    public static float raceStartTime = 0;

    /// Get a bool indicating if the race can start (times out 3 seconds by default on the startCounterTime value).
    public static bool GetCanRace()
    {
        return canRace;
    }

    /// <summary>
    /// Setting it true before the count finishes makes Update skip the countdown and take the
    /// racing branch.
    /// </summary>
    public static void SetCanRace(bool flag)
    {
        canRace = flag;
    }



    /// Get the player's driver object.
    public static IRDSCarControllerAI GetCurrentCar()
    {
        // Goes through the lazy instance property, so it works before Awake has set _instance, as
        // long as an IRDSStatistics exists in the scene.
        return instance.CurrentCar;
    }


    public static void SetCurrentCar(IRDSCarControllerAI car)
    {
        instance.CurrentCar = car;
    }

    
    /// Get the IRDSCamera object.
    public IRDSCarCamera GetCarCamera()
    {
        return carCameraScript;
    }

    /// Get the total laps to complete the race.
    public static int totalLaps = 5;
    /// <summary>
    /// Inspector value that Start copies into the static totalLaps, raised to 1 if lower: both 0
    /// and -2 become 1.
    /// </summary>
    public int totalLaps1 = 5;
    /// <summary>
    /// Returns the static value, which every instance shares.
    /// </summary>
    public int GetTotalLaps()
    {
        return totalLaps;
    }

    public bool GetPlayerStatsActive()
    {
        return playerStats;
    }

    public bool GetPositionActive()
    {
        return position;
    }

    public bool GetLapActive()
    {
        return lap;
    }

    public bool GetLapTimesActive()
    {
        return lapTimes;
    }

    public bool GetMiniMapsActive()
    {
        return miniMaps;
    }


    public void SetPlayerStatsActive(bool active)
    {
        playerStats = active;
    }

    public void SetPositionActive(bool active)
    {
        position = active;
    }

    public void SetLapActive(bool active)
    {
        lap = active;
    }

    public void SetLapTimesActive(bool active)
    {
        lapTimes = active;
    }

    /// <summary>
    /// Acts only on a change. Turning the map on re-enables it and every icon texture; turning it
    /// off disables them. Setting the current value again only stores it.
    /// </summary>
    public void SetMiniMapsActive(bool active)
    {
        if( miniMaps == false && active)
        {
            if( miniMap == null)
            {
                createMinimap();
            }
            else
            {
                miniMap.enabled = true;
                for (int i = 0; i < carsMinimap.Count; ++i)
                {
                    carsMinimap[i].GetComponent<GUITexture>().enabled = true;
                }
            }
        }
        if( miniMaps == true && active == false && miniMap != null)
        {
            miniMap.enabled = false;
            for (int i = 0; i < carsMinimap.Count; ++i)
            {
                carsMinimap[i].GetComponent<GUITexture>().enabled = false;
            }
        }
        miniMaps = active;
    }

    /// <summary>
    /// ToArray returns a new array, so callers cannot reorder the live list. GetAllDriversList
    /// below hands out the live list itself, which Update re-sorts every frame.
    /// </summary>
    public IRDSCarControllerAI[] GetAllDrivers()
    {
        return OpponentsVar.ToArray();
    }

    public List<IRDSCarControllerAI> GetAllDriversList()
    {
        return OpponentsVar;
    }

    /// <summary>
    /// Accepts only cars with a drivetrain or external physics and ignores duplicates. It adds one
    /// slot at the end so carsMinimap keeps the same length. Unlike Start, it does not apply the
    /// dontAddCops filter.
    /// </summary>
    public void AddOpponent(IRDSCarControllerAI newOpp)
    {
        if (newOpp.GetCarInputs().GetDrivetrain() || newOpp.isExternalCarPhysics)
        {
            if (!OpponentsVar.Contains(newOpp))
            {
                OpponentsVar.Add(newOpp);
                AddOneOpponentVars();
            }
        }
    }

    /// <summary>
    /// Removes the last slot rather than one tied to the car. Slots are matched by index, and
    /// drawPlayersStats reassigns their textures and text each tick, so only the count matters. If
    /// the car was not tracked, it returns false and leaves the slots alone.
    /// </summary>
    public bool RemoveOpponent(IRDSCarControllerAI Opp)
    {
        bool result = OpponentsVar.Remove(Opp);
        if (result)
        {
            RemoveOpponentVars();
        }
        return result;
    }

    /// <summary>
    /// Reads racePosition, which drawPlayersStats rewrites only at stats ticks, so it can trail the
    /// latest sort by up to nextActionTime.
    /// </summary>
    public int GetCarPosition(IRDSCarControllerAI carToFind)
    {
        return carToFind.racePosition;
    }


    /// <summary>
    /// The attribute's error flag makes any use of mainInstance a compile error.
    /// </summary>
    [System.ObsoleteAttribute("This variable have been replaced with \"instance\" to use the same name convention on all singleton classes", true)]
    public static IRDSStatistics mainInstance;

    private static IRDSStatistics _instance;
    /// <summary>
    /// Looks up the scene's IRDSStatistics the first time it is read; Awake also assigns _instance.
    /// The static methods below use _instance directly, so they need Awake to have run.
    /// </summary>
    public static IRDSStatistics instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
            return _instance;
            
        }
    }

    /// <summary>
    /// While true, Update skips the countdown and treats the race as under way; StartTheRace clears
    /// it.
    /// </summary>
    public bool startRaceManually = false;
    /// <summary>
    /// Takes the sibling camera out of free mode so Update's guard passes again, and resets
    /// startTime1 so the counting restarts from zero.
    /// </summary>
    public void StartTheRace()
    {
        startRaceManually = false;
        var cam = transform.parent.GetComponentInChildren<IRDSCarCamera>();
        if (cam != null)
        {
            cam.forceFreeCamera = false;
            cam.freeCamera = false;
        }

        startTime1 = Time.time;
    }

    /// <summary>
    /// Refills the manager's car list with every IRDSCarControllerAI in the scene and reinitializes
    /// each car. Initialize then reruns setup: Awake empties OpponentsVar, and Start refills it
    /// from that manager list.
    /// </summary>
    public static void RestartRaceWithoutDestroyingCars()
    {
        IRDSCarControllerAI[] allCars = FindObjectsOfType(typeof(IRDSCarControllerAI)) as IRDSCarControllerAI[];
        _instance.manager.OpponentsVar.Clear();
        for (int i = 0; i < allCars.Length; ++i)
        {
            _instance.manager.OpponentsVar.Add(allCars[i]);
            allCars[i].Initialize();
        }

        Initialize();
    }

    /// <summary>
    /// Destroys each car's root object at once and then clears the list. The slots in carsMinimap
    /// are left as they are.
    /// </summary>
    public static void DestroyAllCars()
    {
        foreach (IRDSCarControllerAI opp in _instance.OpponentsVar)
        {
            DestroyImmediate(opp.transform.root.gameObject);
        }

        _instance.OpponentsVar.Clear();
    }


    /// <summary>
    /// Clears the camera target and reinitializes the camera, then reruns Awake and Start. With no
    /// target, Update's countdown waits until the camera has one again.
    /// </summary>
    public static void Initialize()
    {
        _instance.carCameraScript.target = null;
        _instance.carCameraScript.Initialize();
        _instance.Awake();
        _instance.Start();
    }

    /// <summary>
    /// Resets per-race state: the HUD-shown flag, canRace and the car list. It also finds the
    /// manager among the parents, which Start reads.
    /// </summary>
    void Awake()
    {

        GUIactivated = false;

        _instance = this;

        // Each create method reads a fixed slot: 0 laps label, 1 laps value, 2 position label, 3
        // position value, 4 lap time, 5 standings rows, 6 minimap. A set slot makes that element's
        // vertical offset scale with screen width instead of height.
        if (stickTogether == null || stickTogether.Length == 0 )
            stickTogether = new bool[9];
        
        manager = GetComponentInParent<IRDSManager>();
        canRace = false;
        OpponentsVar = new List<IRDSCarControllerAI>();
    }
    
    // Use this for initialization
    void Start()
    {
        // Layout sizes come first because createMinimap and the other create methods read them.
        // Example: a 1500x900 screen gives proportionalSize 1 and, with a 200-pixel map,
        // MscreenWidth 1300 and MscreenHeight 700.
        proportionalSize = Screen.width / 1500.0f;
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        totalLaps = totalLaps1 < 1 ? 1 : totalLaps1;

        if (stratRace2Source == null)
            stratRace2Source = CreateAudioSource(StartRace2, false, 1, false);

        if (stratRaceSource == null)
            stratRaceSource = CreateAudioSource(StartRace, false, 1, false);
        // Linear rolloff, with the maxDistance of 150000 set in CreateAudioSource, keeps the
        // countdown sounds near full volume across any normal distance.
        stratRace2Source.rolloffMode = AudioRolloffMode.Linear;
        stratRaceSource.rolloffMode = AudioRolloffMode.Linear;
        MscreenWidth = Screen.width - miniMapwidth * proportionalSize;
        MscreenHeight = Screen.height - miniMapheight * proportionalSize;
        SscreenWidth = Screen.width - statsWidth * proportionalSize;
        SscreenHeight = Screen.height - statsHeight * proportionalSize;
        IRDSCarControllerAI[] opponents = GetComponentInParent<IRDSManager>().OpponentsVar.ToArray();

        // Each kept car needs a drivetrain or external physics. With dontAddCops, a car in cop
        // mode stays only when carPilot is set on its inputs. Duplicates are skipped, so rerunning
        // Start does not add a car twice.
        foreach (IRDSCarControllerAI carval in manager.OpponentsVar)
        {
            if (carval.GetCarInputs().GetDrivetrain() || carval.isExternalCarPhysics)
            {
                if ( !dontAddCops || (dontAddCops && (carval.copMode == false || carval.GetCarInputs().carPilot == true )))
                {
                    if (!OpponentsVar.Contains(carval))
                    {
                        OpponentsVar.Add(carval);
                    }
                }
            }
        }
        
        // Must follow the filling of OpponentsVar, since it creates one slot per tracked car.
        getOpponentsVars();

        // Both clocks start now: the stats tick timer and the countdown timer.
        startTime = TimerStart();
        startTime1 = TimerStart();
        // The camera is found in the scene here. Its counter text stays hidden until startRace
        // shows it.
        carCameraScript = FindObjectOfType(typeof(IRDSCarCamera)) as IRDSCarCamera;
        carCameraScript.initalCounter.enabled = false;

        // Every element is laid out and then hidden. Update calls activateGUI on the first
        // countdown frame that has a camera target.
        createMinimap();
        createNewTexturesAndLabels();
        createPositionGUI();
        createLapGUI();
        createLapTime();
        deactivateGUI();

        iconHalfSize = iconSize / 2f;
    }


    /// This method is meant to be used after changing the position of the cars or similar scenerios when you want
    /// to force an update on the in game standings.
    public static void ForceStandingsUpdate()
    {
        // Due at once, not at the next nextActionTime tick, so a car that ends its race reads its final place.
        _instance.startTime = -Mathf.Infinity;
        // This Update still does nothing while time is paused, during the camera's initial view or
        // in free camera mode.
        _instance.Update();
    }
    

    // Update is called once per frame
    void Update()
    {
    // Marks the current car's sound controller each frame, whenever the car and its inputs are
    // present.
    if (CurrentCar != null && CurrentCar.GetCarInputs() != null && CurrentCar.GetCarInputs().soundController != null)
            CurrentCar.GetCarInputs().soundController.currentCar = true;

    // Nothing below runs while paused (timeScale 0), during the camera's initial view or in free
    // camera mode.
    if (Time.timeScale != 0 && IRDSCarCamera.initialView == false && carCameraScript.freeCamera == false)
    {
        // Countdown phase. It runs only once the camera has a target, and the first such frame
        // shows the HUD.
        if (canRace == false && !startRaceManually)
        {
            if (carCameraScript.target != null)
            {
                counterSecond = startRace(counterSecond);
                if (carCameraScript.target && !GUIactivated)
                {
                    GUIactivated = true;
                    activateGUI();
                }
            }
        }
        else
        {
            // Racing phase. The counter keeps counting from startTime1 and is hidden once past
            // startCounterTime + 1, for example at second 5 with a count of 3.
            counterSecond = Mathf.RoundToInt(getEllapsedTime(startTime1)) % 60;
            if (counterSecond > startCounterTime + 1)
            {
                carCameraScript.initalCounter.enabled = false;
            }
            CheckOtherTexturesStatus();
        }

        ellapsedT = getEllapsedTime(startTime);
        // Sorting every frame keeps the list order equal to the standings. Each car's racePosition
        // is written only at the next stats tick.
        OpponentsVar.Sort(compareOppPosition);
        CheckOtherTexturesStatus();

        if (CurrentCar != null)
        {
            // Stats tick: the timer resets, the lap label and lap event update if the current
            // car's lap changed, and standings and icons are redrawn.
            if (ellapsedT > nextActionTime)
            {
                startTime = TimerStart();
                if (carCameraScript.target && currentCarLastLap != CurrentCar.GetLap())
                {
                    currentCarLastLap = CurrentCar.GetLap();
                    GetLap();
                    if (onCurrentCarLapCompleted != null)
                    {
                        onCurrentCarLapCompleted(CurrentCar.GetLap());
                    }
                }
                drawPlayersStats();
            }

            // The position label is checked every frame, but the lap time only runs once the race
            // has started.
            GetPosition();
            if (canRace == true)
            {
                GetLapTime();
            }
        }
    }
    }

    /// <summary>
    /// Shows or hides the extra textures and labels by race state. Final-standings textures show
    /// only after the current car's race ends, in-game-standings textures only before it ends.
    /// Wrong-way textures show while the current car drives the wrong way. With no current car, the
    /// race counts as not ended.
    /// </summary>
    private void CheckOtherTexturesStatus()
    {

        for (int i = 0; i < newTextures.Length; ++i)
        {

            bool endRace = CurrentCar ? CurrentCar.GetEndRace() : false;

            if( newTextures[i].useForFinalStandings && endRace && newTextures[i].guiTexture.enabled == false )
            {
                newTextures[i].guiTexture.enabled = true;                
            }
            else if (newTextures[i].useForFinalStandings && endRace == false && newTextures[i].guiTexture.enabled == true )
            {
                newTextures[i].guiTexture.enabled = false;                
            }

            if (newTextures[i].useForInGameStandings && endRace == false && newTextures[i].guiTexture.enabled == false)
            {
                newTextures[i].guiTexture.enabled = true;                
            }
            else if (newTextures[i].useForInGameStandings && endRace && newTextures[i].guiTexture.enabled == true)
            {
                newTextures[i].guiTexture.enabled = false;                
            }

            // The wrong-way test comes last, so for a texture that has several flags its result
            // decides the final state.
            if (newTextures[i].displayOnWrangway && GetCurrentCar() && GetCurrentCar().wrongWay)
            {
                newTextures[i].guiTexture.enabled = true;
            }
            else if (newTextures[i].displayOnWrangway && newTextures[i].guiTexture.enabled == true)
            {
                newTextures[i].guiTexture.enabled = false;
            }


        }

        // Each label goes through one chain, and the first match wins: the last-man timer, then
        // the checkpoint timer, then the wrong-way flag, then the speed trap value. A label that
        // has a step's flag but fails that step's test is hidden there and passed on.
        for (int i = 0; i < newLabels.Length; ++i)
        {
            // A UnityEngine.Object converts to false when null or destroyed, so this flag tests
            // that the current car exists.
            bool currentCar = CurrentCar;
            if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && newLabels[i].displayLastManTimer && currentCar && manager.lastManStandingIsByTime)
            {
                newLabels[i].guitext.enabled = true;
                // Time left uses the lap-time format: 42.25 seconds reads 00:42:250.
                timeFormat(GetCurrentCar().lastManStandingTimeLeft, out timeCounter);
                newLabels[i].guitext.text = timeCounter;
            }
            else
            {
                if ( newLabels[i].displayLastManTimer && newLabels[i].guitext.enabled)
                {
                    newLabels[i].guitext.enabled = false;
                    
                }


                // The checkpoint timer shows only once checkPointStartTime is not -1.
                if (manager.raceModes == IRDSManager.RaceModes.CheckPoints && newLabels[i].displayCheckPointTimer && currentCar && manager.checkPointStartTime != -1)
                {
                    newLabels[i].guitext.enabled = true;
                    timeFormat(GetCurrentCar().checkPointTimeLeft, out timeCounter);
                    newLabels[i].guitext.text = timeCounter;
                }
                else
                {
                    if (newLabels[i].displayCheckPointTimer && newLabels[i].guitext.enabled)
                    {
                        newLabels[i].guitext.enabled = false;
                    }


                    if ( newLabels[i].displayOnWrangway && currentCar && GetCurrentCar().wrongWay)
                    {
                        newLabels[i].guitext.enabled = true;
                    }
                    else
                    {
                        if (newLabels[i].displayOnWrangway && newLabels[i].guitext.enabled)
                        {
                            newLabels[i].guitext.enabled = false;
                        }

                        if (manager.raceModes == IRDSManager.RaceModes.SpeedTrap && newLabels[i].displaySpeedTrap && currentCar )
                        {
                            newLabels[i].guitext.enabled = true;
                            float speedValue = GetCurrentCar().speedTrapPoints;
                            // Example: speedTrapPoints 40 shows 144 in KPH and 90 in MPH; the
                            // {0:0} format drops the decimals.
                            switch (newLabels[i].DisplaySpeed)
                            {
                                case IRDSCarGUI.DigitalOdometerType.KPH: speedValue *= 3.6f;
                                    break;
                                case IRDSCarGUI.DigitalOdometerType.MPH: speedValue *= 2.25f;
                                    break;
                            }
                            newLabels[i].guitext.text = string.Format("{0:0}", speedValue);
                        }
                        else if( newLabels[i].displaySpeedTrap && manager.raceModes != IRDSManager.RaceModes.SpeedTrap && newLabels[i].guitext.enabled)
                        {
                            newLabels[i].guitext.enabled = false;
                        }
                    }
                }
            }

        }
    }

	/// <summary>
	/// Runs each countdown frame and returns the counted second. With startCounterTime 3 and
	/// reverseCountDown, second 0 shows 4 with the counter hidden, and seconds 1 to 3 show 3, 2, 1.
	/// Second 4 shows initialCounterFinalText, sets canRace, gives every car the same start time
	/// and raises onRaceStart. Once canRace is true, Update stops calling this method.
	/// </summary>
	int startRace(int previousSecond)
	{
		carCameraScript.initalCounter.enabled = true;
		float ellapsedTime = getEllapsedTime(startTime1);
		// Elapsed time is rounded to whole seconds and wraps at 60, so the release second,
		// startCounterTime + 1, has to be below 60 to be reached.
		int second = Mathf.RoundToInt(ellapsedTime) % 60;

        if( reverseCountDown )
        {
            carCameraScript.initalCounter.text = (1 + startCounterTime - second).ToString();
        }
        else
        {
		    carCameraScript.initalCounter.text = second.ToString();
        }
      
	    // Release second: the start sound plays once, and every tracked driver gets the same start
	    // time.
	    if (second == startCounterTime + 1)
	    {
	        if (!stratRace2Source.isPlaying)
	        {
	            stratRace2Source.Play();
	        }
	        carCameraScript.initalCounter.text = initialCounterFinalText;
	        canRace = true;
                float time = Time.time;
                raceStartTime = time;
	        foreach (IRDSCarControllerAI driver in OpponentsVar)
	        {
	            driver.SetStartTime(time);
	        }
			if (onRaceStart != null)
			{
				onRaceStart();
			}
	    }
	    else if (second > startCounterTime + 2)
	    {
	        carCameraScript.initalCounter.enabled = true;
	    }
	    else if (second < 1)
	    {
	        // At second 0 the counter stays hidden, so the first number shown is startCounterTime
	        // with reverseCountDown.
	        carCameraScript.initalCounter.enabled = false;
	    }
	    else if (second >= 1)
	    {
	        carCameraScript.initalCounter.enabled = true;
	    }

	    // The tick sound plays on each new second except the release second, where the start sound
	    // plays instead. lastCount starts at 0, so second 0 plays no tick.
	    if (lastCount != second && second != (startCounterTime+1))
	    {
	        stratRaceSource.Play();
	    }
	    lastCount = second;
	    return second;
	}

	public void createMinimap()
	{
	    // With zero transform position and scale, a GUITexture is drawn purely at its pixelInset
	    // rectangle, in pixels from the bottom-left corner.
	    miniMap.transform.position = new Vector3(0, 0, miniMap.transform.position.z);
	    miniMap.transform.localScale = Vector3.zero;


	    
	    // Example with stickTogether[6] off: on a 1500x900 screen with a 200x200 map, mapOffSetX
	    // 0.5 and mapOffSetY 0.1 give a rect at x 650, y 70, sized 200x200. With the flag on, y
	    // becomes 0.1 × 1000 × 1 = 100, which depends on screen width only.
	    miniMap.pixelInset = new Rect(MscreenWidth * mapOffSetX, MscreenHeight * (mapOffSetY * ((stickTogether[6]) ? proportionalSize * 1000.0f / MscreenHeight : 1)), (miniMapwidth * proportionalSize), miniMapheight * proportionalSize);
	}

    /// <summary>
    /// Lays out and enables each active extra texture and label, and disables inactive ones. It
    /// reads screenWidth, screenHeight and proportionalSize, so Start or EditorUpdate must set them
    /// first.
    /// </summary>
    public void createNewTexturesAndLabels()
    {
        if (newTextures.Length != 0)
        {
            foreach (IRDSTextures gt in newTextures)
            {
                if (gt.active)
                {
                    gt.guiTexture.enabled = true;
                    gt.guiTexture.transform.position = new Vector3(0, 0, gt.guiTexture.transform.position.z);
                    gt.guiTexture.transform.localScale = Vector3.zero;

                    float availableWidth = screenWidth - gt.width * proportionalSize;
                    float availableHeight = screenHeight - gt.height * proportionalSize;
                    if (gt.oldPosition)
                    {
                        availableWidth = screenWidth;
                        availableHeight = screenHeight;
                    }

                    // With oldPosition, OffSetX 0.5 on a 1500-pixel screen puts the left edge at
                    // 750. Without it, a 200-pixel texture uses (1500 − 200) × 0.5 = 650, which
                    // centres it.
                    gt.guiTexture.pixelInset = new Rect(availableWidth * gt.OffSetX, availableHeight * (gt.OffSetY * ((gt.stickTogether) ? proportionalSize * 1000.0f / availableHeight : 1)), (gt.width * proportionalSize), gt.height * proportionalSize);
                }
                else
                {
                    gt.guiTexture.enabled = false;
                }
            }
        }

        if (newLabels.Length != 0)
        {
            foreach (IRDSLabels gt in newLabels)
            {
                if (gt.active)
                {
                    gt.guitext.enabled = true;
                    gt.guitext.transform.position = new Vector3(0, 0, gt.guitext.transform.position.z);
                    gt.guitext.transform.localScale = Vector3.zero;
                    // Font sizes scale with width and are floored: size 10 at proportionalSize
                    // 1.28 becomes 12.
                    gt.guitext.fontSize = Mathf.FloorToInt(gt.fontSize * proportionalSize);

                    // The material colour is only set while the game is playing.
                    if( Application.isPlaying )
                        gt.guitext.material.color = gt.color;
                    gt.guitext.pixelOffset = new Vector2(screenWidth * gt.position.x, screenHeight * (gt.position.y * ((gt.stickTogether) ? proportionalSize * 1000.0f / screenHeight : 1)));

                }
                else
                {
                    gt.guitext.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Places the lap-time text. The usable height is reduced by the scaled font size, so a y
    /// offset of 1 keeps the text on screen; stickTogether[4] ties its y to screen width.
    /// </summary>
    public void createLapTime()
    {
        lapTime.transform.position = new Vector3(0, 0, lapTime.transform.position.z);
        lapTime.transform.localScale = Vector3.zero;
        lapTime.fontSize = Mathf.FloorToInt(lapTimeFontSize * proportionalSize);
        if( Application.isPlaying)
            lapTime.GetComponent<GUIText>().material.color = lapTimeColor;
        lapTime.GetComponent<GUIText>().pixelOffset = new Vector2(screenWidth * lapTimeOffSet.x, (screenHeight - Mathf.FloorToInt(lapTimeFontSize * proportionalSize)) * (lapTimeOffSet.y * ((stickTogether[4]) ? proportionalSize * 1000.0f / screenHeight : 1)));
    }


    /// <summary>
    /// Shows Time.time minus the current car's start time each racing frame. For example, 75.5 s
    /// reads Lap time: 01:15:500 with the default prefix.
    /// </summary>
    private void GetLapTime()
    {
        timeFormat(Time.time - CurrentCar.GetStartTime(), out timeCounter);
        lapTime.GetComponent<GUIText>().text = laptimeText + timeCounter;
    }
    

    /// <summary>
    /// Rewrites the label only when the place changes. The total is the count of tracked cars, so
    /// third of eight reads 3/8.
    /// </summary>
    private void GetPosition()
    {
        int prevPos = currentCarPosition;
        searchMyPosition();
        if (prevPos != currentCarPosition)
        {
            positionOBJ.text = string.Format("{0:0}/{1:0}", currentCarPosition, OpponentsVar.Count);
        }
    }

    public int GetCurrentCarPosition()
    {
        return currentCarPosition;
    }

    public float GetCurrentCarTotalTime()
    {
        if (CurrentCar != null)
        {
            return CurrentCar.GetTotalTime();
        }
        else {
            return 0;
        }
    }

    /// <summary>
    /// With no current car it formats 0, which reads 00:00:00.
    /// </summary>
    public string GetCurrentCarTotalTimeString()
    {
        if (CurrentCar != null)
        {
            timeFormat(CurrentCar.GetTotalTime(), out timeCounter);
            return timeCounter;
        }
        else
        {
            timeFormat(0, out timeCounter);
            return timeCounter;
        }
    }

    public bool GetCurrentCarEndRace()
    {
        if (CurrentCar != null)
        {
            return CurrentCar.GetEndRace();
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// The label and the value are placed separately, with stickTogether[2] and [3]. Both y offsets
    /// use the screen height minus the scaled label font, keeping an offset of 1 on screen.
    /// </summary>
    public void createPositionGUI()
    {
        positionLabelOBJ.transform.position = new Vector3(0, 0, positionLabelOBJ.transform.position.z);
        positionLabelOBJ.transform.localScale = Vector3.zero;
        positionLabelOBJ.fontSize = Mathf.FloorToInt(positionLabelFontSize * proportionalSize);
        positionLabelOBJ.font = positionLabelFonts;
        if (Application.isPlaying)
            positionLabelOBJ.material.color = positionLabelColor;
        positionLabelOBJ.pixelOffset = new Vector2(positionLabelPos.x * screenWidth, positionLabelPos.y * ((stickTogether[2]) ? proportionalSize * 1000.0f / screenHeight : 1) * (screenHeight - Mathf.FloorToInt(positionLabelFontSize * proportionalSize)));
        positionLabelOBJ.alignment = TextAlignment.Left;
        positionOBJ.transform.position = new Vector3(0, 0, positionOBJ.transform.position.z);
        positionOBJ.transform.localScale = Vector3.zero;
        positionOBJ.fontSize = Mathf.FloorToInt(positionFontSize * proportionalSize);
        if (Application.isPlaying)
            positionOBJ.material.color = positionColor;
        positionOBJ.alignment = TextAlignment.Left;
        positionOBJ.pixelOffset = new Vector2(positionPos.x  * screenWidth, positionPos.y * ((stickTogether[3]) ? proportionalSize * 1000.0f / screenHeight : 1) * (screenHeight - Mathf.FloorToInt(positionLabelFontSize * proportionalSize)));
    }

    /// <summary>
    /// Called from the stats tick when the lap changes; lap 2 of 5 reads 2/5.
    /// </summary>
    private void GetLap()
    {
        lapsOBJ.text = string.Format("{0:0}/{1:0}", CurrentCar.GetLap(), totalLaps);
    }

    /// <summary>
    /// Same layout scheme as createPositionGUI, using stickTogether[0] for the label and [1] for
    /// the value.
    /// </summary>
    public void createLapGUI()
    {
        lapsLabelOBJ.transform.position = new Vector3(0, 0, lapsLabelOBJ.transform.position.z);
        lapsLabelOBJ.transform.localScale = Vector3.zero;
        lapsLabelOBJ.fontSize = Mathf.FloorToInt(lapsLabelFontSize * proportionalSize);
        lapsLabelOBJ.font = lapsLabelFonts;
        if (Application.isPlaying)
            lapsLabelOBJ.material.color = lapsLabelColor;
        lapsLabelOBJ.pixelOffset = new Vector2(lapsLabelPos.x * screenWidth, lapsLabelPos.y * ((stickTogether[0]) ? proportionalSize * 1000.0f / screenHeight : 1) * (screenHeight - Mathf.FloorToInt(lapsLabelFontSize * proportionalSize)));
        lapsLabelOBJ.alignment = TextAlignment.Left;
        lapsOBJ.transform.position = new Vector3(0, 0, lapsOBJ.transform.position.z);
        lapsOBJ.transform.localScale = Vector3.zero;
        lapsOBJ.fontSize = Mathf.FloorToInt(lapsFontSize * proportionalSize);
        if (Application.isPlaying)
            lapsOBJ.material.color = lapsColor;
        lapsOBJ.pixelOffset = new Vector2(lapsPos.x * screenWidth, lapsPos.y * ((stickTogether[1]) ? proportionalSize * 1000.0f / screenHeight : 1) * (screenHeight - Mathf.FloorToInt(lapsLabelFontSize * proportionalSize)));
        lapsOBJ.alignment = TextAlignment.Left;
    }

    //Get the position relative to mapmesh position
    private float GetMapPos(float pos, float mapSize, float sceneSize)
    {
        // Linear scale from world units to map pixels: x 250 on a 500-unit terrain with a
        // 200-pixel map gives 100.
        return pos * mapSize / sceneSize;
    }

    

    /// <summary>
    /// Comparison for List.Sort, where a negative result puts x first. In LastManStanding, two
    /// finished cars keep their stored racePosition order; other pairs use GetPosition. In
    /// SpeedTrap, higher speedTrapPoints rank first, with GetPosition as the fallback when both are
    /// 0. In CaptureTheFlag, a finished flag holder ranks first.
    /// </summary>
    private int compareOppPosition(IRDSCarControllerAI x, IRDSCarControllerAI y)
    {
        switch (manager.raceModes)
        {
            case IRDSManager.RaceModes.LastManStanding:
                if (x.GetEndRace() && y.GetEndRace())
                {
                    return x.racePosition.CompareTo(y.racePosition);
                }
                return x.GetPosition().CompareTo(y.GetPosition());
            case IRDSManager.RaceModes.SpeedTrap:

                if (y.speedTrapPoints == 0 && x.speedTrapPoints == 0)
                    return x.GetPosition().CompareTo(y.GetPosition());
                else
                    return y.speedTrapPoints.CompareTo(x.speedTrapPoints);

            case IRDSManager.RaceModes.CaptureTheFlag:
                if (x.GetEndRace() && x.haveTheFlag)
                {
                    return -1;
                }
                else if (y.GetEndRace() && y.haveTheFlag)
                {
                    return 1;
                }
                    return x.GetPosition().CompareTo(y.GetPosition());
            default:
                // A checkpoint time-out ends the race with the player still at the wheel (a finish hands the car over): it ranks behind every car.
                bool xTimedOut = x.GetEndRace() && x.GetCarInputs().carPilot, yTimedOut = y.GetEndRace() && y.GetCarInputs().carPilot;
                // false sorts before true, so the timed-out car of the pair goes last.
                if (xTimedOut != yTimedOut)
                    return xTimedOut.CompareTo(yTimedOut);
                // Two finished cars rank by total time: 90 s before 95 s.
                if (x.GetEndRace() && y.GetEndRace())
                {
                    return x.GetTotalTime().CompareTo(y.GetTotalTime());
                }
                // Comparing y to x reverses the order, so a finished car ranks ahead of one still
                // racing.
                if (x.GetEndRace() != y.GetEndRace())
                {
                    return y.GetEndRace().CompareTo(x.GetEndRace());
                }
                // Two cars still racing rank by GetPosition, lower first.
                return x.GetPosition().CompareTo(y.GetPosition());
             }
    }


    private int compareOppTotalTime(IRDSCarControllerAI x, IRDSCarControllerAI y)
    {
        return x.GetTotalTime().CompareTo(y.GetTotalTime());
    }

    /// <summary>
    /// 1-based place of the flag holder in CaptureTheFlag, written at each stats tick.
    /// </summary>
    public static int racePositionFlag;

    /// <summary>
    /// Runs at each stats tick on the sorted list. It stores each car's place (index + 1) in the
    /// car and its sound controller, moves its minimap icon and writes its standings row into the
    /// slot with the same index. Rows use the end-race style once the current car has finished and
    /// enableEndRaceStandings is set; otherwise they use the in-game style when playerStats is on.
    /// A null car stops the pass, leaving later places as they were.
    /// </summary>
    private void drawPlayersStats()
    {
        // Vertical pixel offset of the next row, lowered by one scaled font height plus the line
        // space per row. Font 20 at proportionalSize 1 with line space 4 puts rows at 0, −24 and
        // −48 below the start.
        int index = 0;
        for (int i = 0; i < OpponentsVar.Count; ++i)
        {
            if (OpponentsVar[i] == null)
            {
                Debug.LogError("NULL CAR REFERENCE!, one of the cars was destroyed and not removed using the iRDS API before destroying the car");
                return;
            }
            OpponentsVar[i].racePosition = i + 1;

            if( manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && OpponentsVar[i].haveTheFlag)
            {
                racePositionFlag = i + 1;
            }

            if (OpponentsVar[i] != null && OpponentsVar[i].GetCarInputs() != null && OpponentsVar[i].GetCarInputs().soundController != null)
                OpponentsVar[i].GetCarInputs().soundController.racePosition = OpponentsVar[i].racePosition;

            float mapX = 0f;
            float mapY = 0f;
            if (miniMaps)
            {
                // On a line minimap the icon slides along one edge by lap completion: 0.5 on a
                // 200-pixel map puts it 100 pixels in.
                if (lineMinimap)
                {
                    if (verticalMinimap)
                    {
                        mapX = mapIconsOffset.x;
                        mapY = Mathf.Lerp(0, miniMapheight * proportionalSize, OpponentsVar[i].GetLapCompletionPercentage());
                    }
                    else
                    {
                        mapX = Mathf.Lerp(0, miniMapwidth * proportionalSize, OpponentsVar[i].GetLapCompletionPercentage());
                        mapY = mapIconsOffset.y;
                    }
                }
                else
                {
							
                    // An area minimap scales world x and z by terrainSize, or by the active
                    // terrain's size while terrainSize is zero.
                    if (terrainSize.magnitude == 0 && Terrain.activeTerrain != null)
                    {
												mapX = GetMapPos (OpponentsVar [i].transform.position.x, miniMapwidth * proportionalSize, Terrain.activeTerrain.terrainData.size.x) - (mapIconsOffset.x * proportionalSize);
												mapY = GetMapPos (OpponentsVar [i].transform.position.z, miniMapheight * proportionalSize, Terrain.activeTerrain.terrainData.size.z) - (mapIconsOffset.y * proportionalSize);
                    }
                    else
                    {
												mapX = GetMapPos (OpponentsVar [i].transform.position.x, miniMapwidth * proportionalSize, terrainSize.x) - (mapIconsOffset.x * proportionalSize);
												mapY = GetMapPos (OpponentsVar [i].transform.position.z, miniMapheight * proportionalSize, terrainSize.y) - (mapIconsOffset.y * proportionalSize);
                    }
                }

                // Centres the icon by subtracting half the scaled icon size, then adds the map's
                // own position, computed as in createMinimap.
                float offsetX = mapX - iconHalfSize * proportionalSize + (MscreenWidth * mapOffSetX);
                float offsetY = mapY - iconHalfSize * proportionalSize + (MscreenHeight * (mapOffSetY * ((stickTogether[6]) ? proportionalSize * 1000.0f / MscreenHeight : 1)));

                // A car's own icon wins. Otherwise a car without carPilot gets enemyIcon and a
                // piloted car gets playerIcon; the texture is assigned only when it differs.
                if (OpponentsVar[i].myIcon != null)
                {
                    if (carsMinimap[i].GetComponent<GUITexture>().texture != OpponentsVar[i].myIcon)
                    {
                        carsMinimap[i].GetComponent<GUITexture>().texture = OpponentsVar[i].myIcon;
                    }
                }
                else if (OpponentsVar[i].GetCarInputs().carPilot == false)
                {
                    if (carsMinimap[i].GetComponent<GUITexture>().texture != enemyIcon)
                    {
                        carsMinimap[i].GetComponent<GUITexture>().texture = enemyIcon;
                    }
                }
                else
                {
                    if (carsMinimap[i].GetComponent<GUITexture>().texture != playerIcon)
                    {
                        carsMinimap[i].GetComponent<GUITexture>().texture = playerIcon;
                    }
                }
                // The current car's icon uses currentCarIconSize; every other car uses iconSize.
                if (OpponentsVar[i] == IRDSStatistics.instance.CurrentCar)
                {
                    carsMinimap[i].GetComponent<GUITexture>().pixelInset = new Rect(offsetX, offsetY, currentCarIconSize * proportionalSize, currentCarIconSize * proportionalSize);
                }
                else
                {
                    carsMinimap[i].GetComponent<GUITexture>().pixelInset = new Rect(offsetX, offsetY, iconSize * proportionalSize, iconSize * proportionalSize);
                }
            }
            if (CurrentCar && CurrentCar.GetEndRace() && enableEndRaceStandings)
            {
                // The shared builder is emptied and reused for each row instead of being
                // reallocated.
                displayedText.Length = 0;

                if (carsMinimap[i].GetComponent<GUIText>().font != statsEndFonts)
                {
                    //The renderer should automatically generate the new font texture
                    carsMinimap[i].GetComponent<GUIText>().material = null;
                    carsMinimap[i].GetComponent<GUIText>().font = statsEndFonts;
                }

                // Font and size are reassigned only when they differ from the slot's current
                // values.
                int newFontSize = Mathf.FloorToInt(statsEndFontSize * proportionalSize);
                if (carsMinimap[i].GetComponent<GUIText>().fontSize != newFontSize)
                    carsMinimap[i].GetComponent<GUIText>().fontSize = newFontSize;



                activateStatsText(ref displayedText, OpponentsVar[i], showDriverNameEndStats, showCarNameEndStats,
                                    showDriverLapsEndStats, showDriverLapTimeEndStats, showDriverSpeedEndStats, showSpeedInKMHEndStats, true);

                if (CurrentCar && OpponentsVar[i] && CurrentCar.gameObject.GetInstanceID() == OpponentsVar[i].gameObject.GetInstanceID())
                    carsMinimap[i].GetComponent<GUIText>().material.color = statsEndHighlightColor;
                else
                    carsMinimap[i].GetComponent<GUIText>().material.color = statsEndColor;

                // End-race rows use half of statsEndOffSetX for x and stack downward through
                // index.
                carsMinimap[i].GetComponent<GUIText>().pixelOffset = new Vector2(SscreenWidth * statsEndOffSetX * 0.5f, SscreenHeight * (statsEndOffSetY * ((stickTogether[5]) ? proportionalSize * 1000.0f / SscreenHeight : 1)) + index);
                // Parts are inserted at the front in reverse order: the place, then P for a car
                // heading to the pits, then DQ or F. A pitting flag holder in third reads FP3.
                // followed by two spaces and the details.
                if (OpponentsVar[i].GetCarInputs().GetGoPits())
                {
                    displayedText.Insert(0, ".  ");
                    displayedText.Insert(0, i + 1);
                    displayedText.Insert(0, "P");
                    // DQ marks a LastManStanding car whose race ended without first place.
                    if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && OpponentsVar[i].GetEndRace() && OpponentsVar[i].racePosition > 1)
                        displayedText.Insert(0, "DQ");
                    if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && OpponentsVar[i].haveTheFlag)
                        displayedText.Insert(0, "F");
                    carsMinimap[i].GetComponent<GUIText>().text = displayedText.ToString();
                }
                else
                {
                    displayedText.Insert(0, ".  ");
                    displayedText.Insert(0, i + 1);
                    if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && OpponentsVar[i].GetEndRace() && OpponentsVar[i].racePosition > 1)
                        displayedText.Insert(0, "DQ");
                    if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && OpponentsVar[i].haveTheFlag)
                        displayedText.Insert(0, "F");
                    carsMinimap[i].GetComponent<GUIText>().text = displayedText.ToString();
                }

                // Moves the next end-race row down by the scaled end font size plus
                // statsEndLineSpace.
                index -= Mathf.FloorToInt(statsEndFontSize * proportionalSize) + statsEndLineSpace;
            }
            else if (playerStats) {
                // In-game rows use the same layout with the in-game fonts, colours, offsets and
                // flags.
                displayedText.Length = 0;

                activateStatsText(ref displayedText, OpponentsVar[i], showDriverName, showCarName, showDriverLaps, showDriverLapTime, showDriverSpeed, showSpeedInKMH, false);

                if (carsMinimap[i].GetComponent<GUIText>().font != statsFonts)
                {
                    //The renderer should automatically generate the new font texture
                    carsMinimap[i].GetComponent<GUIText>().material = null;
                    carsMinimap[i].GetComponent<GUIText>().font = statsFonts;
                }

                int newFontSize = Mathf.FloorToInt(statsFontSize * proportionalSize);
                if (carsMinimap[i].GetComponent<GUIText>().fontSize != newFontSize)
                    carsMinimap[i].GetComponent<GUIText>().fontSize = newFontSize;

                if (CurrentCar && OpponentsVar[i] && CurrentCar.gameObject.GetInstanceID() == OpponentsVar[i].gameObject.GetInstanceID())
                    carsMinimap[i].GetComponent<GUIText>().material.color = statsHighlightColor;
                else
                    carsMinimap[i].GetComponent<GUIText>().material.color = statsColor;

                carsMinimap[i].GetComponent<GUIText>().pixelOffset = new Vector2(SscreenWidth * statsOffSetX, SscreenHeight * (statsOffSetY * ((stickTogether[5]) ? proportionalSize * 1000.0f / SscreenHeight : 1)) + index);
                if (OpponentsVar[i].GetCarInputs().GetGoPits())
                {
                    displayedText.Insert(0, ".  ");
                    displayedText.Insert(0, i + 1);
                    displayedText.Insert(0, "P");
                    if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && OpponentsVar[i].GetEndRace() && OpponentsVar[i].racePosition > 1)
                        displayedText.Insert(0, "DQ");
                    if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && OpponentsVar[i].haveTheFlag)
                        displayedText.Insert(0, "F");
                    carsMinimap[i].GetComponent<GUIText>().text = displayedText.ToString();
                }
                else
                {
                    displayedText.Insert(0, ".  ");
                    displayedText.Insert(0, i + 1);
                    if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && OpponentsVar[i].GetEndRace() && OpponentsVar[i].racePosition > 1)
                        displayedText.Insert(0, "DQ");
                    if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && OpponentsVar[i].haveTheFlag)
                        displayedText.Insert(0, "F");
                    carsMinimap[i].GetComponent<GUIText>().text = displayedText.ToString();
                }

                // Moves the next in-game row down by the scaled font size plus statsLineSpace.
                index -= Mathf.FloorToInt(statsFontSize * proportionalSize) + statsLineSpace;
            }
        }
    }

    /// <summary>
    /// Lap count last reported. At a stats tick, a different value from CurrentCar.GetLap() updates
    /// the lap label and raises onCurrentCarLapCompleted.
    /// </summary>
    public int currentCarLastLap = 0;

    //Used to activate stats text in game and final inList
    public int statsEndLineSpace = 0; //space between stats name, add this value for each offset in the list
    public int statsLineSpace = 0; //space between stats name, add this value for each offset in the list
    public Font statsEndFonts;
    public int statsEndFontSize;
    public float statsEndOffSetX = 0.5f;
    public float statsEndOffSetY = 0.5f;
    public Color statsEndColor = Color.white;
    public Color statsEndHighlightColor = Color.yellow;
    /// <summary>
    /// When set, standings rows switch to the end-race style once the current car has finished.
    /// </summary>
    public bool enableEndRaceStandings = true;
    public bool showDriverNameEndStats = true;
    public bool showCarNameEndStats = false;
    public bool showDriverLapsEndStats = false;
    public bool showDriverLapTimeEndStats = false;
    public bool showDriverSpeed = false;
    public bool showDriverSpeedEndStats = false;
    public bool showSpeedInKMH = false;
    public bool showSpeedInKMHEndStats = false;
    public bool showDriverTotalTimeEndStats = false;
    /// <summary>
    /// lineMinimap places icons along one edge by lap completion; verticalMinimap picks the height
    /// edge instead of the width edge.
    /// </summary>
    public bool lineMinimap = false;
    public bool verticalMinimap = false;
    public float currentCarIconSize = 20f;
    /// <summary>
    /// Checked only in Start: a car in cop mode is left out of the standings unless carPilot is set
    /// on its inputs.
    /// </summary>
    public bool dontAddCops = true;
    /// <summary>
    /// Found among the parents in Awake; its race mode drives sorting, labels and row prefixes.
    /// </summary>
    public IRDSManager manager;
    public StringBuilder displayedText = new StringBuilder(50);
    /// <summary>
    /// Appends the row details that drawPlayersStats later prefixes with the place: driver name,
    /// car name without (Clone), Lap n/total, a time and, in SpeedTrap mode only, a speed. The car
    /// name follows with " - " and other parts with two spaces, for example Driver - Car  Lap 2/5
    /// 01:15:500. In final standings the time is the total time, or ... while the car is still
    /// racing; in game it is the elapsed time.
    /// </summary>
    private void activateStatsText(ref StringBuilder displayedText ,
                                    IRDSCarControllerAI enemy,
                                      bool showDriverName,
                                      bool showCarName,
                                       bool showDriverLaps,
                                        bool showDriverLapTime,
                                        bool showDriverSpeed,
                                        bool showSpeedInKMH,
                                        bool finalStandings)
    {
        if (showDriverName)
        {
            displayedText.Append(enemy.driverName);
        }

        if (showCarName)
        {
            if( displayedText.Length != 0)
            {
                displayedText.Append(" - ");
                // Replace acts on the whole builder, so it removes every (Clone) in the row so
                // far.
                displayedText.Append(enemy.transform.name).Replace("(Clone)", string.Empty);
            }
            else
            {
                displayedText.Append(enemy.transform.name).Replace("(Clone)", string.Empty);
            }
                
        }

        if (showDriverLaps)
        {
			if( displayedText.Length != 0)
            {
                displayedText.Append("  Lap " );
                displayedText.Append(enemy.GetLap());
                displayedText.Append("/");
                displayedText.Append(totalLaps);
            }
            else
            {
                displayedText.Append("Lap " );
                displayedText.Append(enemy.GetLap());
                displayedText.Append("/");
                displayedText.Append(totalLaps);
            }
                
        }

        if (showDriverLapTime)
        {

            if (finalStandings)
            {
                timeFormat(enemy.GetTotalTime(), out timeCounter);
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  ");
                    displayedText.Append(enemy.GetEndRace() ? timeCounter : "...");
                }
                else
                {
                    displayedText.Append(enemy.GetEndRace() ? timeCounter : "...");
                }
            }
            else
            {
                timeFormat(enemy.GetEllapsedTime(), out timeCounter);
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  ");
                    displayedText.Append(timeCounter);
                }
                else
                {
                    timeFormat(enemy.GetEllapsedTime(), out timeCounter);
                    displayedText.Append(timeCounter);
                }
            }
                
        }

        if (showDriverSpeed && manager.raceModes == IRDSManager.RaceModes.SpeedTrap)
        {
            float speedValue = enemy.speedTrapPoints;
            // The speed is scaled by 3.6 or 2.25 and appended with its decimals: 40 becomes 144.
            if (showSpeedInKMH)
                speedValue *= 3.6f;
            else
                speedValue *= 2.25f;

            // Final standings show ... instead of the speed until that car's race has ended.
            if (finalStandings)
            {
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  Speed: ");
                    if (enemy.GetEndRace())
                    displayedText.Append(speedValue);
                    else
                        displayedText.Append("...");
                    
                }
                else
                {
                    displayedText.Append("Speed: ");
					if (enemy.GetEndRace())
                        displayedText.Append(speedValue);
					else
						displayedText.Append("...");
                }
            }
            else
            {
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  Speed: ");
                    displayedText.Append(speedValue);
                }
                else
                {
                    displayedText.Append("Speed: ");
                    displayedText.Append(speedValue);
                }
                    
            }
        }
    }


    /// <summary>
    /// Splits seconds into hours, minutes, seconds and milliseconds, writing them into the shared
    /// fields. Under an hour, with day at 0, it gives min:sec:ms, so 75.5 reads 01:15:500. From an
    /// hour up it gives hour:min:sec:ms, so 3725.25 reads 01:02:05:250. Milliseconds print with at
    /// least two digits, so 50 ms shows as 50.
    /// </summary>
    void timeFormat(float ellapsedTime, out string timeCounter)
    {
        timeCounter = string.Empty;
        float rawTime = ellapsedTime;

        hour = Mathf.FloorToInt(rawTime / 3600.0f);
        min = Mathf.FloorToInt((rawTime - hour * 3600) / 60f);
        sec = Mathf.FloorToInt(rawTime - hour * 3600 - min * 60);
        fraction = Mathf.FloorToInt((rawTime - hour * 3600 - min * 60 - sec) * 1000);

        if (day == 0)
        {
            timeCounter = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", hour, min, sec, fraction);
        }
        if (hour == 0)
        {
            timeCounter = string.Format("{0:00}:{1:00}:{2:00}", min, sec, fraction);
        }
        else if (day != 0)
        {
            timeCounter = string.Format("{0:00}:{1:00}:{2:00}:{3:00}:{4:00}", day, hour, min, sec, fraction);

        }

    }
    

    /// <summary>
    /// Destroys the old slots and builds a fresh one per tracked car. Each is a child of this
    /// object with a GUITexture for the icon and a GUIText for the row, named Driver#0, Driver#1
    /// and so on. Zero position and scale let both be placed in pixels.
    /// </summary>
    void getOpponentsVars()
    {
        for (int i = 0; i < carsMinimap.Count; ++i)
        {
            Destroy(carsMinimap[i]);
        }
        carsMinimap = new List<GameObject>();

        for (int i = 0; i < OpponentsVar.Count; ++i)
        {
            carsMinimap.Add(new GameObject());

            carsMinimap[i].transform.position = Vector3.zero;
            carsMinimap[i].transform.localScale = Vector3.zero;
            carsMinimap[i].AddComponent<GUITexture>();
            carsMinimap[i].AddComponent<GUIText>();
            carsMinimap[i].GetComponent<GUIText>().fontSize = Mathf.FloorToInt(statsFontSize * proportionalSize);
            carsMinimap[i].GetComponent<GUIText>().font = statsFonts;
            carsMinimap[i].name = "Driver#" + i;
            carsMinimap[i].transform.parent = transform;

        }
    }

    /// <summary>
    /// Appends one slot built the same way as in getOpponentsVars and named after its index,
    /// keeping the slot count equal to the car count.
    /// </summary>
    void AddOneOpponentVars()
    {
        carsMinimap.Add(new GameObject());
        int lastPos = carsMinimap.Count - 1;

        carsMinimap[lastPos].transform.position = Vector3.zero;
        carsMinimap[lastPos].transform.localScale = Vector3.zero;
        carsMinimap[lastPos].AddComponent<GUITexture>();
        carsMinimap[lastPos].AddComponent<GUIText>();
        carsMinimap[lastPos].GetComponent<GUIText>().font = statsFonts;
        carsMinimap[lastPos].GetComponent<GUIText>().fontSize = Mathf.FloorToInt(statsFontSize * proportionalSize);
        carsMinimap[lastPos].name = "Driver#" + lastPos;
        carsMinimap[lastPos].transform.parent = transform;
    }
    /// <summary>
    /// Drops and destroys the last slot. It is called only after a car was really removed, so both
    /// counts fall together.
    /// </summary>
    void RemoveOpponentVars()
    {
        GameObject go = carsMinimap[carsMinimap.Count - 1];
        carsMinimap.Remove(go);
        Destroy(go);
    }

    
    float TimerStart()
    {
        return Time.time;
    }


    /// <summary>
    /// Seconds from the start time passed in to now; the parameter hides the static field of the
    /// same name.
    /// </summary>
    float getEllapsedTime(float startTime1)
    {
        return Time.time - startTime1;
    }

    /// <summary>
    /// With no current car, the previous value is kept.
    /// </summary>
    void searchMyPosition()
    {
        if (CurrentCar != null)
        {
            currentCarPosition = CurrentCar.racePosition;
        }
    }

    /// <summary>
    /// Builds a child audio object at the local origin with the given clip, loop and volume, and
    /// plays or stops it as asked. The large maxDistance, with the linear rolloff set in Start,
    /// keeps it audible far from this object.
    /// </summary>
    AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play)
    {
        GameObject audioObject = new GameObject("audio");
        audioObject.transform.parent = this.transform;
        audioObject.transform.localPosition = Vector3.zero;
        audioObject.transform.localRotation = Quaternion.identity;
        audioObject.AddComponent(typeof(AudioSource));
        audioObject.GetComponent<AudioSource>().clip = clip;
        audioObject.GetComponent<AudioSource>().loop = loop;
        audioObject.GetComponent<AudioSource>().volume = volume;
        audioObject.GetComponent<AudioSource>().maxDistance = 150000;
        if (play)
        {
            audioObject.GetComponent<AudioSource>().Play();
        }
        else
        {
            audioObject.GetComponent<AudioSource>().Stop();
        }
        return audioObject.GetComponent<AudioSource>();
    }


    /// <summary>
    /// Recomputes the same sizes as Start from a given view size instead of Screen, so the create
    /// methods can lay the HUD out for that view. A 750-wide view gives proportionalSize 0.5.
    /// </summary>
    public void EditorUpdate(Vector2 sceneScreen)
    {
        proportionalSize = sceneScreen.x / 1500.0f;

        screenWidth = sceneScreen.x;
        screenHeight = sceneScreen.y;
        MscreenWidth = sceneScreen.x - miniMapwidth * proportionalSize;
        MscreenHeight = sceneScreen.y - miniMapheight * proportionalSize;
        SscreenWidth = sceneScreen.x - statsWidth * proportionalSize;
        SscreenHeight = sceneScreen.y - statsHeight * proportionalSize;
    }

    /// <summary>
    /// Make stats HUD visible again if hidden.
    /// </summary>
    public void activateGUI()
    {
        // minimaps texture and text
        if (miniMaps)
        {
            // The icon and row slots are toggled only while playing; in edit mode only the shared
            // elements change.
            miniMap.enabled = true;
            if (Application.isPlaying)
            {
                foreach (GameObject text in carsMinimap)
                {
                    text.GetComponent<GUITexture>().enabled = true;
                }
            }
        }
        else
        {
            miniMap.enabled = false;
            if (Application.isPlaying)
            {
                foreach (GameObject text in carsMinimap)
                {
                    text.GetComponent<GUITexture>().enabled = false;
                }
            }
        }
            

        // The standings row texts follow playerStats here, as the icons follow miniMaps above.
        if(playerStats)
        {
            if (Application.isPlaying)
            {
                foreach (GameObject text in carsMinimap)
                {
                    text.GetComponent<GUIText>().enabled = true;
                }
            }
        }
        else
        {
            if(Application.isPlaying)
            {
                foreach (GameObject text in carsMinimap)
                {
                    text.GetComponent<GUIText>().enabled = false;
                }
            }
        }

        // position labels
        if (position)
        {
            positionLabelOBJ.enabled = true;
            positionOBJ.enabled = true;
        }
        else
        {
            positionLabelOBJ.enabled = false;
			positionOBJ.enabled = false;
        }

        // laps labels
        if (lap)
        {
            lapsOBJ.enabled = true;
            lapsLabelOBJ.enabled = true;
        }
        else
        {
            lapsOBJ.enabled = false;
            lapsLabelOBJ.enabled = false;
        }

        // best and last lap time
        if (lapTimes)
        {
            lapTime.GetComponent<GUIText>().enabled = true;
        }
        else
        {
            lapTime.GetComponent<GUIText>().enabled = false;
        }

        // Extra textures and labels follow their active flag here; CheckOtherTexturesStatus then
        // adjusts them each active frame.
        if (newTextures.Length != 0)
        {
            foreach( IRDSTextures gt in newTextures)
            {
                if (gt.active)
                {
                   
                    gt.guiTexture.enabled = true;
                }
                else
                {
                    gt.guiTexture.enabled = false;
                }
            }
        }

        if (newLabels.Length != 0)
        {
            foreach( IRDSLabels gt in newLabels)
            {
                if (gt.active)
                {
                    gt.guitext.enabled = true;
                }
                else
                {
                    gt.guitext.enabled = false;
                }
            }
        }

    }

    /// <summary>
    /// Hide all of the stats HUD.
    /// </summary>
    public void deactivateGUI()
    {

        // minimaps texture and text
        miniMap.enabled = false;
        // Start ends with this call, so the HUD stays hidden until Update's countdown finds a
        // camera target and calls activateGUI.
        if (Application.isPlaying)
        {
            foreach (GameObject text in carsMinimap)
            {
                text.GetComponent<GUITexture>().enabled = false;
            }
        }
        if (Application.isPlaying)
        {
            foreach (GameObject text in carsMinimap)
            {
                text.GetComponent<GUIText>().enabled = false;
            }
        }

        // position labels
        positionLabelOBJ.enabled = false;
        positionOBJ.enabled = false;

        // laps labels
        lapsOBJ.enabled = false;
        lapsLabelOBJ.enabled = false;

        // last and best lap time
        lapTime.GetComponent<GUIText>().enabled = false;

        if (newTextures.Length != 0)
        {
            foreach (IRDSTextures gt in newTextures)
            {
                gt.guiTexture.enabled = false;
            }
        }

        if (newLabels.Length != 0)
        {
            foreach (IRDSLabels gt in newLabels)
            {
                gt.guitext.enabled = false;
            }
        }
    }
}
