/*
 * Builds the field of cars for a race scene and keeps it up to date while the race runs. OnEnable
 * reads the scene's IRDSLevelLoadVariables and gathers candidate prefabs from Resources folders or
 * from preloaded path lists. It caps the car count by grid spots, pits, driver names and requested
 * AI, asks GetOtherPlayersPositions for grid slots, then spawns human players before AI and cop
 * cars and tunes each one through loadAI. The grid flags in usedGridPosition, lastGridPosition and
 * pitNumber are shared with AddNewCar and RemoveCar, so those runtime methods need OnEnable to
 * have run first. Every spawned car ends up in IRDSManager.OpponentsVar.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Spawning runs from OnEnable. Disabling and re-enabling the component, or calling
/// RestartRaceAutoPositionCarsOnGrid, repeats the whole spawn using whatever values its public
/// counters still hold.
/// </summary>
public class IRDSPlaceCars : MonoBehaviour
{
	/// <summary>
	/// Parent of the grid spot transforms. GetComponentsInChildren&lt;Transform&gt; returns this
	/// parent too, as its first entry. Spawn code therefore sizes slot arrays as Length - 1 and
	/// reads the spot for slot n at index n + 1.
	/// </summary>
	public Transform gridPositionsCars;
	/// <summary>
	/// Optional second set of spots. It replaces gridPositionsCars only for rolling starts, and
	/// only when it has at least one child spot.
	/// </summary>
	public Transform gridPositionsCarsRollingStart;
	/// <summary>
	/// Level settings found in the scene. OnEnable also writes back into it: the Capture the Flag
	/// overrides, a corrected race mode and a clamped numberOfAiCars. GetOtherPlayersPositions may
	/// reset its gridPosNumber.
	/// </summary>
	private IRDSLevelLoadVariables loadedStettings;
	private GameObject levelSettings;
	/// <summary>
	/// Working copy of the configured driver names, rebuilt on each OnEnable. Its count limits
	/// maxCars, and it supplies the names of AI cars that carsDrivers does not assign.
	/// </summary>
	private List<string> driverNames = new List<string>();
	/// <summary>
	/// Next pit number to hand out. OnEnable starts it at the waypoint manager's first pit when
	/// pits are active. Each spawned or added car takes the current value and increments it, and a
	/// successful RemoveCar decrements it.
	/// </summary>
	public int pitNumber;
	/// <summary>
	/// Zero-based slot index into usedGridPosition. OnEnable leaves it at the last loop iteration.
	/// AddNewCar points it at the first free slot and advances it after spawning, and RemoveCar
	/// steps it back.
	/// </summary>
	public int lastGridPosition;
	/// <summary>
	/// Upper bound on the cars OnEnable spawns, lowered there step by step. OnEnable only ever
	/// lowers it, so RestartRaceAutoPositionCarsOnGrid puts it back to 100 before respawning.
	/// </summary>
	public int maxCars = 100;
	/// <summary>
	/// Index of the human player being spawned. In OnEnable's loop it also marks the iteration at
	/// which the next player is placed. The runtime AddNewPlayerCar overloads use it as the next
	/// playerNumber.
	/// </summary>
	public int playerCounts = 0;
	/// <summary>
	/// Cached result of the instance property.
	/// </summary>
	private static IRDSPlaceCars _instance;
	/// <summary>
	/// One flag per usable spot of the grid chosen in OnEnable, true while a car occupies it.
	/// AddNewCar scans it for the first false entry, and RemoveCar clears the entry at the removed
	/// car's myGridPosition.
	/// </summary>
	public bool[] usedGridPosition;

	/// <summary>
	/// Returns the standing-start grid parent, even when a rolling start grid is in use.
	/// </summary>
	public Transform GetGridPositions()
	{
		return gridPositionsCars;
	}
	/// <summary>
	/// Lazy scene lookup. The first instance found is cached and reused, and the property returns
	/// null when none exists.
	/// </summary>
	public static IRDSPlaceCars instance
	{
		get
		{
			if (_instance == null)
			{

				_instance = FindObjectOfType(typeof(IRDSPlaceCars)) as IRDSPlaceCars;

			}

			return _instance;

		}


	}
	/// <summary>
	/// Respawns the whole field. It destroys every car through IRDSStatistics, resets the player
	/// and grid counters and the car cap, and swaps in an empty opponents list. It then reruns
	/// OnEnable and reinitialises the statistics once the new cars exist. It reads loadedStettings
	/// before OnEnable refreshes it, so an earlier OnEnable must already have run.
	/// </summary>
	public void RestartRaceAutoPositionCarsOnGrid()
	{
		IRDSManager tmanager = transform.GetComponentInParent<IRDSManager>();
		IRDSCarCamera.SetInitialView(loadedStettings.initialPreviewOnRace);
		IRDSStatistics.DestroyAllCars();
		playerCounts = 0;
		lastGridPosition = 0;
		maxCars = 100;
		// A new list drops the references to the destroyed cars; OnEnable fills it again from
		// scratch.
		tmanager.OpponentsVar = new List<IRDSCarControllerAI>();
		OnEnable();
		IRDSStatistics.Initialize();

	}

	// Use this for initialization
	void OnEnable()
	{
		// Main spawn routine. It mirrors level settings onto the waypoint manager and IRDSManager,
		// builds the candidate lists, computes maxCars through a chain of caps, draws grid slots,
		// then loops once per car. Cars already in the scene are captured in sceneCars and
		// appended to the opponents list at the end.
		IRDSWPManager wpsmanager = GetComponent<IRDSWPManager>();
		loadedStettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		IRDSCarCamera.SetInitialView(loadedStettings.initialPreviewOnRace);
		// Taken before anything is instantiated, so it holds only cars placed in the scene
		// beforehand.
		IRDSCarControllerAI[] sceneCars = (IRDSCarControllerAI[])FindObjectsOfType(typeof(IRDSCarControllerAI));
		wpsmanager.dnfCarsOnOtherLayer = loadedStettings.dnfCarsOnOtherLayer;
		wpsmanager.dnfLayer = loadedStettings.dnfLayer;
		IRDSManager tmanager = transform.GetComponentInParent<IRDSManager>();
		tmanager.raceModes = loadedStettings.raceModes;
		tmanager.lastManStandingIsByTime = loadedStettings.lastManStandingIsByTime;
		tmanager.lastManStandingCounterTime = loadedStettings.lastManStandingCounterTime;



		//Load Cars List
		List<string> CopscarsList = new List<string>();
		// CreateCarsList treats isForCops as always eligible, so the cop list receives every
		// enabled path group. The player and AI lists get only the groups enabled for them. These
		// string lists are used only when preloadCarsEnabled is set.
		CreateCarsList(ref CopscarsList, loadedStettings.preloadedCopsCarsPath, false, false, true);
		List<string> PlatercarList = new List<string>();
		CreateCarsList(ref PlatercarList, loadedStettings.preloadedCarsPath, true, false, false);
		List<string> AIcarList = new List<string>();
		CreateCarsList(ref AIcarList, loadedStettings.preloadedCarsPath, false, true, false);

		if (loadedStettings.disableRacingLine)
		{
			// Hides the racing line renderer. The empty catch absorbs the exception raised when no
			// IRDSraceLineRenderer exists under the root.
			try
			{
				transform.root.GetComponentInChildren<IRDSraceLineRenderer>().gameObject.SetActive(false);
			}
			catch { }
		}

		//Capture the flag configurations
		if (loadedStettings.raceModes == IRDSManager.RaceModes.CaptureTheFlag)
		{
			// Capture the Flag turns every AI into a chaser. Cop sources point at the normal race
			// car sources, the cop count equals the AI count, patrol speed becomes unlimited and
			// every human player is flagged as a cop. These writes happen before the cop prefabs
			// are loaded below, so the cop pools are filled from the normal car folders.
			loadedStettings.activateCopMode = true;
			loadedStettings.copCarsFolders = loadedStettings.carsFolders;
			loadedStettings.copsForRace = loadedStettings.CarsForRace;
			loadedStettings.preloadedCopsCarsPath = loadedStettings.preloadedCarsPath;
			loadedStettings.copPatrolSpeed = float.MaxValue;
			loadedStettings.dontAddCops = false;
			// Assigns the same list object, so later removals from AIcarList (unique player or
			// unique AI cars) also shrink the cop pool.
			CopscarsList = AIcarList;
			loadedStettings.spawnCopsAtRandomPos = false;
			loadedStettings.numberOfCops = loadedStettings.numberOfAiCars;
			loadedStettings.imACop = true;
			for (int t = 0; t < loadedStettings.otherPlayers.Length; t++)
			{
				loadedStettings.otherPlayers[t].imACop = true;
			}
			// The flag stands at flagInitialWaypoint, raised by half its renderer height so its
			// base sits on the waypoint. ObjectSize receives the flag prefab here and sets that
			// object's position and rotation to zero before measuring.
			var flagtemp = Instantiate(loadedStettings.flag, wpsmanager.waypointsSerialized[loadedStettings.flagInitialWaypoint].position + new Vector3(0, ObjectSize(loadedStettings.flag).y / 2, 0), wpsmanager.waypointsSerialized[loadedStettings.flagInitialWaypoint].rotation) as GameObject;
			IRDSCarControllerAI flagControler = flagtemp.GetComponent<IRDSCarControllerAI>();
			// The flag needs an IRDSCarControllerAI so it can sit in OpponentsVar. One is added if
			// the prefab lacks it, and hitObject is set on it.
			if (flagControler == null)
			{
				flagControler = flagtemp.AddComponent<IRDSCarControllerAI>();
			}
			flagControler.hitObject = true;
			// The flag becomes the first entry of the opponents list, ahead of every car spawned
			// below.
			tmanager.OpponentsVar.Add(flagControler);
		}

		driverNames.Clear();
		for (int i = 0; i < loadedStettings.driversNames.Length; i++)
		{
			driverNames.Add(loadedStettings.driversNames[i]);
		}

		// This is only a warning. With no names, the name cap below reduces maxCars to the human
		// players, so no AI car is spawned. Example, with enough grid spots and pits: 0 names and
		// 2 other players give maxCars 3, and numberOfAiCars becomes 0.
		if (loadedStettings.driversNames == null || (loadedStettings.driversNames.Length == 0 && loadedStettings.numberOfAiCars > 0 && !loadedStettings.assignCarsToAIDrivers))
		{
			Debug.LogWarning("You are trying to spawn " + loadedStettings.numberOfAiCars + "AI cars, but the drivers names list is empty, no car would be spawned if the drivers names list is empty");
		}

		IRDSStatistics statsmanagertemp = transform.root.GetComponentInChildren<IRDSStatistics>();

		if (statsmanagertemp != null)
		{
			statsmanagertemp.startRaceManually = loadedStettings.startRaceManually;
			if (loadedStettings.raceModes != IRDSManager.RaceModes.Sprint && wpsmanager.AutoClose)
			{

				// Any mode but Sprint, on a track whose waypoint manager has AutoClose set, uses
				// the configured lap count.
				statsmanagertemp.totalLaps1 = loadedStettings.laps;
				if (loadedStettings.raceModes == IRDSManager.RaceModes.LastManStanding)
				{
					// In Last Man Standing the lap count is set to the number of opponents: AI
					// cars, minus the cops when dontAddCops applies, plus the other human players.
					// Example: 6 AI, 2 cops with dontAddCops and 1 other player give (6 - 2) + 1 =
					// 5.
					bool dontAdditionalCops = loadedStettings.activateCopMode && loadedStettings.dontAddCops;
					statsmanagertemp.totalLaps1 = (loadedStettings.numberOfAiCars - (dontAdditionalCops ? loadedStettings.numberOfCops : 0)) + (loadedStettings.otherPlayers.Length);
				}
			}
			else
			{
				// For Sprint, or without AutoClose, the default mode and Last Man Standing become
				// Sprint. The manager gets the corrected mode and the race lasts one lap.
				if (loadedStettings.raceModes == default(IRDSManager.RaceModes) ||
					loadedStettings.raceModes == IRDSManager.RaceModes.LastManStanding)
				{
					loadedStettings.raceModes = IRDSManager.RaceModes.Sprint;
				}
				tmanager.raceModes = loadedStettings.raceModes;
				statsmanagertemp.totalLaps1 = 1;
			}
			statsmanagertemp.dontAddCops = loadedStettings.dontAddCops;
		}
		// cars collects every candidate prefab and is only searched by name for the human players'
		// selected cars. copcars and carsPlayers are the pools that cop cars and AI cars are drawn
		// from, despite the latter's name.
		List<UnityEngine.Object> cars = new List<UnityEngine.Object>();
		List<UnityEngine.Object> copcars = new List<UnityEngine.Object>();

		//Load the Player cars into the race from "Resources" -> "Cars" folder
		UnityEngine.Object[] resourceCars = new UnityEngine.Object[0];
		// Manual instantiation loads nothing here, and every list is emptied further down as well.
		if (loadedStettings.instantiateCarsManually)
		{
			resourceCars = new UnityEngine.Object[0];
		}
		else if (!loadedStettings.preloadCarsEnabled)
		{
			// The default Resources Cars folder seeds both the cop pool and the full list, unless
			// cars are placed manually or preloaded path lists are used.
			resourceCars = Resources.LoadAll("Cars", typeof(GameObject));
			for (int a = 0; a < resourceCars.Length; a++)
			{
				copcars.Add(resourceCars[a]);
				cars.Add(resourceCars[a]);
			}
		}
		//Load the Cop cars into the race from the folders that you assigned on the inspector
		if (!loadedStettings.preloadCarsEnabled)
		{
			// Configured cop folders or cop prefabs replace the default entries in the cop pool.
			// The full list keeps everything, so name lookups still find the default cars.
			if (loadedStettings.copCarsFolders.Length != 0 || loadedStettings.copsForRace.Length != 0)
			{
				copcars.Clear();
				if (loadedStettings.copCarsFolders.Length != 0)
				{
					foreach (string item in loadedStettings.copCarsFolders)
					{
						UnityEngine.Object[] carTempOthers = Resources.LoadAll(item, typeof(GameObject));
						for (int a = 0; a < carTempOthers.Length; a++)
						{
							copcars.Add(carTempOthers[a]);
							cars.Add(carTempOthers[a]);
						}
					}
				}

				if (loadedStettings.copsForRace.Length != 0)
				{
					for (int a = 0; a < loadedStettings.copsForRace.Length; a++)
					{
						copcars.Add(loadedStettings.copsForRace[a]);
						cars.Add(loadedStettings.copsForRace[a]);
					}

				}
			}

		}

		// The AI pool also starts from the default Resources cars. They are added to the full list
		// a second time, which only repeats entries that GetCar would match on first occurrence
		// anyway.
		List<UnityEngine.Object> carsPlayers = new List<UnityEngine.Object>();
		if (!loadedStettings.preloadCarsEnabled)
		{
			for (int a = 0; a < resourceCars.Length; a++)
			{
				carsPlayers.Add(resourceCars[a]);
				cars.Add(resourceCars[a]);
			}

		}


		if (!loadedStettings.preloadCarsEnabled)
		{

			//Load the AI cars into the race from the list when you press the "Add Cars Resource Folder"
			//In the game object "WaypointManager" -> "Setup Cars" -> "Cars Resources Folder"
			//you can add more folders containing cars for the race.
			if (loadedStettings.carsFolders.Length != 0 || loadedStettings.CarsForRace.Length != 0)
			{
				// Configured AI folders or AI prefabs replace the default entries in the AI pool.
				carsPlayers.Clear();
				//foreach folder in carsFolders
				if (loadedStettings.carsFolders.Length != 0)
				{
					foreach (string item in loadedStettings.carsFolders)
					{
						UnityEngine.Object[] carTempOthers = Resources.LoadAll(item, typeof(GameObject));
						//foreach car in the folder load the car into a list
						for (int a = 0; a < carTempOthers.Length; a++)
						{
							carsPlayers.Add(carTempOthers[a]);
							cars.Add(carTempOthers[a]);
						}
					}
				}
				//foreach car in the CarForRace fild you added in the inspector load the car into a list
				if (loadedStettings.CarsForRace.Length != 0)
				{
					for (int a = 0; a < loadedStettings.CarsForRace.Length; a++)
					{
						carsPlayers.Add(loadedStettings.CarsForRace[a]);
						cars.Add(loadedStettings.CarsForRace[a]);
					}

				}
			}
		}


		if (loadedStettings.instantiateCarsManually)
		{
			// With every pool emptied, the spawn block below runs only when preloading is enabled
			// and preloaded paths are configured.
			carsPlayers.Clear();
			cars.Clear();
			copcars.Clear();
			PlatercarList.Clear();
			AIcarList.Clear();
			CopscarsList.Clear();
		}

		// Index 0 is the parent transform itself. A grid with 10 child spots therefore yields 11
		// entries and 10 usable slots.
		Transform[] gridSpots = gridPositionsCars.GetComponentsInChildren<Transform>(); //Get the grid positons values
																						//if we have define the rolling start at the inspector 
																						//and if the rolling start has spawn positions put them as the grit position that we use to spwan cars
																						//else use the default gird positions
		if (loadedStettings.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling && gridPositionsCarsRollingStart != null)
		{

			// Length > 1 means the rolling grid has at least one spot besides its own parent
			// transform; otherwise the standing grid stays in use.
			Transform[] gridSpotstemp = gridPositionsCarsRollingStart.GetComponentsInChildren<Transform>();
			if (gridSpotstemp.Length > 1)
			{
				gridSpots = gridSpotstemp;
			}

		}


		// counter indexes the AI drivers in driverNames, carsDrivers and carAiColors. Offset past
		// the human players, it also indexes randomPos.
		int counter = 0;
		// With drivers assigned per car, the cap is the drivers plus the local player plus the
		// other players. Example: 4 drivers and 1 other player give 6.
		if (loadedStettings.assignCarsToAIDrivers && maxCars > loadedStettings.carsDrivers.Count)
		{
			maxCars = (loadedStettings.carsDrivers.Count) + 1 + loadedStettings.otherPlayers.Length;
		}


		if (wpsmanager.pitsActive)
		{
			// Each car gets its own pit, numbered from the first pit to the last one inclusive.
			// Example: pits 3 to 10 allow 10 - 3 + 1 = 8 cars.
			pitNumber = wpsmanager.initalPitNumber_;
			if (maxCars > (wpsmanager.finalPitNumber_ - pitNumber + 1))//pit number - grid position then we have to remove one
			{
				maxCars = (wpsmanager.finalPitNumber_ - pitNumber + 1);
			}
		}

		// Tells the waypoint manager whether cop logic runs. The spawn loop reads the same flag to
		// decide which cars become cops and which get painted.
		wpsmanager.copModeActive = loadedStettings.activateCopMode;
		// One car per grid spot, the parent transform excluded. Example: 13 entries allow 12 cars.
		if (maxCars > (gridSpots.Length - 1))
		{
			maxCars = gridSpots.Length - 1;
		}


		// Name-list cap: when exceeded, maxCars becomes the names plus the local player plus the
		// other players. Example: 5 names, 2 other players and maxCars 20 give 8.
		if (maxCars > (driverNames.Count + 1))
		{
			maxCars = driverNames.Count + 1 + loadedStettings.otherPlayers.Length;
		}


		// Trims the requested AI count to what fits. In AI demo mode the local car is also driven
		// by AI, so no slot is held back for it. Example: maxCars 8 and 2 other players give 6 AI
		// in demo mode and 5 otherwise. The settings object keeps the trimmed value.
		if (loadedStettings.numberOfAiCars > maxCars)
		{
			if (loadedStettings.AIcarDemo)
			{
				loadedStettings.numberOfAiCars = maxCars - loadedStettings.otherPlayers.Length;
			}
			else
			{
				loadedStettings.numberOfAiCars = maxCars - 1 - loadedStettings.otherPlayers.Length;
			}

		}

		// Shrinks maxCars to the cars actually wanted. Example: 3 AI and 1 other player with
		// maxCars 11 give 3 + 1 + 1 = 5.
		if ((loadedStettings.numberOfAiCars + 1) < maxCars)
		{
			maxCars = loadedStettings.numberOfAiCars + 1 + loadedStettings.otherPlayers.Length;
		}

		List<int> randomPos = new List<int>();
		// This is only a warning; with maxCars at 0 the spawn loop runs no iteration.
		if (maxCars == 0)
		{
			Debug.LogWarning("Tha maximum cars is equal to 0, this means that either there is no Grid positions setup or if the pits stop is active, there is no enough pits stops defined for all the cars");
		}
		// Always at least 1, so one of the two calls below always runs. randomPos then holds the
		// human players' slots first, with the local player at index 0, followed by the AI slots.
		int numberOfPlayers = (loadedStettings.otherPlayers.Length + 1);

		if (numberOfPlayers >= 1 && loadedStettings.randomGrid)
		{
			GetOtherPlayersPositions(ref randomPos, numberOfPlayers, maxCars, true);
		}
		else if (numberOfPlayers >= 1)
		{
			GetOtherPlayersPositions(ref randomPos, numberOfPlayers, maxCars, false);
		}

		// A fresh set of cleared flags, one per usable spot of the chosen grid. Slots are flagged
		// as cars are placed.
		usedGridPosition = new bool[gridSpots.Length - 1];
		for (int a = 0; a < usedGridPosition.Length; a++)
		{
			usedGridPosition[a] = false;
		}

		int copcounter = 0;
		// Racing line points used to place cops that spawn away from the grid. This needs a
		// GameObject named RacingLine in the scene.
		Transform[] racingline = GameObject.Find("RacingLine").GetComponentsInChildren<Transform>();


		// Indexes carsDrivers for cops spawned on the racing line, advancing once per assigned
		// cop.
		int skipcounter = 0;

		int aicars = 0, copcarscounter = 0;

		if (loadedStettings.dontAddCops)
		{
			copcarscounter += loadedStettings.numberOfCops;
		}
		//Spawn grid positons
		if ((cars.Count > 0 || (loadedStettings.preloadCarsEnabled && loadedStettings.preloadedCarsPath.Count > 0)))
		{
			// Runs once per car, and human players take the first iterations. While i equals
			// playerCounts a player is spawned and playerCounts advances; afterwards it is held at
			// numberOfPlayers - 1, so later iterations fall to the AI branch. Example with 2
			// players: i 0 and 1 spawn players, playerCounts stays at 1, and i 2 onward spawn AI.
			for (int i = 0; i < maxCars; ++i)
			{
				// Keeps counter inside the names list. Once it reaches the end, the last name is
				// reused for the remaining cars.
				if (counter >= driverNames.Count)
				{
					counter = driverNames.Count - 1;
				}


				if (i == playerCounts)
				{
					// randomPos entries are zero-based slots. The spot transform is read at slot +
					// 1 to step over the grid parent.
					usedGridPosition[randomPos[playerCounts]] = true;
					GameObject tempcar = null;
					if (playerCounts == 0)
					{
						// With preloaded paths, the selected car is loaded by substring match on
						// the player path list. With uniquePlayersCars, the matching path is also
						// dropped from the AI pool so no AI car repeats it.
						if (loadedStettings.preloadCarsEnabled)
						{
							tempcar = Instantiate(GetCar(loadedStettings.selectedCar, PlatercarList), gridSpots[randomPos[playerCounts] + 1].position, gridSpots[randomPos[playerCounts] + 1].rotation) as GameObject;
							if (loadedStettings.uniquePlayersCars)
							{
								AIcarList.Remove(GetCarItem(loadedStettings.selectedCar, PlatercarList));
							}
						}
						else
						{
							// In prefab mode, the selected car is looked up by exact name in the
							// full list. With uniquePlayersCars, that prefab is removed from the
							// AI pool.
							tempcar = Instantiate(GetCar(loadedStettings.selectedCar, cars), gridSpots[randomPos[playerCounts] + 1].position, gridSpots[randomPos[playerCounts] + 1].rotation) as GameObject;
							if (loadedStettings.uniquePlayersCars)
							{
								carsPlayers.Remove(GetCar(loadedStettings.selectedCar, cars));
							}
						}
					}
					else
					{

						if (loadedStettings.preloadCarsEnabled)
						{
							// Other human players use their own selectedCar. playerCounts - 1 is
							// their index in otherPlayers, because playerCounts 0 is the local
							// player.
							tempcar = Instantiate(GetCar(loadedStettings.otherPlayers[playerCounts - 1].selectedCar, PlatercarList), gridSpots[randomPos[playerCounts] + 1].position, gridSpots[randomPos[playerCounts] + 1].rotation) as GameObject;
							if (loadedStettings.uniquePlayersCars)
							{
								AIcarList.Remove(GetCarItem(loadedStettings.otherPlayers[playerCounts - 1].selectedCar, PlatercarList));
							}
						}
						else
						{
							tempcar = Instantiate(GetCar(loadedStettings.otherPlayers[playerCounts - 1].selectedCar, cars), gridSpots[randomPos[playerCounts] + 1].position, gridSpots[randomPos[playerCounts] + 1].rotation) as GameObject;
							if (loadedStettings.uniquePlayersCars)
							{
								carsPlayers.Remove(GetCar(loadedStettings.otherPlayers[playerCounts - 1].selectedCar, cars));
							}
						}

					}

					tempcar.SetActive(true);
					AddDriverNameLabel(tempcar);
					IRDSCarControllerAI carController = tempcar.GetComponent<IRDSCarControllerAI>();

					// Rolling start: the car is launched forward at the initial speed and capped
					// at the restriction speed.
					if (loadedStettings.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
					{
						carController.rollingStart = true;
						carController.GetComponent<Rigidbody>().velocity = carController.transform.forward * loadedStettings.rollingStartInitialSpeed;
						carController.speedOverride = loadedStettings.rollingStartSpeedRestriction;
					}
					else
					{
						carController.rollingStart = false;
					}

					// The player joins the opponents list as soon as its controller exists; AI
					// cars are added further down after their own setup.
					tmanager.OpponentsVar.Add(carController);
					IRDSNavigateTWaypoints carNavigation = tempcar.GetComponent<IRDSNavigateTWaypoints>();
					carNavigation.enabled = true;
					carNavigation.SetManager(tmanager);
					carNavigation.lapCounterWidth = loadedStettings.lapCounterWidth;
					IRDSCarControllInput carInput = tempcar.GetComponent<IRDSCarControllInput>();
					IRDSPlayerControls pcontrols = tempcar.GetComponent<IRDSPlayerControls>();
					carInput.carPilot = true;
					carController.IsPlayer = true;
					// Nitro fuel is emptied unless nitro is enabled both globally and for players.
					// The drivetrain is only touched for cars that use the built-in physics.
					if (!carController.isExternalCarPhysics)
					{
						if (!loadedStettings.activateNitro || !loadedStettings.activateNitroForPlayers)
						{
							carInput.GetDrivetrain().nitroFuel = 0;
						}
					}

					carController.overrideNitroInput = loadedStettings.overrideNitroInputPlayer;
					carController.pitNumber = pitNumber;
					carController.respawnHeight = loadedStettings.respawnHeight;
					// Stores the zero-based slot so RemoveCar can free it later.
					carController.myGridPosition = randomPos[playerCounts];
					carController.playerNumber = playerCounts;
					carController.enabled = true;
					carController.captureTheFlagHitStrength = loadedStettings.captureTheFlagHitStrength;
					// The local player's cop flag. Other players get theirs from otherPlayers
					// further down.
					carController.copMode = loadedStettings.imACop;
					if (!carController.isExternalCarPhysics)
					{
						carInput.GetDrivetrain().fuelConsumptionMultiplier = loadedStettings.fuelComsumptionMultiplier;
					}

					carController.SetRespawnTimer(loadedStettings.respawnTime);
					carController.SetUnstuckTime(loadedStettings.unstuckTime);
					if (loadedStettings.respawnAtWP)
					{
						carController.respawnAtWP = true;
					}
					else
					{
						carController.respawnAtWP = false;
					}

					if (loadedStettings.respwanActive)
					{
						carController.respawn = true;
					}
					else
					{
						carController.respawn = false;
					}


					// AI demo mode hands the player car to the AI, even though it was set up as a
					// player above.
					if (loadedStettings.AIcarDemo)
					{
						carInput.carPilot = false;
						carController.IsPlayer = false;
					}
					carController.alwaysRespawn = loadedStettings.alwaysRespawnPlayers;
					carController.respawnSpeed = loadedStettings.respawnSpeed;

					// Player 0 reads driving aids, name, transmission and controls from the
					// top-level settings. The others read the same fields from their otherPlayers
					// entry.
					if (playerCounts == 0)
					{
						if (loadedStettings.controlDigital)
						{
							carInput.controllerInputDigital = true;
						}
						else
						{
							carInput.controllerInputDigital = false;
						}

						carInput.absEnable = loadedStettings.enableABS;
						carInput.ABSSlip = loadedStettings.abs;
						carInput.tclEnable = loadedStettings.enableTCL;
						carInput.TCLSlip = loadedStettings.tcl;
						carInput.TCLminSPD = loadedStettings.tclMinSpd;
						carInput.escEnable = loadedStettings.enableESC;
						carInput.escFactor = loadedStettings.esc;
						carInput.steerHelpEnable = loadedStettings.enableSteerHelp;
						carInput.steerHelp = loadedStettings.steerHelp;
						carController.driverName = loadedStettings.playerName;
						carController.pitsAutopilot = loadedStettings.pitsAutoPilot;
						carController.autoBrake = loadedStettings.autoBrake;
						carController.autoSteering = loadedStettings.autoSteering;
						carController.autoThrottle = loadedStettings.autoThrottle;
						if (!carController.isExternalCarPhysics)
						{
							tempcar.GetComponent<IRDSCarDamage>().disableDamage = loadedStettings.disableDamage;
							carInput.GetDrivetrain().automatic = loadedStettings.automaticGearShifting;
							carInput.GetDrivetrain().automaticClucth = loadedStettings.automaticClutch;
						}

						carInput.startEngine = loadedStettings.startEngineOnStart;
						// Custom bindings are copied only when the car has IRDSPlayerControls and
						// the settings do not ask to keep the car's own input controls.
						if (pcontrols && !loadedStettings.controlAsigments.useCarInputControls)
						{
							PlayerControlsAsigment(ref pcontrols, loadedStettings.controlAsigments);
						}

						// Player cars also receive randomized driving parameters from the global
						// driver settings. loadAI sets driverName again, to the same player name.
						loadAI(ref carController, loadedStettings.playerName, loadedStettings.driverSettings);

						// Paints the car. For each renderer, each shared material's shader name is
						// compared with every configured car shader. On a match, the renderer's
						// per-instance material in the same slot gets selectedCarColor[0] on every
						// listed color property, or on _Color when none is listed. rendererIndex
						// tracks that slot.
						MeshRenderer[] meshList = tempcar.GetComponentsInChildren<MeshRenderer>();
						if (loadedStettings.carShader.Length > 0)
						{
							foreach (MeshRenderer m in meshList)
							{
								int rendererIndex = 0;
								foreach (Material x in m.sharedMaterials)
								{
									foreach (Shader shad in loadedStettings.carShader)
									{
										if (shad != null)
										{
											if (loadedStettings.shaderColorPropertyName.Length != 0)
											{
												foreach (string a in loadedStettings.shaderColorPropertyName)
												{
													if (loadedStettings.selectedCarColor.Length != 0)
													{
														if (x.shader.name == shad.name)
														{
															m.materials[rendererIndex].SetColor(a, loadedStettings.selectedCarColor[0]);
														}
													}
												}
											}
											else if (loadedStettings.selectedCarColor.Length != 0)
											{
												if (x.shader.name == shad.name)
												{
													m.materials[rendererIndex].SetColor("_Color", loadedStettings.selectedCarColor[0]);
												}
											}
										}
									}
									// Advances once per material slot, matched or not, so it stays
									// aligned with m.materials.
									rendererIndex++;
								}
							}
						}


					}
					else
					{

						// The other-player branch reads aids, name, transmission, controls and the
						// cop flag from this player's otherPlayers entry.
						if (loadedStettings.otherPlayers[playerCounts - 1].controlDigital)
						{
							carInput.controllerInputDigital = true;
						}
						else
						{
							carInput.controllerInputDigital = false;
						}

						carInput.absEnable = loadedStettings.otherPlayers[playerCounts - 1].enableABS;
						carInput.ABSSlip = loadedStettings.otherPlayers[playerCounts - 1].abs;
						carInput.tclEnable = loadedStettings.otherPlayers[playerCounts - 1].enableTCL;
						carInput.TCLSlip = loadedStettings.otherPlayers[playerCounts - 1].tcl;
						carInput.TCLminSPD = loadedStettings.otherPlayers[playerCounts - 1].tclMinSpd;
						carInput.escEnable = loadedStettings.otherPlayers[playerCounts - 1].enableESC;
						carInput.escFactor = loadedStettings.otherPlayers[playerCounts - 1].esc;
						carInput.steerHelpEnable = loadedStettings.otherPlayers[playerCounts - 1].enableSteerHelp;
						carInput.steerHelp = loadedStettings.otherPlayers[playerCounts - 1].steerHelp;
						carController.driverName = loadedStettings.otherPlayers[playerCounts - 1].playerName;
						carController.pitsAutopilot = loadedStettings.otherPlayers[playerCounts - 1].pitsAutoPilot;
						carController.autoBrake = loadedStettings.otherPlayers[playerCounts - 1].autoBrake;
						carController.autoSteering = loadedStettings.otherPlayers[playerCounts - 1].autoSteering;
						carController.autoThrottle = loadedStettings.otherPlayers[playerCounts - 1].autoThrottle;
						carController.copMode = loadedStettings.otherPlayers[playerCounts - 1].imACop;
						if (!carController.isExternalCarPhysics)
						{
							tempcar.GetComponent<IRDSCarDamage>().disableDamage = loadedStettings.disableDamage;
							carInput.GetDrivetrain().automatic = loadedStettings.otherPlayers[playerCounts - 1].automaticGearShifting;
							carInput.GetDrivetrain().automaticClucth = loadedStettings.otherPlayers[playerCounts - 1].automaticClutch;
						}

						carInput.startEngine = loadedStettings.otherPlayers[playerCounts - 1].startEngineOnStart;
						if (pcontrols && !loadedStettings.otherPlayers[playerCounts - 1].controlAsigments.useCarInputControls)
						{
							PlayerControlsAsigment(ref pcontrols, loadedStettings.otherPlayers[playerCounts - 1].controlAsigments);
						}

						loadAI(ref carController, loadedStettings.otherPlayers[playerCounts - 1].playerName, loadedStettings.driverSettings);

						MeshRenderer[] meshList = tempcar.GetComponentsInChildren<MeshRenderer>();
						if (loadedStettings.carShader.Length > 0)
						{
							foreach (MeshRenderer m in meshList)
							{
								int rendererIndex = 0;
								foreach (Material x in m.sharedMaterials)
								{
									foreach (Shader shad in loadedStettings.carShader)
									{
										if (shad != null)
										{
											if (loadedStettings.shaderColorPropertyName.Length != 0)
											{
												foreach (string a in loadedStettings.shaderColorPropertyName)
												{
													if (loadedStettings.selectedCarColor.Length != 0)
													{
														if (x.shader.name == shad.name)
														{
															m.materials[rendererIndex].SetColor(a, loadedStettings.selectedCarColor[0]);
														}
													}
												}
											}
											else if (loadedStettings.selectedCarColor.Length != 0)
											{
												if (x.shader.name == shad.name)
												{
													m.materials[rendererIndex].SetColor("_Color", loadedStettings.selectedCarColor[0]);
												}
											}
										}
									}
									rendererIndex++;
								}
							}
						}
					}
					// Adds the Depth child point ahead of the car.
					createDepthPointForCamera(tempcar.transform);


					// After the last human player, playerCounts is held at numberOfPlayers - 1, so
					// i == playerCounts is never true again in this loop.
					playerCounts++;

					if (playerCounts >= numberOfPlayers)
					{
						playerCounts = (numberOfPlayers) - 1;
					}


				}
				else
				{
					// Random picks from the prefab pools; with preloading they are redrawn from
					// the path pools instead. Random.Range with ints excludes the upper bound, so
					// an empty pool yields 0.
					int myRandomCar = UnityEngine.Random.Range(0, carsPlayers.Count);//Get the random value of the cars list to load a cars randomly into the race
					int myRandomCopsCars = UnityEngine.Random.Range(0, copcars.Count);//Get the random values of the cop cars to load randomly a police car
					if (loadedStettings.preloadCarsEnabled)
					{
						myRandomCopsCars = UnityEngine.Random.Range(0, CopscarsList.Count);
						myRandomCar = UnityEngine.Random.Range(0, AIcarList.Count);
					}


					// Flags this AI car's grid slot, whose randomPos index follows the human
					// players. When spawnCopsAtRandomPos is set, no AI slot is flagged here.
					if (!loadedStettings.spawnCopsAtRandomPos)
					{
						usedGridPosition[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter]] = true;
					}

					//if on the gamemanager component we have define that we want to use the cop mode
					//then this below code proceess the grid positions for the cop cars that are going to use

					GameObject tempcar;
					// The controller and input are fetched after either the cop or the ordinary AI
					// branch has instantiated the car.
					IRDSCarControllerAI carController;
					IRDSCarControllInput carInput;

					// While cop mode is active, the first numberOfCops AI iterations become cops;
					// the remaining ones are ordinary AI.
					if (wpsmanager.copModeActive && copcounter < loadedStettings.numberOfCops)
					{
						copcounter++;
						if (!loadedStettings.spawnCopsAtRandomPos)
						{

							//First we process the grid positions that are defined in the inspector of the WaypointManager -> SetupCars component
							//Second we load the car either randomly or with the car choosed in the inspector of the WaypointManager -> SetupCars component
							//Third we activate the game object
							//fourth we get the car controller of the cop to define that it is a cop and we define cop settings
							if (loadedStettings.assignCarsToAIDrivers)
							{
								// Assigned drivers choose the cop model by the entry's car name,
								// from the cop path pool or the cop prefab pool, and skipcounter
								// advances.
								if (loadedStettings.preloadCarsEnabled)
								{
									tempcar = Instantiate(GetCar(loadedStettings.carsDrivers[counter].car, CopscarsList), gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].position, gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].rotation) as GameObject;
								}
								else
								{
									tempcar = Instantiate(GetCar(loadedStettings.carsDrivers[counter].car, copcars), gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].position, gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].rotation) as GameObject;
								}

								skipcounter++;
							}
							else if (!loadedStettings.preloadCarsEnabled)
							{
								tempcar = Instantiate(copcars[myRandomCopsCars], gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].position, gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].rotation) as GameObject;
							}
							else
							{
								// Backslashes in stored paths become forward slashes before
								// Resources.Load.
								tempcar = Instantiate(Resources.Load(CopscarsList[myRandomCopsCars].Replace("\\", "/")), gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].position, gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].rotation) as GameObject;
							}
						}
						else //Otherwise we spawn the cop cars using the rubber band system on the racing line
						{
							// Cops are spread over the racing line points at a fixed stride.
							// Example: 41 points and 2 cops give a stride of 41 / 4 = 10, so the
							// cops land on points 10 and 20. Every cop lands in the first half of
							// the line.
							int copspawncounter = copcounter * (racingline.Length / (loadedStettings.numberOfCops * 2));
							if (loadedStettings.assignCarsToAIDrivers)
							{
								if (loadedStettings.preloadCarsEnabled)
								{
									tempcar = Instantiate(GetCar(loadedStettings.carsDrivers[skipcounter].car, CopscarsList), racingline[copspawncounter].position, racingline[copspawncounter].rotation) as GameObject;
								}
								else
								{
									tempcar = Instantiate(GetCar(loadedStettings.carsDrivers[skipcounter].car, copcars), racingline[copspawncounter].position, racingline[copspawncounter].rotation) as GameObject;
								}
								skipcounter++;
							}
							else if (loadedStettings.preloadCarsEnabled)
							{
								tempcar = Instantiate(Resources.Load(CopscarsList[myRandomCopsCars].Replace("\\", "/")), racingline[copspawncounter].position, racingline[copspawncounter].rotation) as GameObject;
							}
							else
							{
								tempcar = Instantiate(copcars[myRandomCopsCars], racingline[copspawncounter].position, racingline[copspawncounter].rotation) as GameObject;
							}
							copcarscounter--;
						}
						tempcar.SetActive(true);

						// Cop setup applies copMode and the cop tuning values from the settings.
						carController = tempcar.GetComponent<IRDSCarControllerAI>();
						carInput = tempcar.GetComponent<IRDSCarControllInput>();
						carController.copMode = true;
						carController.copAgressivenessMultiplier = loadedStettings.agresivenessMultiplier;
						carController.copBrakeRange = loadedStettings.copBrakeRange;
						carController.copPatrolSpeed = loadedStettings.copPatrolSpeed;
						// The lock-on distance is stored squared. Example: 30 becomes 900.
						carController.copLockOnDistance = loadedStettings.copLockOnDistance * loadedStettings.copLockOnDistance;


					}
					else //If we don want to use th cop mode or we reached the amount of cop cars then we use 
					{
						aicars++;
						// Assigned drivers get their car by name from the AI path list or the AI
						// prefab pool and are placed on their slot.
						if (loadedStettings.assignCarsToAIDrivers)
						{
							if (loadedStettings.preloadCarsEnabled)
							{
								tempcar = Instantiate(GetCar(loadedStettings.carsDrivers[counter].car, AIcarList), gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].position, gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].rotation) as GameObject;
							}
							else
							{
								tempcar = Instantiate(GetCar(loadedStettings.carsDrivers[counter].car, carsPlayers), gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].position, gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].rotation) as GameObject;
							}

							copcarscounter++;

						}
						else
						{
							// A random AI car needs a non-empty pool. Otherwise the loop ends here
							// and no further cars are spawned.
							if (carsPlayers.Count > 0 || (loadedStettings.preloadCarsEnabled && AIcarList.Count > 0))
							{

								if (loadedStettings.preloadCarsEnabled)
								{
									tempcar = Instantiate(Resources.Load(AIcarList[myRandomCar].Replace("\\", "/")), gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].position, gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].rotation) as GameObject;
									// With uniqueAICars the drawn entry leaves the pool, so each
									// model is used once. When the pool runs out, the break below
									// stops the loop.
									if (loadedStettings.uniqueAICars)
									{
										AIcarList.Remove(AIcarList[myRandomCar]);
									}
								}
								else
								{
									tempcar = Instantiate(carsPlayers[myRandomCar], gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].position, gridSpots[randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter] + 1].rotation) as GameObject;
									if (loadedStettings.uniqueAICars)
									{
										carsPlayers.Remove(carsPlayers[myRandomCar]);
									}
								}

							}
							else
							{
								break;
							}
						}
						tempcar.SetActive(true);
						carController = tempcar.GetComponent<IRDSCarControllerAI>();
						carInput = tempcar.GetComponent<IRDSCarControllInput>();
						carController.copMode = false;
					}

					// Rolling start applies to AI and cops exactly as it does to players.
					if (loadedStettings.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
					{
						carController.rollingStart = true;
						carController.speedOverride = loadedStettings.rollingStartSpeedRestriction;
						carController.GetComponent<Rigidbody>().velocity = carController.transform.forward * loadedStettings.rollingStartInitialSpeed;
					}
					else
					{
						carController.rollingStart = false;
					}

					AddDriverNameLabel(tempcar);
					tempcar.SetActive(true);
					IRDSNavigateTWaypoints carNavigation = tempcar.GetComponent<IRDSNavigateTWaypoints>();
					carNavigation.enabled = true;
					carNavigation.SetManager(tmanager);
					carNavigation.lapCounterWidth = loadedStettings.lapCounterWidth;
					carInput.carPilot = false;
					carController.IsPlayer = false;
					if (!carController.isExternalCarPhysics)
					{
						if (!loadedStettings.activateNitro || !loadedStettings.activateNitroForAI)
						{
							carInput.GetDrivetrain().nitroFuel = 0;
						}
					}

					carController.overrideNitroInput = loadedStettings.overrideNitroInputAI;
					carController.respawnHeight = loadedStettings.respawnHeight;
					carController.enabled = true;
					carController.pitNumber = pitNumber;

					// Slot index that RemoveCar uses to free the spot. For cops spawned on the
					// racing line it is still read from randomPos.
					carController.myGridPosition = randomPos[(loadedStettings.otherPlayers.Length) + 1 + counter];
					carController.threeWideStyle = loadedStettings.threeWideStyle;
					carController.captureTheFlagHitStrength = loadedStettings.captureTheFlagHitStrength;
					carController.pitsAutopilot = false;
					carInput.controllerInputDigital = false;
					if (!carController.isExternalCarPhysics)
					{
						carInput.GetDrivetrain().fuelConsumptionMultiplier = loadedStettings.fuelComsumptionMultiplier;
						tempcar.GetComponent<IRDSCarDamage>().disableDamage = loadedStettings.disableDamage;
					}

					carController.SetRespawnTimer(loadedStettings.respawnTime);
					carController.SetUnstuckTime(loadedStettings.unstuckTime);
					carController.alwaysRespawn = loadedStettings.alwaysRespawnAI;
					carController.respawnSpeed = loadedStettings.respawnSpeed;

					tmanager.OpponentsVar.Add(carController);
					if (loadedStettings.respawnAtWP)
					{
						carController.respawnAtWP = true;
					}
					else
					{
						carController.respawnAtWP = false;
					}

					if (loadedStettings.respwanActive)
					{
						carController.respawn = true;
					}
					else
					{
						carController.respawn = false;
					}


					// Assigned drivers use their own name, and their own driver settings when
					// useOwnSettings is set; otherwise the global settings apply. Unassigned AI
					// take the name at counter.
					if (loadedStettings.assignCarsToAIDrivers)
					{
						if (loadedStettings.carsDrivers[counter].useOwnSettings)
						{
							loadAI(ref carController, loadedStettings.carsDrivers[counter].driverName, loadedStettings.carsDrivers[counter].driverSettings);
						}
						else
						{
							loadAI(ref carController, loadedStettings.carsDrivers[counter].driverName, loadedStettings.driverSettings);
						}
					}
					else
					{
						loadAI(ref carController, driverNames[counter], loadedStettings.driverSettings);
					}
					createDepthPointForCamera(tempcar.transform);
					// Ordinary AI are always painted. Cops are painted when random cop colors are
					// enabled or once copcounter has reached numberOfCops.
					if ((!wpsmanager.copModeActive) || (wpsmanager.copModeActive && copcounter >= loadedStettings.numberOfCops) || (wpsmanager.copModeActive && copcounter < loadedStettings.numberOfCops && loadedStettings.useRandomCopCarsColors))
					{

						MeshRenderer[] meshList = tempcar.GetComponentsInChildren<MeshRenderer>();
						if (loadedStettings.carShader.Length > 0)
						{
							foreach (MeshRenderer m in meshList)
							{
								int rendererIndex = 0;
								foreach (Material x in m.sharedMaterials)
								{
									foreach (Shader shad in loadedStettings.carShader)
									{
										if (shad != null)
										{
											if (x.shader.name == shad.name)
											{
												if (loadedStettings.shaderColorPropertyName.Length != 0)
												{
													foreach (string a in loadedStettings.shaderColorPropertyName)
													{
														// For each matched material, the color comes from
														// the driver entry when drivers are assigned,
														// otherwise from carAiColors at counter if that
														// index exists. With neither, the material keeps its
														// color.
														if (loadedStettings.assignCarsToAIDrivers)
														{
															m.materials[rendererIndex].SetColor(a, loadedStettings.carsDrivers[counter].carColor);
														}
														else if (counter < loadedStettings.carAiColors.Length)
														{
															m.materials[rendererIndex].SetColor(a, loadedStettings.carAiColors[counter]);
														}
													}
												}
												else if (loadedStettings.assignCarsToAIDrivers)
												{
													m.materials[rendererIndex].SetColor("_Color", loadedStettings.carsDrivers[counter].carColor);
												}
												else if (counter < loadedStettings.carAiColors.Length)
												{
													m.materials[rendererIndex].SetColor("_Color", loadedStettings.carAiColors[counter]);
												}
											}
										}
									}
									rendererIndex++;
								}
							}
						}
					}
					// counter advances only for AI and cop cars, so it counts the non-player cars
					// spawned so far.
					counter++;

				}


				// Every iteration consumes a pit number, player iterations included.
				// lastGridPosition ends at the last iteration index.
				copcarscounter++;
				pitNumber++;
				lastGridPosition = i;//allows to create unlimited positions
			}
		}

		// Cars that were already in the scene join the opponents list after all the spawned ones.
		for (int a = 0; a < sceneCars.Length; ++a)
		{
			wpsmanager.manager.OpponentsVar.Add(sceneCars[a]);
		}
		// Frees Resources-loaded assets that are no longer referenced.
		Resources.UnloadUnusedAssets();
	}


	/// <summary>
	/// Returns the size of the box around all child renderers. It first sets the object's world
	/// position and rotation to zero, which callers must restore if needed. It then grows a
	/// zero-size box at the origin, so the origin always lies inside. Example: one renderer
	/// spanning y 0.5 to 1.5 gives a height of 1.5, not 1.
	/// </summary>
	Vector3 ObjectSize(GameObject obj)
	{
		obj.transform.rotation = Quaternion.Euler(Vector3.zero);
		obj.transform.position = Vector3.zero;
		Bounds bounds = new Bounds(obj.transform.position, Vector3.zero);
		Renderer[] rends = obj.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rends)
		{
			bounds.Encapsulate(r.bounds);
		}
		return bounds.size;
	}

	/// <summary>
	/// Ascending integer comparison in the shape of a Comparison&lt;int&gt;.
	/// </summary>
	int compareOppPosition(int x, int y)
	{
		return x.CompareTo(y);
	}

	void AddDriverNameLabel(GameObject tempObj)
	{
		//save position and rotation of the car and re-apply it after changing hierarchy
		Vector3 tempPos = tempObj.transform.position;
		// The car's pose is saved because ObjectSize below moves the car to the origin; the pose
		// is put back once the label is attached.
		Quaternion tempRot = tempObj.transform.rotation;

		if (loadedStettings.addDriverNamesOnTopOfCars && loadedStettings.driverNameslabel != null)
		{
			// The label is parented to the car and placed at the top of its renderer bounds plus
			// labelOffset, facing the same way as the car.
			var tempText = Instantiate(loadedStettings.driverNameslabel, Vector3.zero, tempObj.transform.rotation) as GameObject;
			float height = ObjectSize(tempObj).y;
			tempText.transform.parent = tempObj.transform;
			tempText.transform.localPosition = new Vector3(0, height, 0) + loadedStettings.labelOffset;
			tempText.transform.localRotation = Quaternion.identity;
		}
		tempObj.transform.position = tempPos;
		tempObj.transform.rotation = tempRot;

	}

	void GetOtherPlayersPositions(ref List<int> gridPositions, int numberOfPlayers, int maxCars, bool randomGrid)
	{
		// Fills gridPositions with zero-based grid slots: the first numberOfPlayers entries for
		// the human players, local player first, then one per AI car. AI entries are capped at
		// maxCars minus the players. Example: 2 players, maxCars 6 and 10 AI requested give 4 AI
		// entries and 6 in total.
		int maxNumberOfPlayers = numberOfPlayers;
		//set the maximum permited cars
		int maxCarsAvaliable = (loadedStettings.numberOfAiCars > maxCars - numberOfPlayers ? maxCars - numberOfPlayers : loadedStettings.numberOfAiCars);
		numberOfPlayers += maxCarsAvaliable;
		int laPos = numberOfPlayers;

		int[] tempArr = new int[numberOfPlayers];
		// True when cops are placed on the racing line. The pool laPos then shrinks by the cop
		// count when there are more AI than cops. Example: 6 entries and 2 cops give laPos 4.
		bool copSpawnControler = loadedStettings.activateCopMode && loadedStettings.spawnCopsAtRandomPos;
		if (copSpawnControler && loadedStettings.numberOfAiCars > 0 && loadedStettings.numberOfAiCars > loadedStettings.numberOfCops)
		{
			laPos -= loadedStettings.numberOfCops;
		}

		if (randomGrid)
		{
			int ppos = 0;
			// Random mode fills the AI entries first and then draws the players' slots from what
			// is left, so a fixed driver slot is never handed to a player.
			bool[] check = new bool[laPos];
			int copAssigmentControler = copSpawnControler ? loadedStettings.numberOfCops : 0;
			for (int j = 0; j < numberOfPlayers; ++j)
			{

				// Only AI entries are filled here: indexes past the other players, and with
				// racing-line cops also past the cop entries, which stay 0. Fixed slots come from
				// carsDrivers, whose index starts at the cop count so that cop drivers are
				// skipped.
				if (j > (copSpawnControler ? loadedStettings.otherPlayers.Length + loadedStettings.numberOfCops : loadedStettings.otherPlayers.Length))
				{
					if (!loadedStettings.randomGridAI && loadedStettings.assignCarsToAIDrivers)
					{
						check[loadedStettings.carsDrivers[copAssigmentControler].gridPosNumber] = true;
						tempArr[j] = (loadedStettings.carsDrivers[copAssigmentControler].gridPosNumber);
						copAssigmentControler++;
					}
					else
					{
						// Rejection sampling: a taken slot makes j step back so the same entry is
						// drawn again. laPos must therefore hold at least as many slots as the
						// entries drawn.
						int randomSpot = UnityEngine.Random.Range(0, laPos);
						if (!check[randomSpot])
						{
							tempArr[j] = randomSpot;
							check[randomSpot] = true;
							copAssigmentControler++;
						}
						else
						{
							j--;
						}
					}
				}
			}

			// Players draw random free slots the same way, filling the player indexes at the start
			// of the array.
			while (ppos < maxNumberOfPlayers)
			{
				int randomSpot = UnityEngine.Random.Range(0, laPos);
				if (!check[randomSpot])
				{
					tempArr[ppos] = randomSpot;
					check[randomSpot] = true;
					ppos++;
				}
			}

			foreach (int item in tempArr)
			{
				gridPositions.Add(item);
			}
		}
		else
		{
			//set the local player grid positions and other players grid positons

			int index = 0, civilCounter = 0;
			bool[] check = new bool[laPos];

			// An out-of-range local slot is reset to 0 in the settings.
			if (loadedStettings.gridPosNumber >= laPos)
			{
				loadedStettings.gridPosNumber = 0;
			}

			check[loadedStettings.gridPosNumber] = true;
			gridPositions.Add(loadedStettings.gridPosNumber);

			// Appends one entry per remaining car: other players at their configured slots, then
			// AI cars either at random or at their carsDrivers slot.
			while (index < numberOfPlayers - 1)
			{
				if (index < loadedStettings.otherPlayers.Length)
				{
					gridPositions.Add(loadedStettings.otherPlayers[index].gridPosNumber);
					check[loadedStettings.otherPlayers[index].gridPosNumber] = true;
					index++;
				}
				else
				{

					// Random AI slots are used when randomGridAI is set or once every carsDrivers
					// entry has been used. A taken slot is redrawn without advancing index.
					if (loadedStettings.randomGridAI || civilCounter >= loadedStettings.carsDrivers.Count)
					{
						int randomSpot = UnityEngine.Random.Range(0, laPos);
						if (!check[randomSpot])
						{
							// The drawn slot is flagged in every case except one: racing-line cops
							// with dontAddCops set and index below laPos - 1. Unflagged slots can
							// be drawn again by later AI cars.
							if ((loadedStettings.activateCopMode && !loadedStettings.dontAddCops) || (((copSpawnControler && index >= laPos - 1) || (!copSpawnControler && index >= maxNumberOfPlayers - 1))))
							{
								check[randomSpot] = true;
							}

							gridPositions.Add(randomSpot);
							index++;
						}
					}
					else
					{
						// civilCounter selects the next driver entry. Fixed slots are not checked
						// against earlier ones.
						if (civilCounter < loadedStettings.carsDrivers.Count)
						{
							gridPositions.Add(loadedStettings.carsDrivers[civilCounter].gridPosNumber);
						}
						civilCounter++;
						index++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds a prefab by exact name. If none matches, the first entry is returned; null comes back
	/// only for an empty list.
	/// </summary>
	UnityEngine.Object GetCar(string carName, List<UnityEngine.Object> cars)
	{
		for (int a = 0; a < cars.Count; a++)
		{
			if (cars[a].name == carName)
			{
				return cars[a];
			}
		}
		if (cars != null && cars.Count > 0)
		{
			return cars[0];
		}
		return null;
	}
	/// <summary>
	/// Path-list version: the first path containing carName is loaded through Resources, with
	/// backslashes turned into forward slashes. A short name can match a longer path, for example
	/// GT matching a path ending in GT1. With no match, the first path is loaded.
	/// </summary>
	UnityEngine.Object GetCar(string carName, List<string> cars)
	{
		for (int a = 0; a < cars.Count; a++)
		{
			if (cars[a].Contains(carName))
			{
				return Resources.Load(cars[a].Replace("\\", "/"));
			}
		}
		if (cars != null && cars.Count > 0)
		{
			return Resources.Load(cars[0].Replace("\\", "/"));
		}
		return null;
	}

	/// <summary>
	/// Uses the same substring matching as GetCar but returns the matched path itself, so callers
	/// can remove it from a pool.
	/// </summary>
	string GetCarItem(string carName, List<string> cars)
	{
		for (int a = 0; a < cars.Count; a++)
		{
			if (cars[a].Contains(carName))
			{
				return cars[a];
			}
		}
		if (cars != null && cars.Count > 0)
		{
			return cars[0];
		}
		return null;
	}

	/// <summary>
	/// Appends the preloadedCarsPath entries of every enabled path group that suits the target. By
	/// operator precedence the test reads (isForPlayer &amp;&amp; enabledForPlayers) || isForCops
	/// || (isForAI &amp;&amp; enabledForAI), so a cop list takes every enabled group.
	/// </summary>
	void CreateCarsList(ref List<string> carList, List<IRDSLevelLoadVariables.IRDSCarsPaths> list, bool isForPlayer, bool isForAI, bool isForCops)
	{
		for (int a = 0; a < list.Count; a++)
		{
			if (list[a].enabled)
			{
				if (isForPlayer && list[a].enabledForPlayers || (isForCops || (isForAI && list[a].enabledForAI)))
				{
					for (int c = 0; c < list[a].preloadedCarsPath.Count; c++)
					{
						carList.Add(list[a].preloadedCarsPath[c]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds a child named Depth, 2 units above and 25 units ahead of the car in its local space,
	/// carrying an IRDSObjectDepthPointFinder.
	/// </summary>
	void createDepthPointForCamera(Transform myTransform)
	{
		GameObject depthPoint = new GameObject();
		depthPoint.transform.parent = myTransform;
		depthPoint.transform.localPosition = new Vector3(0, 2f, 25f);
		depthPoint.transform.localEulerAngles = Vector3.zero;
		depthPoint.transform.name = "Depth";
		depthPoint.AddComponent<IRDSObjectDepthPointFinder>();
	}

	/// <summary>
	/// Wraps one settings block in a one-element array. With a single level, any min or max above 0
	/// is clamped to 0, so level 0 is used.
	/// </summary>
	void loadAI(ref IRDSCarControllerAI AIDriver, string name, DriversSettings driverSettings)
	{
		DriversSettings[] settings = new DriversSettings[1];
		settings[0] = driverSettings;
		loadAI(ref AIDriver, name, settings);
	}

	/// <summary>
	/// Names the driver and fills its driving parameters from one settings level. The level range
	/// comes from the AI level min and max, clamped to the array, and int Random.Range excludes the
	/// maximum. Example: 3 levels with min 0 and max 5 clamp max to 2, so the level is 0 or 1. A
	/// min equal to max gives exactly that level.
	/// </summary>
	void loadAI(ref IRDSCarControllerAI AIDriver, string name, DriversSettings[] driverSettings)
	{
		AIDriver.driverName = name;
		int levelMin = loadedStettings.levelOfAICarsMin, levelMax = loadedStettings.levelOfAICarsMax;
		if (levelMin > driverSettings.Length - 1)
		{
			levelMin = 0;
		}
		if (levelMax > driverSettings.Length - 1)
		{
			levelMax = driverSettings.Length - 1;
		}

		int level = UnityEngine.Random.Range(levelMin, levelMax);

		// Each parameter is drawn independently between its level's min and max with float
		// Random.Range, which includes both ends, so cars on the same level still differ.
		AIDriver.AggressivenessOnBrake = UnityEngine.Random.Range(driverSettings[level].AggressivenessOnBrakeMin, driverSettings[level].AggressivenessOnBrakeMax);
		AIDriver.speedSteeringFactor = UnityEngine.Random.Range(driverSettings[level].speedSteeringFactorMin, driverSettings[level].speedSteeringFactorMax);
		AIDriver.LOOKAHEAD_FACTOR = UnityEngine.Random.Range(driverSettings[level].LOOKAHEAD_FACTORMin, driverSettings[level].LOOKAHEAD_FACTORMax);

		AIDriver.CorneringSpeedFactor = UnityEngine.Random.Range(driverSettings[level].CorneringSpeedFactorMin, driverSettings[level].CorneringSpeedFactorMax);

		// A cornering factor of 0 is only reported, not corrected.
		if (AIDriver.CorneringSpeedFactor == 0)
		{
			Debug.LogWarning("The cornering speed factor on the AI settings is 0, this makes the AI cars to not move, please use a higher value that zero");
		}
		AIDriver.maxDriftAngle = UnityEngine.Random.Range(driverSettings[level].maxDriftAngleMin, driverSettings[level].maxDriftAngleMax);
		AIDriver.steeringDriftFactor = UnityEngine.Random.Range(driverSettings[level].steeringDriftFactorMin, driverSettings[level].steeringDriftFactorMax);
		AIDriver.sideAvoidingFactor = UnityEngine.Random.Range(driverSettings[level].sideAvoidingFactorMin, driverSettings[level].sideAvoidingFactorMax);
		AIDriver.collisionSideFactor = UnityEngine.Random.Range(driverSettings[level].collisionSideFactorMin, driverSettings[level].collisionSideFactorMax);
		AIDriver.overtakeFactor = UnityEngine.Random.Range(driverSettings[level].overtakeFactorMin, driverSettings[level].overtakeFactorMax);
		AIDriver.humanError = UnityEngine.Random.Range(driverSettings[level].humanErrorMin, driverSettings[level].humanErrorMax);
		AIDriver.overtakeSpeedDiference = UnityEngine.Random.Range(driverSettings[level].overtakeSpeedDiferenceMin, driverSettings[level].overtakeSpeedDiferenceMax);
		AIDriver.overtakeOffsetIncrementMax = UnityEngine.Random.Range(driverSettings[level].overtakeOffsetIncrementMaxMin, driverSettings[level].overtakeOffsetIncrementMaxMax);
		AIDriver.overtakeOffsetIncrementMin = UnityEngine.Random.Range(driverSettings[level].overtakeOffsetIncrementMinMin, driverSettings[level].overtakeOffsetIncrementMinMax);
		AIDriver.shifFactor = UnityEngine.Random.Range(driverSettings[level].shifFactorMin, driverSettings[level].shifFactorMax);
		AIDriver.shiftUpFactor = UnityEngine.Random.Range(driverSettings[level].shiftUpFactorMin, driverSettings[level].shiftUpFactorMax);
		AIDriver.tyrechangePorcentage = UnityEngine.Random.Range(driverSettings[level].tyrechangePorcentageMin, driverSettings[level].tyrechangePorcentageMax);
		AIDriver.fuelloadPorcentage = UnityEngine.Random.Range(driverSettings[level].fuelloadPorcentageMin, driverSettings[level].fuelloadPorcentageMax);
		AIDriver.FullAccelMaring = UnityEngine.Random.Range(driverSettings[level].FullAccelMaringMin, driverSettings[level].FullAccelMaringMax);
		AIDriver.frontCollDist = UnityEngine.Random.Range(driverSettings[level].frontCollDistMin, driverSettings[level].frontCollDistMax);
		AIDriver.backCollDist = UnityEngine.Random.Range(driverSettings[level].backCollDistMin, driverSettings[level].backCollDistMax);
		AIDriver.sideMargin = UnityEngine.Random.Range(driverSettings[level].sideMarginMin, driverSettings[level].sideMarginMax);
		AIDriver.heightMargin = UnityEngine.Random.Range(driverSettings[level].heightMarginMin, driverSettings[level].heightMarginMax);
		AIDriver.LENGTH_MARGIN = UnityEngine.Random.Range(driverSettings[level].LENGTH_MARGINMin, driverSettings[level].LENGTH_MARGINMax);
		AIDriver.SIDE_MARGIN = UnityEngine.Random.Range(driverSettings[level].SIDE_MARGINMin, driverSettings[level].SIDE_MARGINMax);
		AIDriver.driftingThrotleFactor = UnityEngine.Random.Range(driverSettings[level].driftingThrotleFactorMin, driverSettings[level].driftingThrotleFactorMax);
		AIDriver.backToLineIncrement = UnityEngine.Random.Range(driverSettings[level].backToLineIncrementMin, driverSettings[level].backToLineIncrementMax);
		// These two values are copied as they are rather than drawn from a range.
		AIDriver.subTrackChoosedMode = driverSettings[level].subTrackChoosedMode;
		AIDriver.LookAheadConst = driverSettings[level].LookAheadConst;
		AIDriver.offTrackThrottleMulpilier = UnityEngine.Random.Range(driverSettings[level].offTrackThrottleMulpilierMin, driverSettings[level].offTrackThrottleMulpilierMax);
		AIDriver.jumpThrottleMulpilier = UnityEngine.Random.Range(driverSettings[level].jumpThrottleMulpilierMin, driverSettings[level].jumpThrottleMulpilierMax);
		AIDriver.jumpThrottleTime = UnityEngine.Random.Range(driverSettings[level].jumpThrottleTimeMin, driverSettings[level].jumpThrottleTimeMax);
		AIDriver.targetDistanceFromPlayer = UnityEngine.Random.Range(driverSettings[level].trgtDistFromPlayerMin, driverSettings[level].trgtDistFromPlayerMax);
		AIDriver.targetDistanceFromPlayerThreshold = UnityEngine.Random.Range(driverSettings[level].trgtDistPlayerThresholdMin, driverSettings[level].trgtDistPlayerThresholdMax);
		AIDriver.maxAgressivenesOnBrakeDAC = UnityEngine.Random.Range(driverSettings[level].maxAgressOnBrkDACMin, driverSettings[level].maxAgressOnBrkDACMax);
		AIDriver.minAgressivenesOnBrakeDAC = UnityEngine.Random.Range(driverSettings[level].minAgressOnBrkDACMin, driverSettings[level].minAgressOnBrkDACMax);
		AIDriver.maxCorneringSpeedFactorDAC = UnityEngine.Random.Range(driverSettings[level].maxCornerSpdFctrDACMin, driverSettings[level].maxCornerSpdFctrDACMax);
		AIDriver.minCorneringSpeedFactorDAC = UnityEngine.Random.Range(driverSettings[level].minCornerSpdFctrDACMin, driverSettings[level].minCornerSpdFctrDACMax);
		// The DAC switch is global and not part of the level.
		AIDriver.enableDAC = loadedStettings.enableDAC;
	}


	/// <summary>
	/// Spawns a human car at runtime from a prefab. AddNewCar places it on the first free grid slot
	/// with the next pit and registers it with the manager, other cars, statistics and camera. This
	/// method then applies the player's settings from controls, and returns null whenever AddNewCar
	/// does.
	/// </summary>
	public IRDSCarControllerAI AddNewPlayerCar(UnityEngine.Object car, IRDSOtherPlayers controls, string driverName)
	{
		// Loads the settings if OnEnable has not set them yet. AddNewCar still needs
		// usedGridPosition from OnEnable.
		if (loadedStettings == null)
		{
			loadedStettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}

		IRDSCarControllerAI newPlayerCar = AddNewCar(car, false);
		if (newPlayerCar == null)
		{
			return null;
		}
		IRDSCarControllInput carInput = newPlayerCar.GetComponent<IRDSCarControllInput>();
		IRDSPlayerControls pcontrols = newPlayerCar.GetComponent<IRDSPlayerControls>();
		carInput.carPilot = true;
		newPlayerCar.IsPlayer = true;
		if (loadedStettings.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
		{
			newPlayerCar.rollingStart = true;
			newPlayerCar.speedOverride = loadedStettings.rollingStartSpeedRestriction;
			newPlayerCar.GetComponent<Rigidbody>().velocity = newPlayerCar.transform.forward * loadedStettings.rollingStartInitialSpeed;
		}
		else
		{
			newPlayerCar.rollingStart = false;
		}
		// The new car takes the next player number, and the counter advances.
		newPlayerCar.playerNumber = playerCounts; playerCounts++;
		newPlayerCar.respawnHeight = loadedStettings.respawnHeight;

		newPlayerCar.enabled = true;
		if (!newPlayerCar.isExternalCarPhysics)
		{
			carInput.GetDrivetrain().fuelConsumptionMultiplier = loadedStettings.fuelComsumptionMultiplier;
			newPlayerCar.GetComponent<IRDSCarDamage>().disableDamage = loadedStettings.disableDamage;
			carInput.GetDrivetrain().automatic = controls.automaticGearShifting;
			carInput.GetDrivetrain().automaticClucth = controls.automaticClutch;
		}

		newPlayerCar.SetRespawnTimer(loadedStettings.respawnTime);
		newPlayerCar.SetUnstuckTime(loadedStettings.unstuckTime);
		if (loadedStettings.respawnAtWP)
		{
			newPlayerCar.respawnAtWP = true;
		}
		else
		{
			newPlayerCar.respawnAtWP = false;
		}

		if (loadedStettings.respwanActive)
		{
			newPlayerCar.respawn = true;
		}
		else
		{
			newPlayerCar.respawn = false;
		}


		if (controls.controlDigital)
		{
			carInput.controllerInputDigital = true;
		}
		else
		{
			carInput.controllerInputDigital = false;
		}

		newPlayerCar.driverName = controls.playerName;
		newPlayerCar.pitsAutopilot = controls.pitsAutoPilot;
		newPlayerCar.autoBrake = controls.autoBrake;
		newPlayerCar.autoSteering = controls.autoSteering;
		newPlayerCar.autoThrottle = controls.autoThrottle;

		newPlayerCar.overrideNitroInput = loadedStettings.overrideNitroInputPlayer;
		carInput.startEngine = controls.startEngineOnStart;
		if (pcontrols && !controls.controlAsigments.useCarInputControls)
		{
			PlayerControlsAsigment(ref pcontrols, controls.controlAsigments);
		}

		// The driver name passed in replaces the controls.playerName set just above.
		loadAI(ref newPlayerCar, driverName, loadedStettings.driverSettings);

		// Unlike the spawn loop, this iterates the per-instance materials directly and paints each
		// one whose shader name matches a configured shader.
		MeshRenderer[] meshList = newPlayerCar.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer m in meshList)
		{
			foreach (Material x in m.materials)
			{
				foreach (Shader shad in loadedStettings.carShader)
				{
					if (shad != null)
					{
						if (loadedStettings.shaderColorPropertyName.Length != 0)
						{
							foreach (string a in loadedStettings.shaderColorPropertyName)
							{
								if (controls.selectedCarColor.Length != 0)
								{
									if (x.shader.name == shad.name)
									{
										x.SetColor(a, controls.selectedCarColor[0]);
									}
								}
							}
						}
						else if (controls.selectedCarColor.Length != 0)
						{
							if (x.shader.name == shad.name)
							{
								x.SetColor("_Color", controls.selectedCarColor[0]);
							}
						}
					}
				}
			}
		}

		// The navigation component is enabled and given the root object's IRDSManager.
		IRDSManager tmanager = transform.root.GetComponent<IRDSManager>();
		IRDSNavigateTWaypoints carNavigation = newPlayerCar.GetComponent<IRDSNavigateTWaypoints>();
		carNavigation.enabled = true;
		carNavigation.SetManager(tmanager);
		carNavigation.lapCounterWidth = loadedStettings.lapCounterWidth;

		return newPlayerCar;

	}

	/// <summary>
	/// Registers an existing car as a human player instead of instantiating one. It takes no grid
	/// slot and leaves usedGridPosition untouched. It still consumes a pit number and a player
	/// number, and passes IRDSStatistics.raceStartTime to SetStartTime.
	/// </summary>
	public IRDSCarControllerAI AddNewPlayerCar(IRDSCarControllerAI player, IRDSOtherPlayers controls, string driverName)
	{
		if (loadedStettings == null)
		{
			loadedStettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}
		if (player == null)
		{
			return null;
		}

		//assign opponents to the car controller of the car and the other car opponents IRDSCarControllerAI scripts
		IRDSManager tmanager = transform.root.GetComponent<IRDSManager>();
		//Copy list before adding player car to avoid getting errors while enumerating the list
		IRDSCarControllerAI[] oldList = tmanager.OpponentsVar.ToArray();
		// The snapshot was taken before adding, so the loop below never adds the player to its own
		// opponent list. The Contains checks keep repeated calls from listing it twice.
		if (!tmanager.OpponentsVar.Contains(player))
		{
			tmanager.OpponentsVar.Add(player);
		}
		//Update the list of new player on the remaining cars 
		foreach (IRDSCarControllerAI car in oldList)
		{
			if (!car.OpponentsVar.Contains(player))
			{
				car.OpponentsVar.Add(player);
				// Each car that gained an opponent recounts its opponents.
				car.UpdateOppQuantity();
			}
		}

		IRDSStatistics sManager = transform.root.GetComponentInChildren<IRDSStatistics>();
		IRDSCarCamera cameraManager = transform.root.GetComponentInChildren<IRDSCarCamera>();

		IRDSCarControllInput carInput = player.GetComponent<IRDSCarControllInput>();
		carInput.carPilot = true;
		player.IsPlayer = true;
		//Add player car to the stat system

		if (sManager)
		{
			// Statistics and camera registration are skipped without a message when either
			// component is missing.
			sManager.AddOpponent(player);
		}

		if (cameraManager)
		{
			cameraManager.AddOpponent(player.GetComponent<IRDSCarControllInput>());
		}

		player.respawnHeight = loadedStettings.respawnHeight;
		player.pitNumber = pitNumber;

		if (loadedStettings.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
		{
			player.rollingStart = true;
			player.speedOverride = loadedStettings.rollingStartSpeedRestriction;
			player.GetComponent<Rigidbody>().velocity = player.transform.forward * loadedStettings.rollingStartInitialSpeed;
		}
		else
		{
			player.rollingStart = false;
		}

		pitNumber++;
		// Aligns the car's timing with the race start time already recorded.
		player.SetStartTime(IRDSStatistics.raceStartTime);
		IRDSPlayerControls pcontrols = player.GetComponent<IRDSPlayerControls>();
		player.playerNumber = playerCounts; playerCounts++;

		player.enabled = true;
		if (!player.isExternalCarPhysics)
		{
			carInput.GetDrivetrain().fuelConsumptionMultiplier = loadedStettings.fuelComsumptionMultiplier;
			player.GetComponent<IRDSCarDamage>().disableDamage = loadedStettings.disableDamage;
			carInput.GetDrivetrain().automatic = controls.automaticGearShifting;
			carInput.GetDrivetrain().automaticClucth = controls.automaticClutch;
		}

		player.SetRespawnTimer(loadedStettings.respawnTime);
		player.SetUnstuckTime(loadedStettings.unstuckTime);
		if (loadedStettings.respawnAtWP)
		{
			player.respawnAtWP = true;
		}
		else
		{
			player.respawnAtWP = false;
		}

		if (loadedStettings.respwanActive)
		{
			player.respawn = true;
		}
		else
		{
			player.respawn = false;
		}


		if (controls.controlDigital)
		{
			carInput.controllerInputDigital = true;
		}
		else
		{
			carInput.controllerInputDigital = false;
		}

		player.driverName = controls.playerName;
		player.pitsAutopilot = controls.pitsAutoPilot;
		player.autoBrake = controls.autoBrake;
		player.autoSteering = controls.autoSteering;
		player.autoThrottle = controls.autoThrottle;

		player.overrideNitroInput = loadedStettings.overrideNitroInputPlayer;
		carInput.startEngine = controls.startEngineOnStart;
		if (pcontrols && !controls.controlAsigments.useCarInputControls)
		{
			PlayerControlsAsigment(ref pcontrols, controls.controlAsigments);
		}

		loadAI(ref player, driverName, loadedStettings.driverSettings);

		MeshRenderer[] meshList = player.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer m in meshList)
		{
			foreach (Material x in m.materials)
			{
				foreach (Shader shad in loadedStettings.carShader)
				{
					if (shad != null)
					{
						if (loadedStettings.shaderColorPropertyName.Length != 0)
						{
							foreach (string a in loadedStettings.shaderColorPropertyName)
							{
								if (controls.selectedCarColor.Length != 0)
								{
									if (x.shader.name == shad.name)
									{
										x.SetColor(a, controls.selectedCarColor[0]);
									}
								}
							}
						}
						else if (controls.selectedCarColor.Length != 0)
						{
							if (x.shader.name == shad.name)
							{
								x.SetColor("_Color", controls.selectedCarColor[0]);
							}
						}
					}
				}
			}
		}

		IRDSNavigateTWaypoints carNavigation = player.GetComponent<IRDSNavigateTWaypoints>();
		carNavigation.enabled = true;
		carNavigation.SetManager(tmanager);
		carNavigation.lapCounterWidth = loadedStettings.lapCounterWidth;

		return player;
	}

	/// <summary>
	/// Copies every axis, button, key, raw-input flag, timing value and control type from the
	/// assignment onto the player controls, overwriting whatever the controls held.
	/// </summary>
	public static void PlayerControlsAsigment(ref IRDSPlayerControls playercontrols, IRDSControlAsigment controlAsigments)
	{
		playercontrols.steeringAxis = controlAsigments.steeringAxis;
		playercontrols.throttleAxis = controlAsigments.throttleAxis;
		playercontrols.brakeAxis = controlAsigments.brakeAxis;
		playercontrols.overrideBrakeAxis = controlAsigments.overrideBrakeAxis;
		playercontrols.combinedAxisPedals = controlAsigments.combinedAxisPedals;
		playercontrols.overrideThrottleAxis = controlAsigments.overrideThrottleAxis;

		playercontrols.steeringButtonLeft = controlAsigments.steeringButtonLeft;
		playercontrols.steeringButtonRight = controlAsigments.steeringButtonRight;
		playercontrols.throttleButton = controlAsigments.throttleButton;
		playercontrols.brakeButton = controlAsigments.brakeButton;
		playercontrols.shiftUpButton = controlAsigments.shiftUpButton;
		playercontrols.shiftDownButton = controlAsigments.shiftDownButton;
		playercontrols.handbrakeButton = controlAsigments.handbrakeButton;
		playercontrols.clutchAxis = controlAsigments.clutchAxis;
		playercontrols.startEngineButton = controlAsigments.startEngineButton;
		playercontrols.nitroButton = controlAsigments.nitroButton;
		playercontrols.activateSirenButton = controlAsigments.activateSirenButton;

		playercontrols.activateSirenKey = controlAsigments.activateSirenKey;
		playercontrols.nitroKey = controlAsigments.nitroKey;
		playercontrols.throttleKey = controlAsigments.throttleKey;
		playercontrols.altThrottleKey = controlAsigments.altThrottleKey;
		playercontrols.brakesKey = controlAsigments.brakesKey;
		playercontrols.leftKey = controlAsigments.leftKey;
		playercontrols.rightKey = controlAsigments.rightKey;
		playercontrols.handbrakeKey = controlAsigments.handbrakeKey;
		playercontrols.shiftUpKey = controlAsigments.shiftUpKey;
		playercontrols.shiftDownKey = controlAsigments.shiftDownKey;
		playercontrols.clutchKey = controlAsigments.clutchKey;
		playercontrols.startEngineKey = controlAsigments.startEngineKey;

		playercontrols.brakeRawInput = controlAsigments.brakeRawInput;
		playercontrols.steerRawInput = controlAsigments.steerRawInput;
		playercontrols.throttleRawInput = controlAsigments.throttleRawInput;
		playercontrols.clutchRawInput = controlAsigments.clutchRawInput;

		playercontrols.steerCorrectionFactor = controlAsigments.steerCorrectionFactor;
		playercontrols.steerReleaseTime = controlAsigments.steerReleaseTime;
		playercontrols.steerTime = controlAsigments.steerTime;

		playercontrols.veloSteerReleaseTime = controlAsigments.veloSteerReleaseTime;
		playercontrols.veloSteerTime = controlAsigments.veloSteerTime;

		playercontrols.throttleReleaseTime = controlAsigments.throttleReleaseTime;
		playercontrols.throttleTime = controlAsigments.throttleTime;
		playercontrols.throttleTimeTraction = controlAsigments.throttleTimeTraction;
		playercontrols.throttleReleaseTimeTraction = controlAsigments.throttleReleaseTimeTraction;

		playercontrols.clutchTime = controlAsigments.clutchTime;
		playercontrols.clutchReleaseTime = controlAsigments.clutchReleaseTime;

		playercontrols.handbrakeTime = controlAsigments.handbrakeTime;
		playercontrols.handbrakeReleaseTime = controlAsigments.handbrakeReleaseTime;


		playercontrols.controlType = controlAsigments.controlType;
		playercontrols.mobileControls = controlAsigments.mobileControls;
		playercontrols.mobileControlSelected = controlAsigments.mobileControlSelected;
		playercontrols.gearShifterButtons = controlAsigments.gearShifterButtons;
		playercontrols.useGearShifter = controlAsigments.useGearShifter;

	}


	/// <summary>
	/// Spawns an AI car at runtime on the first free grid slot via AddNewCar, then configures it
	/// like the spawn loop's AI branch. Any driver settings passed in replace the global ones for
	/// loadAI. carColor is applied to every color property of materials whose shader matches a
	/// configured car shader.
	/// </summary>
	public IRDSCarControllerAI AddNewAICar(UnityEngine.Object car, UnityEngine.Color carColor, string driverName, params DriversSettings[] specificDriverSetting)
	{
		//Get the level load variables
		if (loadedStettings == null)
		{
			loadedStettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}

		//Add a new car to the car list
		IRDSCarControllerAI tempCarController = AddNewCar(car, true);
		if (tempCarController == null)
		{
			// Null means AddNewCar found no usable slot or pit, or the prefab has no
			// IRDSCarControllerAI.
			return null;
		}
		IRDSCarControllInput tempcarInput = tempCarController.GetComponent<IRDSCarControllInput>();

		if (loadedStettings.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
		{
			tempCarController.rollingStart = true;
			tempCarController.speedOverride = loadedStettings.rollingStartSpeedRestriction;
			tempCarController.GetComponent<Rigidbody>().velocity = tempCarController.transform.forward * loadedStettings.rollingStartInitialSpeed;
		}
		else
		{
			tempCarController.rollingStart = false;
		}

		tempcarInput.carPilot = false;
		tempCarController.IsPlayer = false;

		tempCarController.GetComponent<IRDSCarDamage>().disableDamage = loadedStettings.disableDamage;
		tempCarController.enabled = true;
		tempCarController.threeWideStyle = loadedStettings.threeWideStyle;
		tempCarController.pitsAutopilot = false;
		tempCarController.respawnHeight = loadedStettings.respawnHeight;
		tempcarInput.controllerInputDigital = false;
		if (!tempCarController.isExternalCarPhysics)
		{
			tempcarInput.GetDrivetrain().fuelConsumptionMultiplier = loadedStettings.fuelComsumptionMultiplier;
			// Puts the drivetrain in gear 2 and sets gearWanted to the same gear.
			tempcarInput.GetDrivetrain().SetGear(2);
			tempcarInput.GetDrivetrain().gearWanted = 2;
		}

		tempCarController.SetRespawnTimer(loadedStettings.respawnTime);
		tempCarController.SetUnstuckTime(loadedStettings.unstuckTime);

		tempCarController.overrideNitroInput = loadedStettings.overrideNitroInputAI;

		if (loadedStettings.respawnAtWP)
		{
			tempCarController.respawnAtWP = true;
		}
		else
		{
			tempCarController.respawnAtWP = false;
		}

		if (loadedStettings.respwanActive)
		{
			tempCarController.respawn = true;
		}
		else
		{
			tempCarController.respawn = false;
		}


		MeshRenderer[] meshList = tempCarController.GetComponentsInChildren<MeshRenderer>();
		// Passing no settings, or an empty array, falls back to the global driver settings.
		if (specificDriverSetting != null && specificDriverSetting.Length > 0)
		{
			loadAI(ref tempCarController, driverName, specificDriverSetting);
		}
		else
		{
			loadAI(ref tempCarController, driverName, loadedStettings.driverSettings);
		}

		createDepthPointForCamera(tempCarController.transform);


		foreach (MeshRenderer m in meshList)
		{
			foreach (Material x in m.materials)
			{
				foreach (Shader shad in loadedStettings.carShader)
				{
					if (shad != null)
					{
						if (x.shader.name == shad.name)
						{
							if (loadedStettings.shaderColorPropertyName.Length != 0)
							{
								foreach (string a in loadedStettings.shaderColorPropertyName)
								{
									x.SetColor(a, carColor);
								}
							}
							else
							{
								x.SetColor("_Color", carColor);
							}
						}
					}
				}
			}
		}

		IRDSManager tmanager = transform.root.GetComponent<IRDSManager>();
		IRDSNavigateTWaypoints carNavigation = tempCarController.GetComponent<IRDSNavigateTWaypoints>();
		carNavigation.enabled = true;
		carNavigation.SetManager(tmanager);
		carNavigation.lapCounterWidth = loadedStettings.lapCounterWidth;
		return tempCarController;
	}

	/// <summary>
	/// Registers an existing car as AI. It joins the manager, every current car's opponent list,
	/// statistics and camera, takes a pit number and the race start time, and is configured like a
	/// spawned AI car. No grid slot is assigned.
	/// </summary>
	public IRDSCarControllerAI AddNewAICar(IRDSCarControllerAI AI, UnityEngine.Color carColor, string driverName, params DriversSettings[] specificDriverSetting)
	{
		//Get the level load variables
		if (loadedStettings == null)
		{
			loadedStettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}
		if (AI == null)
		{
			return null;
		}


		//Setup oppents on previous oppents and the new car
		IRDSCarControllerAI[] oldList = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();

		// The snapshot was taken before the new car is added, so it is never made its own
		// opponent.
		IRDSManager tmanager = transform.root.GetComponent<IRDSManager>();
		//Add the new car to the old car list manager
		if (!tmanager.OpponentsVar.Contains(AI))
		{
			tmanager.OpponentsVar.Add(AI);
		}
		foreach (IRDSCarControllerAI car in oldList)
		{
			if (!car.OpponentsVar.Contains(AI))
			{
				car.OpponentsVar.Add(AI);
				car.UpdateOppQuantity();
			}
		}
		IRDSStatistics sManager = transform.root.GetComponentInChildren<IRDSStatistics>();
		IRDSCarCamera cameraManager = transform.root.GetComponentInChildren<IRDSCarCamera>();

		IRDSCarControllInput carInput = AI.GetComponent<IRDSCarControllInput>();
		carInput.carPilot = false;
		AI.IsPlayer = false;

		if (sManager)
		{
			sManager.AddOpponent(AI);
		}

		if (cameraManager)
		{
			cameraManager.AddOpponent(AI.GetComponent<IRDSCarControllInput>());
		}

		AI.respawnHeight = loadedStettings.respawnHeight;
		AI.pitNumber = pitNumber;
		pitNumber++;
		AI.SetStartTime(IRDSStatistics.raceStartTime);
		if (loadedStettings.raceStartType == IRDSLevelLoadVariables.RaceStartType.Rolling)
		{
			AI.rollingStart = true;
			AI.speedOverride = loadedStettings.rollingStartSpeedRestriction;
			AI.GetComponent<Rigidbody>().velocity = AI.transform.forward * loadedStettings.rollingStartInitialSpeed;
		}
		else
		{
			AI.rollingStart = false;
		}

		AI.overrideNitroInput = loadedStettings.overrideNitroInputAI;

		if (!AI.isExternalCarPhysics)
		{
			carInput.GetDrivetrain().SetGear(2);
			carInput.GetDrivetrain().gearWanted = 2;
			AI.GetComponent<IRDSCarDamage>().disableDamage = loadedStettings.disableDamage;
			carInput.GetDrivetrain().fuelConsumptionMultiplier = loadedStettings.fuelComsumptionMultiplier;
		}

		AI.enabled = true;
		AI.threeWideStyle = loadedStettings.threeWideStyle;
		AI.pitsAutopilot = false;
		carInput.controllerInputDigital = false;

		AI.SetRespawnTimer(loadedStettings.respawnTime);
		AI.SetUnstuckTime(loadedStettings.unstuckTime);

		if (loadedStettings.respawnAtWP)
		{
			AI.respawnAtWP = true;
		}
		else
		{
			AI.respawnAtWP = false;
		}

		if (loadedStettings.respwanActive)
		{
			AI.respawn = true;
		}
		else
		{
			AI.respawn = false;
		}

		MeshRenderer[] meshList = AI.GetComponentsInChildren<MeshRenderer>();

		if (specificDriverSetting != null && specificDriverSetting.Length > 0)
		{
			loadAI(ref AI, driverName, specificDriverSetting);
		}
		else
		{
			loadAI(ref AI, driverName, loadedStettings.driverSettings);
		}

		createDepthPointForCamera(AI.transform);

		foreach (MeshRenderer m in meshList)
		{
			foreach (Material x in m.materials)
			{
				foreach (Shader shad in loadedStettings.carShader)
				{
					if (shad != null)
					{
						if (x.shader.name == shad.name)
						{
							if (loadedStettings.shaderColorPropertyName.Length != 0)
							{
								foreach (string a in loadedStettings.shaderColorPropertyName)
								{
									x.SetColor(a, carColor);
								}
							}
							else
							{
								x.SetColor("_Color", carColor);
							}
						}
					}
				}
			}
		}

		IRDSNavigateTWaypoints carNavigation = AI.GetComponent<IRDSNavigateTWaypoints>();
		carNavigation.enabled = true;
		carNavigation.SetManager(tmanager);
		carNavigation.lapCounterWidth = loadedStettings.lapCounterWidth;
		return AI;
	}


	/// <summary>
	/// Converts the rotation to Euler angles for the overload below.
	/// </summary>
	public IRDSCarControllerAI AddNewObstacle(UnityEngine.Object car, bool hitMe, Vector3 position, Quaternion rotation)
	{
		return AddNewObstacle(car, hitMe, position, rotation.eulerAngles);
	}
	/// <summary>
	/// Places a car or object at an arbitrary pose instead of a grid slot, enables it as a
	/// non-player with waypoint navigation, and adds it to the root manager's list. It takes no pit
	/// number and no grid slot.
	/// </summary>
	public IRDSCarControllerAI AddNewObstacle(UnityEngine.Object car, bool hitMe, Vector3 position, Vector3 rotation)
	{
		//Get the level load variables
		if (loadedStettings == null)
		{
			loadedStettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}
		IRDSCarControllerAI tempCarController = AddObstacle(car, position, rotation);
		if (tempCarController == null)
		{
			return null;
		}
		IRDSCarControllInput tempcarInput = tempCarController.GetComponent<IRDSCarControllInput>();
		tempCarController.GetComponent<IRDSNavigateTWaypoints>().enabled = true;
		tempcarInput.carPilot = false;
		tempCarController.IsPlayer = false;

		tempCarController.enabled = true;
		IRDSManager tmanager = transform.root.GetComponent<IRDSManager>();
		tmanager.OpponentsVar.Add(tempCarController);

		IRDSNavigateTWaypoints tempNav = tempCarController.GetComponent<IRDSNavigateTWaypoints>();
		tempNav.enabled = true;
		tempNav.SetManager(tmanager);

		return tempCarController;
	}

	/// <summary>
	/// Instantiates the object at the given pose, adds an IRDSCarControllerAI if it has none, and
	/// appends it to the waypoint manager's manager list. Existing cars only recount their
	/// opponents; the obstacle is not added to their own lists.
	/// </summary>
	IRDSCarControllerAI AddObstacle(UnityEngine.Object car, Vector3 position, Vector3 rotation)
	{
		if (loadedStettings == null)
		{
			loadedStettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}

		GameObject tempcar = Instantiate(car, position, Quaternion.Euler(rotation)) as GameObject;
		IRDSCarControllerAI[] oldList = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();


		tempcar.SetActive(true);
		IRDSCarControllerAI tempCarController = tempcar.GetComponent<IRDSCarControllerAI>();
		if (!tempCarController)
		{
			tempCarController = tempcar.AddComponent<IRDSCarControllerAI>();
		}

		IRDSWPManager wpmanager = transform.root.GetComponentInChildren<IRDSWPManager>();
		wpmanager.manager.OpponentsVar.Add(tempCarController);

		foreach (IRDSCarControllerAI car1 in oldList)
		{
			car1.UpdateOppQuantity();
		}


		return tempCarController;
	}

	/// <summary>
	/// Instantiates a car on a grid slot of gridPositionsCars and registers it with the manager,
	/// every existing car, statistics and camera. It needs usedGridPosition from OnEnable. It
	/// returns null when the slot is outside the grid, when pits are active and pitNumber is past
	/// the last pit, or when the prefab has no IRDSCarControllerAI.
	/// </summary>
	public IRDSCarControllerAI AddNewCar(UnityEngine.Object car, bool isAI)
	{
		if (loadedStettings == null)
		{
			loadedStettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}

		UnityEngine.Transform[] gridSpots = gridPositionsCars.GetComponentsInChildren<UnityEngine.Transform>(); //Get the grid positons values
		IRDSCarControllerAI[] oldList = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();

		IRDSWPManager wpmanager = transform.root.GetComponentInChildren<IRDSWPManager>();
		//This gets the next free grid position
		for (int a = 0; a < usedGridPosition.Length; a++)
		{
			// Picks the first free slot. When every slot is taken, lastGridPosition keeps its
			// previous value and the check below decides on that. Example: flags true, true,
			// false, false choose slot 2, spawned at gridSpots[3].
			if (!usedGridPosition[a])
			{
				lastGridPosition = a;
				break;
			}
		}

		// Slot n sits at gridSpots[n + 1] because entry 0 is the grid parent.
		if (lastGridPosition + 1 < gridSpots.Length)//If we have free grid position and if there is a free pit then spawn the car
		{
			// Without pits any number passes; with pits the car needs a pit number no higher than
			// the last pit.
			if (!wpmanager.pitsActive || pitNumber <= wpmanager.finalPitNumber_)
			{
				GameObject tempcar = Instantiate(car, gridSpots[lastGridPosition + 1].position, gridSpots[lastGridPosition + 1].rotation) as GameObject;


				tempcar.SetActive(true);
				IRDSCarControllerAI tempCarController = tempcar.GetComponent<IRDSCarControllerAI>();
				if (tempCarController)
				{
					IRDSManager tmanager = transform.root.GetComponentInChildren<IRDSManager>();
					if (!tmanager.OpponentsVar.Contains(tempCarController))
					{
						tmanager.OpponentsVar.Add(tempCarController);
					}
					foreach(IRDSCarControllerAI c in oldList)
					{
						if(!c.OpponentsVar.Contains(tempCarController))
						{
							c.OpponentsVar.Add(tempCarController);
							c.UpdateOppQuantity();
						}
					}

					IRDSStatistics sManager = transform.root.GetComponentInChildren<IRDSStatistics>();
					IRDSCarCamera cameraManager = transform.root.GetComponentInChildren<IRDSCarCamera>();

					// carPilot and IsPlayer are both set to the opposite of isAI.
					tempCarController.GetCarInputs().carPilot = !isAI;
					tempCarController.IsPlayer = !isAI;
					if (sManager)
					{
						sManager.AddOpponent(tempCarController);
					}

					if (cameraManager)
					{
						cameraManager.AddOpponent(tempCarController.GetComponent<IRDSCarControllInput>());
					}

					tempCarController.pitNumber = pitNumber;
					tempCarController.myGridPosition = lastGridPosition;
					// Marks the slot and advances both counters, so the next call starts from the
					// following slot and pit.
					usedGridPosition[lastGridPosition] = true;
					lastGridPosition++;
					pitNumber++;
					tempCarController.SetStartTime(IRDSStatistics.raceStartTime);
					return tempCarController;
				}

				// The instance of a prefab without IRDSCarControllerAI is destroyed.
				Destroy(tempcar);
				return null;
			}
		}



		return null;
	}


	/// <summary>
	/// Unregisters a car and destroys it. It leaves the manager's list first, then every remaining
	/// car's opponent list, and camera and statistics drop it in any case. Only when at least one
	/// remaining car still listed it are the counters stepped back, its slot freed, the GameObject
	/// destroyed and true returned. Otherwise the car stays in the scene and false comes back.
	/// </summary>
	public bool RemoveCar(IRDSCarControllerAI car)
	{
		IRDSManager tmanager = transform.root.GetComponent<IRDSManager>();

		tmanager.OpponentsVar.Remove(car);
		IRDSCarControllerAI[] oldList = tmanager.OpponentsVar.ToArray();
		bool removed = false;
		foreach (IRDSCarControllerAI newCar in oldList)
		{
			// Instance IDs are compared so the car is never processed against itself.
			if (car.GetInstanceID() != newCar.GetInstanceID())
			{
				removed |= newCar.OpponentsVar.Remove(car);
				newCar.UpdateOppQuantity();
			}
		}

		IRDSCarCamera cameraManager = transform.root.GetComponentInChildren<IRDSCarCamera>();
		if (cameraManager)
		{
			cameraManager.RemoveOpponent(car.GetComponent<IRDSCarControllInput>());
		}

		IRDSStatistics sManager = transform.root.GetComponentInChildren<IRDSStatistics>();
		if (sManager)
		{
			sManager.RemoveOpponent(car);
		}

		if (removed)
		{
			// Freeing myGridPosition lets AddNewCar reuse that slot. The counters step back by one
			// whichever slot was freed.
			lastGridPosition--;
			pitNumber--;
			usedGridPosition[car.myGridPosition] = false;
			Destroy(car.gameObject);
			return true;
		}

		return false;


	}


	/// <summary>
	/// Same as RemoveCar above, except the GameObject is destroyed only when destroy is true, so a
	/// caller can keep it after it leaves the race lists.
	/// </summary>
	public bool RemoveCar(IRDSCarControllerAI car, bool destroy)
	{
		IRDSManager tmanager = transform.root.GetComponent<IRDSManager>();

		tmanager.OpponentsVar.Remove(car);
		IRDSCarControllerAI[] oldList = tmanager.OpponentsVar.ToArray();
		bool removed = false;
		foreach (IRDSCarControllerAI newCar in oldList)
		{
			if (car.GetInstanceID() != newCar.GetInstanceID())
			{
				removed |= newCar.OpponentsVar.Remove(car);
				newCar.UpdateOppQuantity();
			}
		}

		IRDSCarCamera cameraManager = transform.root.GetComponentInChildren<IRDSCarCamera>();
		if (cameraManager)
		{
			cameraManager.RemoveOpponent(car.GetComponent<IRDSCarControllInput>());
		}

		IRDSStatistics sManager = transform.root.GetComponentInChildren<IRDSStatistics>();
		if (sManager)
		{
			sManager.RemoveOpponent(car);
		}

		if (removed)
		{
			lastGridPosition--;
			pitNumber--;
			usedGridPosition[car.myGridPosition] = false;

			if (destroy)
			{
				Destroy(car.gameObject);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Registers a car created elsewhere. It sets isNetworkCar and adds the car to the manager and
	/// every existing car's opponent list, and to statistics and camera when present, logging each
	/// step. It assigns no slot or pit, and returns false only for a null car.
	/// </summary>
	public bool RegisterNewCar(IRDSCarControllerAI car, bool isNetworkCar)
	{
		if (car == null)
		{
			Debug.LogWarning("Early exit, the IRDSCarControllerAI reference is null");
			return false;
		}
		car.isNetworkCar = isNetworkCar;
		IRDSCarControllerAI[] oldList = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
		IRDSManager tmanager = transform.root.GetComponent<IRDSManager>();
		if (!tmanager.OpponentsVar.Contains(car))
		{
			tmanager.OpponentsVar.Add(car);
			Debug.Log("Adding car to the main manager car list");
		}
		// Existing cars come from a snapshot made before the car was added, so it is never added
		// to its own list.
		foreach (IRDSCarControllerAI othercar in oldList)
		{
			if (!othercar.OpponentsVar.Contains(car))
			{
				othercar.OpponentsVar.Add(car);
				othercar.UpdateOppQuantity();
				Debug.Log("Adding car to the other cars that are already on the scene");
			}
		}

		IRDSStatistics sManager = transform.root.GetComponentInChildren<IRDSStatistics>();
		IRDSCarCamera cameraManager = transform.root.GetComponentInChildren<IRDSCarCamera>();

		if (sManager)
		{
			sManager.AddOpponent(car);
			Debug.Log("Adding the car instance to the IRDSStatistics list");
		}
		else
		{
			Debug.LogWarning("IRDSStatistics instance not found, car not added to stats list");
		}

		if (cameraManager)
		{
			cameraManager.AddOpponent(car.GetComponent<IRDSCarControllInput>());
			Debug.Log("Adding the car instance to the IRDSCarCamera list");
		}
		else
		{
			Debug.LogWarning ("IRDSCarCamera instance not found, car not added to camera list");
		}

		return true;
	}
}
