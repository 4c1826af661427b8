/*
 * The race screen. It follows the level that LevelContainer has started: when that level's
 * IRDSManager holds a new player car, it takes the player's car and the AI cars, starts the
 * minimap, gives UITrakerManager the player and goes to Start. It moves to Game when
 * IRDSStatistics lets the race start (canRace, once the countdown ends), and to End when the
 * player's car ends the race, a result is taken or the continue panel shows, and back to Game
 * once the continue panel's video has been watched (continueRace). In Game it polls the level's
 * mUpdate for the result; it hands GameController's steer, throttle, brake, handbrake and nitro to
 * the player's car, which GameController holds on its brake in Start and End.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameHud : CustomUnitySingleton<GameHud> {

	public enum ParkingState {
		Start,
		Game,
		End
	}

	public ParkingState currentState = ParkingState.Start;
	public GameObject player;
	public GameObject[] opponents = new GameObject[0];
	/// <summary>
	/// The IRDSStatistics of each level, indexed by DataManager.currentLevel.
	/// </summary>
	public IRDSStatistics[] statistics;
	public GameObject completePanel;
	public GameObject failPanel;
	/// <summary>
	/// The HitContinuePanel's object, shown by setContinueFailPanel.
	/// </summary>
	public GameObject continuePanel;
	/// <summary>
	/// Why the continue panel shows: 0 crashed, 1 time over, 2 busted, 3 cargo dropped.
	/// </summary>
	public int failReasonIndex;

	private LevelClass level;
	private IRDSCarControllerAI playerCar;
	private IRDSCarControllInput playerInput;

	// Before the physics step too, so that the player's car is known when its triggers first fire.
	void FixedUpdate () {
		takePlayerCar();
	}

	void Update () {
		LevelClass active = takePlayerCar();
		if (active == null || level != active || playerCar == null) {
			return;
		}
		if (currentState == ParkingState.Start && IRDSStatistics.GetCanRace()) {
			currentState = ParkingState.Game;
		}
		if (currentState == ParkingState.Game) {
			level.mUpdate();
			if (currentState == ParkingState.Game && playerCar.GetEndRace()) {
				endRace();
			}
		}
		drive();
	}

	/// <summary>
	/// Places 1 to 3 win: first keeps 3 stars, second 2 and third 1, and the next level unlocks.
	/// </summary>
	public void winGame () {
		int place = statistics[DataManager.Instance.currentLevel].GetCurrentCarPosition();
		DataManager.Instance.levelComplete(Mathf.Clamp(4 - place, 1, 3));
		endRace();
	}

	public void clickAbandonLevel () {
		endRace();
	}

	/// <summary>
	/// Once the continue panel's video has been watched: the panel goes and the race goes on.
	/// </summary>
	public void continueRace () {
		continuePanel.SetActive(false);
		currentState = ParkingState.Game;
		CustomUnitySingleton<NewMinimap>.Instance.InitMinimap();
	}

	public void retryLevel () {
		CustomUnitySingleton<LevelContainer>.Instance.setActiveLevel(DataManager.Instance.currentLevel, DataManager.Instance.currentTrack);
	}

	/// <summary>
	/// Ends the run and shows the continue panel, whose title HitContinuePanel takes from reason.
	/// </summary>
	public void setContinueFailPanel (int reason) {
		failReasonIndex = reason;
		endRace();
		continuePanel.playTween(true, null, true, -1);
	}

	private LevelClass takePlayerCar () {
		LevelClass active = CustomUnitySingleton<LevelContainer>.Instance.activeLevel;
		if (active == null || !active.gameObject.activeInHierarchy) {
			return null;
		}
		IRDSCarControllerAI car = findPlayerCar(active);
		// A player car other than the one held means the level has placed new cars: a new race.
		if (car != null && car != playerCar) {
			startRace(active, car);
		}
		return active;
	}

	private IRDSCarControllerAI findPlayerCar (LevelClass active) {
		IRDSManager manager = active.GetComponentInChildren<IRDSManager>();
		if (manager != null) {
			foreach (IRDSCarControllerAI car in manager.OpponentsVar) {
				if (car != null && car.IsPlayer) {
					return car;
				}
			}
		}
		return null;
	}

	private void startRace (LevelClass active, IRDSCarControllerAI car) {
		level = active;
		playerCar = car;
		playerInput = car.GetCarInputs();
		player = car.gameObject;
		List<GameObject> others = new List<GameObject>();
		foreach (IRDSCarControllerAI other in active.GetComponentInChildren<IRDSManager>().OpponentsVar) {
			if (other != null && other != car && !others.Contains(other.gameObject)) {
				others.Add(other.gameObject);
			}
		}
		opponents = others.ToArray();
		currentState = ParkingState.Start;
		NewMinimap map = CustomUnitySingleton<NewMinimap>.Instance;
		if (map != null) {
			if (map.isInit) {
				map.DestroyAll();
			}
			map.InitMinimap();
		}
		UITrakerManager tracker = CustomUnitySingleton<UITrakerManager>.Instance;
		if (tracker != null) {
			tracker.LocalPlayer = player.transform;
		}
	}

	private void endRace () {
		currentState = ParkingState.End;
		NewMinimap map = CustomUnitySingleton<NewMinimap>.Instance;
		if (map != null && map.isInit) {
			map.DestroyAll();
		}
	}

	private void drive () {
		if (playerInput == null) {
			return;
		}
		GameController controller = CustomUnitySingleton<GameController>.Instance;
		playerInput.setSteerInput(controller.steer);
		playerInput.setThrottleInput(controller.throttle);
		playerInput.setBrakeInput(controller.brake);
		playerInput.setHandBrakeInput(controller.handBrake);
		playerInput.activateNitro = controller.nos;
	}
}
