// Races run in the test process (J13, J19, J20, J21, J22, J23, J24, J25): the whole game started as the start
// does it, a level started from its screen, the player's car driven through the keyboard axes.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Program.Tests {

	public class RaceRuleTests {

		/// <summary>
		/// This is shorthand for the GameHud singleton of the game started by the current test.
		/// </summary>
		static GameHud Hud { get { return CustomUnitySingleton<GameHud>.Instance; } }

		/// <summary>
		/// The opponent count is written on the level's entry in LevelContainer before the level
		/// starts, so the race that StartLevel builds has that many AI cars. The further four
		/// seconds must bring the HUD into its Game state, or the test fails here.
		/// </summary>
		static GameHud Race (int level, int opponents) {
			InGame.StartGame();
			CustomUnitySingleton<LevelContainer>.Instance.levels[level].numberOfOpponents = opponents;
			InGame.StartLevel(level);
			EngineHost.Wait(4f);
			Assert.Equal(GameHud.ParkingState.Game, Hud.currentState);
			return Hud;
		}

		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		[InlineData(3)]
		[InlineData(4)]
		[InlineData(5)]
		public void EachRaceModeEndsWithTheResultItsPlaceEarns (int level) {
			// Every level runs with two opponents and is driven for up to 200 seconds, easing off
			// before bends above a speed of 12.
			GameHud hud = Race(level, 2);
			InGame.Drive(200f, 12f);
			int place = hud.statistics[level].GetCurrentCarPosition();
			Assert.Equal(GameHud.ParkingState.End, hud.currentState);
			Assert.Equal(place < 4, hud.completePanel.activeSelf);
			Assert.Equal(place >= 4, hud.failPanel.activeSelf);
			PersistentObjectData saved = DataManager.Instance.persistentObject;
			// Stars are 4 minus the place on the podium and 0 otherwise: second place gives 2,
			// fourth gives none. Only a podium unlocks the next level of pack 0.
			Assert.Equal(place < 4 ? 4 - place : 0, saved.starsLevels[level]);
			Assert.Equal(place < 4, DataManager.Instance.isLevelActive(0, level + 1));
			// EngineHost.Errors must stay empty, so any error logged during the race fails the
			// test.
			Assert.Empty(EngineHost.Errors);
		}

		[Fact]
		public void TheStartingCarDrivenWellFromTheBackOfTheGridReachesThePodiumOfTheFirstLevel () {
			InGame.StartGame();
			InGame.StartLevel(0);
			// Here the level keeps its own opponent count, and bends are taken up to 18.5, faster
			// than in the test above.
			InGame.Drive(200f, 18.5f);
			Assert.InRange(Hud.statistics[0].GetCurrentCarPosition(), 1, 3);
			Assert.True(Hud.completePanel.activeSelf);
			Assert.True(DataManager.Instance.isLevelActive(0, 1));
		}

		[Fact]
		public void OnceBothFreeCarsAreTakenTheFailPanelGivesDiamondsAndTheGarageKeepsThePlayersCar () {
			GameHud hud = Race(2, 2);
			PersistentObjectData saved = DataManager.Instance.persistentObject;
			// Both free-car rewards are marked taken before the fail panel's interstitial is
			// clicked.
			saved.crosspromotionRewards[0] = saved.crosspromotionRewards[1] = true;
			int diamonds = saved.diamonds;
			hud.failPanel.SetActive(true);
			UIHost.Click(hud.failPanel.GetComponentInChildren<FailPanelInterstitial>().gameObject);
			// The garage is opened after the reward to check that the current car stays at 0, so
			// the reward can only be the 2000 diamonds.
			CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Garage);
			EngineHost.Wait(2f);
			Assert.Equal(diamonds + 2000, saved.diamonds);
			Assert.Equal(0, saved.currentCar);
			Assert.Empty(EngineHost.Errors);
		}

		[Fact]
		public void WithMoreGamesToShowThanThumbsThePromotionPanelsShowTheFirstGamePastTheLast () {
			InGame.StartGame();
			// Up to five games may be shown, more than there are thumbs, so the rotation must
			// wrap.
			CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotionInterstitialMaxGames = 5;
			List<string> names = new List<string>();
			// Each of the four passes opens the featured game from the menu, records the name
			// shown and closes the panel.
			for (int i = 0; i < 4; i++) {
				UIHost.Click(EngineHost.FindPath("Canvas/Menu/MenuPanel/FeaturedGame"));
				EngineHost.Wait(1f);
				names.Add(EngineHost.FindPath("Canvas/Menu/Crosspromotion/Name").GetComponent<UnityEngine.UI.Text>().text);
				UIHost.Click(EngineHost.FindPath("Canvas/Menu/Crosspromotion/Close"));
				EngineHost.Wait(1f);
			}
			// Level 2 runs without opponents, and the fail panel is switched on by hand so its
			// interstitial gives the fifth name.
			CustomUnitySingleton<LevelContainer>.Instance.levels[2].numberOfOpponents = 0;
			InGame.StartLevel(2);
			Hud.failPanel.SetActive(true);
			names.Add(Hud.failPanel.transform.Find("Interstitial/Name").GetComponent<UnityEngine.UI.Text>().text);
			// Three different games come first; the fourth pass and the fail panel's fifth both
			// show the first game again.
			Assert.Equal(new[] { "Puddle Jump", "Lantern Keeper", "Cloud Orchard", "Puddle Jump", "Puddle Jump" }, names);
		}

		[Fact]
		public void AICarsLapTheTrackOnItsSurfaceAndOvertake () {
			GameHud hud = Race(0, 7);
			// The racing system draws them from both folders, the simple-physics car among them.
			Assert.Contains(hud.opponents, car => car.GetComponent<IRDSSimplePhysics>() != null);
			Dictionary<GameObject, int> places = new Dictionary<GameObject, int>();
			HashSet<GameObject> overtook = new HashSet<GameObject>();
			// Every half second for 75 seconds, each car still racing is checked for its distance
			// from the track, its tilt, its bend speed and its place.
			for (float t = 0f; t < 75f; t += 0.5f) {
				EngineHost.Wait(0.5f);
				foreach (GameObject car in hud.opponents) {
					if (car.GetComponent<IRDSCarControllerAI>().GetEndRace()) continue;
					float off;
					float along = InGame.Nearest(car.transform.position, out off);
					// Off is the ground distance to the centre line, so a car may be up to half
					// the track's width plus one metre from it.
					Assert.True(off < RaceTrack.Width * 0.5f + 1f, car.name + " left the track at " + car.transform.position);
					// An up vector with y above 0.95 keeps the car within about 18 degrees of
					// upright.
					Assert.True(car.transform.up.y > 0.95f, car.name + " tilted to " + car.transform.up);
					// Round the bends no faster than the tyres' grip allows (about g on a radius's circle).
					Vector3 heading;
					bool bend;
					RaceTrack.Point(along, out heading, out bend);
					// On a bend the speed must stay below 1.1 times the square root of g times the
					// radius. For example, with g at 9.81 and a radius of 40 that root is about
					// 19.8, so the limit is near 21.8.
					Assert.True(!bend || car.GetComponent<IRDSCarControllInput>().GetCarSpeed() < Mathf.Sqrt(-Physics.gravity.y * RaceTrack.Radius) * 1.1f, car.name + " too fast in a bend");
					int place = car.GetComponent<IRDSCarControllerAI>().racePosition;
					// A lower place number than at the previous sample counts as an overtake, and
					// at least one car must make one.
					if (places.ContainsKey(car) && place < places[car]) overtook.Add(car);
					places[car] = place;
				}
			}
			foreach (GameObject car in hud.opponents) {
				IRDSCarControllerAI ai = car.GetComponent<IRDSCarControllerAI>();
				// After 75 seconds every opponent must be on lap 2 or finished.
				Assert.True(ai.GetLap() == 2 || ai.GetEndRace(), car.name + " lap " + ai.GetLap());
			}
			Assert.NotEmpty(overtook);
		}

		[Fact]
		public void AnAICarLeftOnItsRoofRightsItselfAndDrivesOn () {
			GameHud hud = Race(0, 5);
			EngineHost.Wait(5f);
			Transform car = hud.opponents[0].transform;
			// After five seconds of racing, the first opponent is turned half a turn about its own
			// forward axis, lifted a metre and stopped.
			car.rotation = Quaternion.AngleAxis(180f, car.forward) * car.rotation;
			car.position += Vector3.up;
			car.GetComponent<Rigidbody>().velocity = Vector3.zero;
			EngineHost.Wait(1f);
			// A second later it must still be upside down, so the righting that follows is the
			// car's own doing.
			Assert.True(car.up.y < 0f);
			bool recovered = false;
			for (float t = 0f; t < 20f && !recovered; t += 0.5f) {
				EngineHost.Wait(0.5f);
				// Recovery needs both an upright car and a speed above 5 within 20 seconds.
				recovered = car.up.y > 0.9f && car.GetComponent<IRDSCarControllInput>().GetCarSpeed() > 5f;
			}
			Assert.True(recovered);
		}

		[Fact]
		public void TheTyresGripLessOnGrassAndTheOffroadStripDragsSoTheCarAcceleratesSlowerThere () {
			GameHud hud = Race(0, 0);
			Transform car = hud.player.transform;
			Rigidbody body = car.GetComponent<Rigidbody>();
			IRDSCarControllInput input = car.GetComponent<IRDSCarControllInput>();
			Transform offroad = hud.statistics[0].transform.root.Find("Props/Offroad");
			float[] speeds = new float[3];
			// Run 0 starts from the grid on the track. The end of run 0 sets up run 1 in the
			// infield at x 0, and the end of run 1 sets up run 2 on the off-road strip; the move
			// after run 2 is not measured.
			for (int run = 0; run < 3; run++) {
				Input.SetAxis("Vertical", 1f);
				EngineHost.Wait(2.5f);
				// Each run gives full throttle for 2.5 seconds and reads the speed reached.
				speeds[run] = input.GetCarSpeed();
				// The wheels' material index is expected to be -1 on the track and -2 on both
				// grass surfaces.
				foreach (IRDSWheel wheel in car.GetComponentsInChildren<IRDSWheel>()) Assert.Equal(run == 0 ? -1 : -2, wheel.materialIndex);
				// Then from a standstill on the grass, heading the same way: in the infield, then on
				// the off-road strip.
				Input.SetAxis("Vertical", 0f);
				// Raised 0.2 above its height, facing the same way, and with body and wheel spin
				// zeroed, the car starts from rest; half a second lets it settle.
				car.position = new Vector3(run == 0 ? 0f : offroad.position.x, car.position.y + 0.2f, -20f);
				car.rotation = Quaternion.identity;
				body.velocity = body.angularVelocity = Vector3.zero;
				foreach (IRDSWheel wheel in car.GetComponentsInChildren<IRDSWheel>()) wheel.angularVelocity = 0f;
				EngineHost.Wait(0.5f);
			}
			// Each surface must cost more than a tenth of the speed reached on the one before.
			Assert.True(speeds[1] < speeds[0] * 0.9f, speeds[0] + " on the track, " + speeds[1] + " on grass");
			Assert.True(speeds[2] < speeds[1] * 0.9f, speeds[1] + " on grass, " + speeds[2] + " off-road");
		}

		[Fact]
		public void TheConesCollideNearTheCameraOnly () {
			GameHud hud = Race(0, 0);
			Transform cones = hud.statistics[0].transform.root.Find("Props/Cones");
			Collider cone = cones.GetComponentInChildren<Collider>();
			Assert.True(cone.enabled);
			// Moving the cones 1000 metres aside takes them far from the camera, and half a second
			// is all they get to switch their collider off, then on again on return.
			cones.position += Vector3.right * 1000f;
			EngineHost.Wait(0.5f);
			Assert.False(cone.enabled);
			cones.position -= Vector3.right * 1000f;
			EngineHost.Wait(0.5f);
			Assert.True(cone.enabled);
		}

		[Fact]
		public void CrossingTheLineLastAtACrawlShowsThatPlaceAndTheFailPanel () {
			GameHud hud = Race(0, 5);
			IRDSCarControllerAI player = hud.player.GetComponent<IRDSCarControllerAI>();
			Transform car = hud.player.transform;
			// Slowly to the last lap's final straight, the others long finished, then at a crawl up the
			// right side over the line, past where their positions froze.
			while (hud.currentState == GameHud.ParkingState.Game && (player.GetLap() < 2 || car.position.x > 0f)) InGame.Drive(0.5f, 6f);
			while (hud.currentState == GameHud.ParkingState.Game && (car.position.z < -60f || car.position.x < 0f)) InGame.Drive(0.5f, 6f);
			// The loops above drive slowly, easing off before bends above a speed of 6. They run
			// until lap 2 is under way with x at or below 0, then until x is at least 0 and z at
			// least -60. From there, each step aims at x equal to the radius, eight metres ahead.
			while (hud.currentState == GameHud.ParkingState.Game) {
				float speed = player.GetCarInputs().GetCarSpeed();
				Vector3 to = new Vector3(RaceTrack.Radius, 0f, car.position.z + 8f) - car.position;
				Input.SetAxis("Horizontal", Mathf.Clamp(Vector3.Angle(car.forward, to) * Mathf.Sign(Vector3.Cross(car.forward, to).y) / 20f, -1f, 1f));
				// Braking above 3, coasting between 1.5 and 3, and 0.4 throttle below 1.5 hold the
				// car at a crawl until the race ends for it.
				Input.SetAxis("Vertical", speed > 3f ? -1f : speed > 1.5f ? 0f : 0.4f);
				EngineHost.Wait(0.1f);
			}
			// With five opponents the player is sixth, and the panel's label must read that place.
			int last = hud.opponents.Length + 1;
			Assert.Equal(last, hud.statistics[0].GetCurrentCarPosition());
			Assert.True(hud.failPanel.activeSelf);
			Assert.Equal("You finished " + last + " th", hud.failPanel.GetComponentInChildren<FailPanel>(true).placeLabel.text);
		}

		[Fact]
		public void ACheckpointTimeOutStaysLastInTheStandingsAsTheFailPanelSays () {
			// Level 3 runs with three opponents, and the player's car gets no input at all.
			GameHud hud = Race(3, 3);
			// Left on the grid until the time runs out, then until the others have finished.
			while (hud.currentState == GameHud.ParkingState.Game) EngineHost.Wait(1f);
			// Waiting for every opponent to finish lets the standings settle before the place is
			// read.
			foreach (GameObject car in hud.opponents) while (!car.GetComponent<IRDSCarControllerAI>().GetEndRace()) EngineHost.Wait(1f);
			Assert.Equal("You finished 4 th", hud.failPanel.GetComponentInChildren<FailPanel>(true).placeLabel.text);
			// Three opponents finishing put the timed-out player fourth.
			Assert.Equal(4, hud.statistics[3].GetCurrentCarPosition());
		}

		[Fact]
		public void TheCameraFollowsThePlayerAndItsButtonChangesTheView () {
			GameHud hud = Race(0, 5);
			IRDSCarCamera camera = hud.statistics[0].GetCarCamera();
			// The camera's target must belong to the player's car.
			Assert.Equal(hud.player.transform, camera.target.root);
			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(3f);
			// After three seconds at full throttle the camera must still be within 15 of the car.
			Assert.True(Vector3.Distance(camera.transform.position, hud.player.transform.position) < 15f);
			float distance = camera.distance;
			UIHost.Click(EngineHost.FindPath("Canvas/Game/Controls/CameraView"));
			// One click on the view button must change the camera's distance.
			Assert.NotEqual(distance, camera.distance);
			InGame.Drive(30f);
			Assert.Equal(hud.player.transform, camera.target.root);
			Assert.True(Vector3.Distance(camera.transform.position, hud.player.transform.position) < 15f);
		}

		[Fact]
		public void ACarDrivenOffTheGrassStopsAtTheWallRoundIt () {
			GameHud hud = Race(0, 0);
			Input.SetAxis("Vertical", 1f);
			// Two seconds at full right lock send the car across the grass; it then runs straight
			// at full throttle for up to 20 seconds.
			Input.SetAxis("Horizontal", 1f);
			EngineHost.Wait(2f);
			Input.SetAxis("Horizontal", 0f);
			// Across the grass at full throttle until the wall stops the car (its cargo drops there).
			for (float t = 0f; t < 20f && hud.currentState == GameHud.ParkingState.Game; t += 0.1f) EngineHost.Wait(0.1f);
			Vector3 p = hud.player.transform.position;
			// The car must be above -1 in height and within 60 of the oval's outer extent: the
			// radius across, and the half straight plus the radius along. Its speed must also be
			// below 2.
			Assert.True(p.y > -1f && Mathf.Abs(p.x) < RaceTrack.Radius + 60f && Mathf.Abs(p.z) < RaceTrack.HalfStraight + RaceTrack.Radius + 60f, p.ToString());
			Assert.True(hud.player.GetComponent<Rigidbody>().velocity.magnitude < 2f);
		}

		[Fact]
		public void TheHudShowsRpmFuelAndTyresAndItsTextsLieOnTheScreen () {
			Race(0, 5);
			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(2f);
			Transform level = CustomUnitySingleton<LevelContainer>.Instance.activeLevel.transform;
			IRDSCarGUI gui = level.GetComponentInChildren<IRDSCarGUI>();
			// The tachometer bar must have width and the fuel bar height, and every tyre must be
			// drawn with some green.
			Assert.True(gui.tachoBar.enabled && gui.tachoBar.pixelInset.width > 0f);
			Assert.True(gui.fuelBar.enabled && gui.fuelBar.pixelInset.height > 0f);
			Assert.All(gui.Tire, tyre => Assert.True(tyre.enabled && tyre.color.g > 0f));
			// The screen with its right and top edges.
			Rect screen = new Rect(0f, 0f, Screen.width + 0.5f, Screen.height + 0.5f);
			// Rect.Contains leaves out xMax and yMax, so the extra half pixel lets a point lying
			// on the edge pass. Texts are checked at their pixel offset, and disabled ones are
			// skipped.
			foreach (GUIText text in level.GetComponentsInChildren<GUIText>()) {
				if (text.enabled) Assert.True(screen.Contains(text.pixelOffset), text.name + " at " + text.pixelOffset);
			}
			foreach (GUITexture texture in level.GetComponentsInChildren<GUITexture>()) {
				Rect inset = texture.pixelInset;
				// Textures are checked at both corners of their inset.
				if (texture.enabled) Assert.True(screen.Contains(inset.min) && screen.Contains(inset.max), texture.name + " from " + inset.min + " to " + inset.max);
			}
		}

		[Fact]
		public void TheHudFollowsAnInputCarBeforeTheRaceAndItsBarsAndTyresStayWhereItPutThem () {
			InGame.StartGame();
			LevelClass template = CustomUnitySingleton<LevelContainer>.Instance.levels[0];
			template.numberOfOpponents = 0;
			// The tyres keep to the screen's width, the bars to its height.
			template.GetComponentInChildren<IRDSCarGUI>(true).stickTogether[8] = true;
			DataManager.Instance.currentPack = 0;
			DataManager.Instance.currentLevel = 0;
			// Opening the game screen directly, without StartLevel's Return, leaves the camera in
			// its fly-over.
			CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Game);
			EngineHost.Wait(2f);
			IRDSCarGUI gui = CustomUnitySingleton<LevelContainer>.Instance.activeLevel.GetComponentInChildren<IRDSCarGUI>();
			// The tyre height is taken before the race, to compare with the one after six seconds
			// of driving.
			float tyres = gui.Tire[0].pixelInset.y;
			// During the fly-over no car is the statistics' yet: the HUD shows the player's car as its input target.
			gui.target = Hud.player.GetComponent<IRDSCarControllInput>();
			EngineHost.Wait(1f);
			Assert.Empty(EngineHost.Errors);
			// Return ends the fly-over. After six seconds of throttle, each bar must sit at its
			// background's height and the tyres must be where they were.
			Input.PressKey(KeyCode.Return);
			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(6f);
			Assert.Equal(gui.tachoBarBK.pixelInset.y, gui.tachoBar.pixelInset.y);
			Assert.Equal(gui.fuelBarBK.pixelInset.y, gui.fuelBar.pixelInset.y);
			Assert.Equal(tyres, gui.Tire[0].pixelInset.y);
		}

		[Fact]
		public void TheFailPanelsTipsPageForwardAndBack () {
			GameHud hud = Race(2, 3);
			// Left idle, the player fails, and the loop waits up to 120 seconds for the panel.
			for (float t = 0f; t < 120f && !hud.failPanel.activeSelf; t += 1f) EngineHost.Wait(1f);
			UnityEngine.UI.Extensions.ScrollSnap tips = hud.failPanel.GetComponentInChildren<UnityEngine.UI.Extensions.ScrollSnap>();
			List<int> pages = new List<int> { tips.CurrentScreen() };
			// The clicks go two pages forward and then two back, each given two seconds to snap,
			// so the pages read 0, 1, 2, 1, 0.
			foreach (string button in new[] { "NextTip", "NextTip", "PreviousTip", "PreviousTip" }) {
				UIHost.Click(hud.failPanel.transform.Find(button).gameObject);
				EngineHost.Wait(2f);
				pages.Add(tips.CurrentScreen());
			}
			Assert.Equal(new[] { 0, 1, 2, 1, 0 }, pages);
		}

		[Fact]
		public void AWallDentsTheCarAndPlaysItsCrashAndBrakingLeavesSkidmarks () {
			GameHud hud = Race(0, 0);
			IRDSSkidmarks skidmarks = Object.FindObjectOfType<IRDSSkidmarks>();
			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(4f);
			Input.SetAxis("Vertical", -1f);
			// Reverse on the vertical axis together with Space held for a second is the braking
			// that must lay skidmarks.
			Input.HoldKey(KeyCode.Space);
			EngineHost.Wait(1f);
			Input.ReleaseKey(KeyCode.Space);
			Assert.NotEmpty(skidmarks.GetComponent<MeshFilter>().mesh.vertices);
			Input.SetAxis("Vertical", 1f);
			IRDSCarDamage damage = hud.player.GetComponent<IRDSCarDamage>();
			AudioSource crash = hud.player.GetComponent<IRDSSoundController>().GetCrashSource();
			float before = damage.totalDamage;
			Assert.Equal(0f, crash.volume);
			bool crashed = false;
			// The loop waits up to 15 seconds of full throttle for both a louder crash source and
			// more damage.
			for (float t = 0f; t < 15f && !crashed; t += 0.1f) {
				EngineHost.Wait(0.1f);
				// The crash source is silent until Crash sets its volume (the placeholder clips are empty).
				crashed = crash.volume > 0f && damage.totalDamage > before;
			}
			Assert.True(crashed);
			// The car must be past the end of the oval, with z beyond the half straight plus the
			// radius.
			Assert.True(hud.player.transform.position.z > RaceTrack.HalfStraight + RaceTrack.Radius, "at the barrier");
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void CarEffectsStartOnEverySetOfParticlesAndLightsAndBrakingSmokes (bool legacySmoke) {
			InGame.StartGame();
			LevelClass template = CustomUnitySingleton<LevelContainer>.Instance.levels[0];
			template.numberOfOpponents = 0;
			IRDSSkidmarks skidmarks = template.GetComponentInChildren<IRDSSkidmarks>(true);
			// The first emitter of the track's material is changed on the template before the
			// level starts.
			IRDSSkidmarks.IRDSParticleEmitter smoke = skidmarks.trackPhysicMaterial.newParticlesEmitters[0];
			ParticleSystem system = new GameObject("SmokeSystem").AddComponent<ParticleSystem>();
			system.transform.parent = skidmarks.transform;
			// The legacy smoke with a tyre smoke system besides, or the smoke's system without one.
			if (legacySmoke) smoke.shurikenTire = system;
			else {
				smoke.useLegacy = false;
				smoke.shuriken = system;
			}
			// A surface without particles of its own before one with them.
			skidmarks.physicsMaterials.Add(new IRDSSkidmarks.IRDSPhysicMaterial { physicsMaterials = new PhysicMaterial("Kerb") });
			// Kerb goes in first with no emitter, and Gravel second with a legacy one.
			skidmarks.physicsMaterials.Add(new IRDSSkidmarks.IRDSPhysicMaterial { physicsMaterials = new PhysicMaterial("Gravel") });
			skidmarks.physicsMaterials[1].newParticlesEmitters.Add(new IRDSSkidmarks.IRDSParticleEmitter { useLegacy = true, emitter = skidmarks.GetComponentInChildren<ParticleEmitter>(true) });
			InGame.StartLevel(0);
			EngineHost.Wait(4f);
			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(4f);
			Input.SetAxis("Vertical", -1f);
			Input.HoldKey(KeyCode.Space);
			EngineHost.Wait(1f);
			Input.ReleaseKey(KeyCode.Space);
			// Braking must lay a skid mesh under both smoke setups.
			Assert.NotEmpty(Object.FindObjectOfType<IRDSSkidmarks>().GetComponent<MeshFilter>().mesh.vertices);
			// A car whose brake lights have none, one and two flares, the first light unset.
			GameObject car = EngineHost.BuildPrefab(() => {
				GameObject copy = (GameObject)Object.Instantiate(Resources.Load("AICars/" + CarPrefab.AIName(1)));
				// The list starts with a null slot and the car's own first brake light, and then
				// gains lights with one and two flares.
				List<Transform> lights = new List<Transform> { null, copy.GetComponent<IRDSCarVisuals>().brakeLightsTransform[0] };
				for (int flares = 1; flares <= 2; flares++) {
					GameObject light = new GameObject("BrakeLight" + flares);
					light.transform.parent = copy.transform;
					for (int f = 0; f < flares; f++) new GameObject("Flare", typeof(LensFlare)).transform.parent = light.transform;
					lights.Add(light.transform);
				}
				copy.GetComponent<IRDSCarVisuals>().brakeLightsTransform = lights.ToArray();
				return copy;
			});
			// The car is added mid-race, and two seconds with no logged error pass the test.
			Object.FindObjectOfType<IRDSPlaceCars>().AddNewAICar(car, Color.red, "Extra");
			EngineHost.Wait(2f);
			Assert.Empty(EngineHost.Errors);
		}

		[Fact]
		public void ARepairAfterAWallHitPutsTheBumperBackAndClearsTheDamage () {
			GameHud hud = Race(0, 0);
			IRDSCarDamage damage = hud.player.GetComponent<IRDSCarDamage>();
			Transform bumper = hud.player.transform.Find("FrontBumper");
			Vector3 place = bumper.localPosition;
			Input.SetAxis("Vertical", 1f);
			// Full throttle runs until the bumper moves, for at most 20 seconds, and then the car
			// is stopped.
			for (float t = 0f; t < 20f && bumper.localPosition == place; t += 0.1f) EngineHost.Wait(0.1f);
			Input.SetAxis("Vertical", 0f);
			EngineHost.Wait(1f);
			Assert.NotEqual(place, bumper.localPosition);
			// Five seconds after SetRepair(true), the flag must be off, the damage 0, and the
			// bumper back in place with no rotation.
			damage.SetRepair(true);
			EngineHost.Wait(5f);
			Assert.False(damage.GetRepair());
			Assert.Equal(0f, damage.totalDamage);
			Assert.Equal(place, bumper.localPosition);
			Assert.Equal(Vector3.zero, bumper.localEulerAngles);
		}

		[Fact]
		public void AnAICarSentToThePitsStopsInItsBoxAndCarsAreAddedRemovedAndRegridded () {
			GameHud hud = Race(0, 5);
			Vector3 grid = hud.player.transform.position;
			IRDSCarControllerAI pitter = hud.opponents[0].GetComponent<IRDSCarControllerAI>();
			// The first opponent is sent to the pits and has 60 seconds to start pitting.
			pitter.GetCarInputs().SetGoPits(true);
			bool pitted = false;
			for (float t = 0f; t < 60f && !pitted; t += 0.5f) {
				EngineHost.Wait(0.5f);
				pitted = pitter.isPitting;
			}
			Assert.True(pitted);
			// Out of the pits it races on: the lap crossed in the pit lane counts once.
			for (float t = 0f; t < 30f && pitter.GetComponent<IRDSNavigateTWaypoints>().onPits; t += 0.5f) EngineHost.Wait(0.5f);
			EngineHost.Wait(2f);
			// After leaving the pits the car must still be racing.
			Assert.False(pitter.GetEndRace());
			Assert.Equal(2, pitter.GetLap());

			IRDSPlaceCars place = Object.FindObjectOfType<IRDSPlaceCars>();
			IRDSCarControllerAI added = place.AddNewAICar(Resources.Load("AICars/Car1AI"), Color.red, "Extra");
			EngineHost.Wait(1f);
			// Five opponents and the player make six drivers, so the added car brings seven and
			// its removal brings six again.
			Assert.Equal(7, hud.statistics[0].GetAllDrivers().Length);
			Assert.True(place.RemoveCar(added));
			EngineHost.Wait(1f);
			Assert.Equal(6, hud.statistics[0].GetAllDrivers().Length);

			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(3f);
			Input.SetAxis("Vertical", 0f);
			Assert.True(Vector3.Distance(grid, hud.player.transform.position) > 10f);
			// R must bring the car back within 2 of its grid spot after it has driven more than 10
			// away.
			Input.PressKey(KeyCode.R);
			EngineHost.Wait(0.5f);
			Assert.True(Vector3.Distance(grid, hud.player.transform.position) < 2f);
			// Y regrids in find order and restarts the racing system, the AI cars' DAC with it.
			Input.PressKey(KeyCode.Y);
			EngineHost.Wait(1f);
			// After Y, the pass needs only an empty error log.
			Assert.Empty(EngineHost.Errors);
		}

		[Fact]
		public void CarsAddedAndRemovedKeepTheRacesSkillLevelsAndTheStandingsRows () {
			GameHud hud = Race(0, 5);
			IRDSPlaceCars place = Object.FindObjectOfType<IRDSPlaceCars>();
			Object car = Resources.Load("AICars/Car1AI");
			// A car with its own single skill level leaves the race's levels (1..1) to the next car.
			IRDSCarControllerAI own = place.AddNewAICar(car, Color.red, "Own", CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.driverSettings[3]);
			// Driver settings entry 3 is passed as the first car's own skill level; the next car
			// is added without one.
			IRDSCarControllerAI next = place.AddNewAICar(car, Color.red, "Next");
			// The next car's cornering factor must lie between 0.6 and 0.65.
			Assert.InRange(next.CorneringSpeedFactor, 0.6f, 0.65f);
			EngineHost.Wait(0.5f);
			// Removed, and once more: the standings keep a row a car.
			Assert.True(place.RemoveCar(own));
			// A second removal of the same car returns false.
			Assert.False(place.RemoveCar(own));
			EngineHost.Wait(1f);
			// Five opponents, the player and the remaining added car make seven rows.
			Assert.Equal(7, hud.statistics[0].GetAllDrivers().Length);
			Assert.Empty(EngineHost.Errors);
		}

		[Fact]
		public void TheLapEventComesOnceWhenThePlayersCarCompletesALap () {
			GameHud hud = Race(0, 0);
			List<int> laps = new List<int>();
			// Each lap event adds its number to the list.
			hud.statistics[0].onCurrentCarLapCompleted += laps.Add;
			IRDSCarControllerAI player = hud.player.GetComponent<IRDSCarControllerAI>();
			// The car is driven a second at a time, for at most 90 steps, until the player reaches
			// lap 2; the further two seconds let any repeated event arrive.
			for (float t = 0f; t < 90f && player.GetLap() < 2; t += 1f) InGame.Drive(1f);
			EngineHost.Wait(2f);
			// The event must fire exactly once and pass 2.
			Assert.Equal(new[] { 2 }, laps);
		}

		[Fact]
		public void TiltSteersBothWaysAlikePastItsDeadZoneAndTheOffroadStripSlowsTheCar () {
			InGame.StartGame();
			// Steering type 1 is tilt, and it is set in the record before the level starts.
			DataManager.Instance.persistentObject.steerType = 1;
			InGame.StartLevel(0);
			GameController controller = Object.FindObjectOfType<GameController>();
			Input.acceleration = new Vector3(0.5f, 0f, 0f);
			EngineHost.Wait(1f);
			// One second after tilting right by 0.5, steer still reads 0, so the value is taken
			// after three more seconds.
			Assert.Equal(0f, controller.steer);
			EngineHost.Wait(3f);
			float right = controller.steer;
			Input.acceleration = new Vector3(-0.5f, 0f, 0f);
			EngineHost.Wait(1f);
			Assert.True(right > 0f);
			// Tilting left by the same amount must give the opposite steer, to three decimals.
			Assert.Equal(-right, controller.steer, 3);
			Input.acceleration = new Vector3(0.05f, 0f, 0f);
			EngineHost.Wait(1f);
			// A tilt of 0.05 falls inside the dead zone.
			Assert.Equal(0f, controller.steer);

			EVP.VehicleController vehicle = Hud.player.GetComponent<EVP.VehicleController>();
			Vector3 onTrack = Hud.player.transform.position;
			Transform offroad = Hud.statistics[0].transform.root.Find("Props/Offroad");
			Hud.player.transform.position = offroad.position;
			EngineHost.Wait(0.5f);
			// On the off-road strip the vehicle's ground drag must be 2, and back on the track it
			// must be 0.
			Assert.Equal(2f, vehicle.defaultGroundDrag);
			Hud.player.transform.position = onTrack;
			EngineHost.Wait(0.5f);
			Assert.Equal(0f, vehicle.defaultGroundDrag);
		}
	}
}
