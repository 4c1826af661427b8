/*
 * Builds GameScene's races under LevelContainer and the race screen (ScreenName.Game) with its HUD.
 * The race settings (IRDSLevelLoadVariables) sit on an object of their own that is always active,
 * since LevelClass.initialize fills them before its level's object is turned on. There is one level
 * per track of a pack (DataManager.currentLevel 0 to 5), each a circuit of its own (RaceTrack) with
 * one of the race modes LevelClass.raceModes selects; the circuit race has a pit lane, the sprint a
 * sub-track. Each race opens with the camera's fly-over, which a key (a tap) ends. The race screen
 * holds GameHud with each level's IRDSStatistics; GameSceneHud adds its HUD and result panels.
 */
using UnityEngine;

public static class GameSceneRace {

	/// <summary>The layer the cars a last-man-standing race drops go to.</summary>
	public const int DnfLayer = 8;

	static readonly IRDSManager.RaceModes[] modes = {
		IRDSManager.RaceModes.Circuit,
		IRDSManager.RaceModes.Sprint,
		IRDSManager.RaceModes.LastManStanding,
		IRDSManager.RaceModes.CheckPoints,
		IRDSManager.RaceModes.SpeedTrap,
		IRDSManager.RaceModes.CaptureTheFlag
	};

	public static void Build(Transform canvas, UserInterface ui) {
		Settings(SceneKit.Add<IRDSLevelLoadVariables>("RaceSettings", null));

		LevelContainer container = SceneKit.Add<LevelContainer>("LevelContainer", null);
		container.levels = new LevelClass[modes.Length];
		IRDSStatistics[] statistics = new IRDSStatistics[modes.Length];
		RaceTrack.Surfaces surfaces = RaceTrack.MakeSurfaces();
		for (int i = 0; i < modes.Length; i++) {
			LevelClass level = RaceTrack.Build("Level" + i, surfaces, modes[i] == IRDSManager.RaceModes.Circuit, modes[i] == IRDSManager.RaceModes.Sprint, out statistics[i]);
			level.raceModes = modes[i];
			level.startCounter = 3;
			level.numberOfLaps = 2;
			level.minAiDifficulty = 1;
			level.maxAiDifficulty = 1;
			container.levels[i] = level;
		}

		GameObject screen = SceneKit.UI("Game", canvas);
		GameHud hud = screen.AddComponent<GameHud>();
		hud.statistics = statistics;
		screen.SetActive(false);
		ui.screens[(int)ScreenName.Game] = screen;
	}

	/// <summary>The race settings every level shares: the player's car and controls, the AI drivers
	/// and their skill levels, the car paint, the flag of a capture-the-flag race and the layer of
	/// the cars a last-man-standing race drops.</summary>
	static void Settings(IRDSLevelLoadVariables settings) {
		settings.playerName = "Player";
		settings.selectedCar = CarPrefab.Name(0);
		settings.carsFolders = new string[] { "AICars", "SimpleAICars" };
		settings.driversNames = new string[] { "Alba", "Bruno", "Carla", "Dario", "Elena", "Fabio", "Gala" };
		settings.automaticGearShifting = true;
		settings.randomGrid = false;
		settings.initialPreviewOnRace = true;
		settings.activateNitro = true;
		settings.dnfCarsOnOtherLayer = true;
		settings.dnfLayer = 1 << DnfLayer;
		settings.flag = FlagPrefab.Build();
		settings.carShader = new Shader[] { new Material((Shader)null).shader };
		settings.selectedCarColor = new Color32[] { new Color32(230, 30, 30, 255) };
		settings.carAiColors = new Color32[] {
			new Color32(30, 60, 230, 255), new Color32(30, 200, 60, 255), new Color32(240, 200, 20, 255), new Color32(250, 250, 250, 255),
			new Color32(20, 20, 20, 255), new Color32(160, 40, 200, 255), new Color32(250, 120, 20, 255)
		};
		settings.driverSettings = new DriversSettings[] { Driver(0), Driver(1), Driver(2), Driver(3) };
		// The ESC of the car's own inputs, as the AI cars have it: at 1 it brakes the outer rear wheel
		// harder than its tyre holds, so the wheel locks and the car spins in the bends.
		settings.esc = 0.5f;
		IRDSControlAsigment controls = new IRDSControlAsigment();
		// The player's car takes its inputs from GameHud (GameController's buttons, tilt and keys),
		// so IRDSPlayerControls leaves them alone.
		controls.controlType = IRDSPlayerControls.ControlType.External;
		controls.combinedAxisPedals = true;
		settings.controlAsigments = controls;
	}

	/// <summary>Skill level 0 (slowest) to 3: braking later and cornering faster, within the grip
	/// the cars' tyres have; shifting up a little below the rev limit. Level 1, the first pack's, leaves
	/// a player room to win: it corners well within the grip, and its DAC (on in that pack only) keeps
	/// it up to 25 m behind the player rather than ahead.</summary>
	static DriversSettings Driver(int level) {
		DriversSettings driver = new DriversSettings();
		driver.CorneringSpeedFactorMin = 0.45f + 0.15f * level;
		driver.CorneringSpeedFactorMax = 0.5f + 0.15f * level;
		driver.trgtDistFromPlayerMin = 0f;
		driver.trgtDistFromPlayerMax = 25f;
		driver.AggressivenessOnBrakeMin = 0.9f + 0.1f * level;
		driver.AggressivenessOnBrakeMax = 1.0f + 0.1f * level;
		driver.subTrackChoosedMode = IRDSCarControllerAI.SubTrackChooseModes.Randomly;
		driver.shiftUpFactorMin = 0.9f;
		driver.shiftUpFactorMax = 0.9f;
		return driver;
	}
}
