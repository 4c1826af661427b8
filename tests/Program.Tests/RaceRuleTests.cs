// Races run in the test process (J19, J21, J22, J23, J24, J25): the whole game started as the start
// does it, a level started from its screen, the player's car driven through the keyboard axes.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Program.Tests {

	public class RaceRuleTests {

		static GameHud Hud { get { return CustomUnitySingleton<GameHud>.Instance; } }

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
			GameHud hud = Race(level, 2);
			InGame.Drive(200f, 12f);
			int place = hud.statistics[level].GetCurrentCarPosition();
			Assert.Equal(GameHud.ParkingState.End, hud.currentState);
			Assert.Equal(place < 4, hud.completePanel.activeSelf);
			Assert.Equal(place >= 4, hud.failPanel.activeSelf);
			PersistentObjectData saved = DataManager.Instance.persistentObject;
			Assert.Equal(place < 4 ? 4 - place : 0, saved.starsLevels[level]);
			Assert.Equal(place < 4, DataManager.Instance.isLevelActive(0, level + 1));
			Assert.Empty(EngineHost.Errors);
		}

		[Fact]
		public void AICarsLapTheTrackOnItsSurfaceAndOvertake () {
			GameHud hud = Race(0, 5);
			// The racing system draws them from both folders, the simple-physics car among them.
			Assert.Contains(hud.opponents, car => car.GetComponent<IRDSSimplePhysics>() != null);
			Dictionary<GameObject, int> places = new Dictionary<GameObject, int>();
			HashSet<GameObject> overtook = new HashSet<GameObject>();
			for (float t = 0f; t < 75f; t += 0.5f) {
				EngineHost.Wait(0.5f);
				foreach (GameObject car in hud.opponents) {
					if (car.GetComponent<IRDSCarControllerAI>().GetEndRace()) continue;
					float off;
					float along = InGame.Nearest(car.transform.position, out off);
					Assert.True(off < RaceTrack.Width * 0.5f + 1f, car.name + " left the track at " + car.transform.position);
					Assert.True(car.transform.up.y > 0.95f, car.name + " tilted to " + car.transform.up);
					// Round the bends no faster than the tyres' grip allows (about g on a radius's circle).
					Vector3 heading;
					bool bend;
					RaceTrack.Point(along, out heading, out bend);
					Assert.True(!bend || car.GetComponent<IRDSCarControllInput>().GetCarSpeed() < Mathf.Sqrt(-Physics.gravity.y * RaceTrack.Radius) * 1.1f, car.name + " too fast in a bend");
					int place = car.GetComponent<IRDSCarControllerAI>().racePosition;
					if (places.ContainsKey(car) && place < places[car]) overtook.Add(car);
					places[car] = place;
				}
			}
			foreach (GameObject car in hud.opponents) {
				IRDSCarControllerAI ai = car.GetComponent<IRDSCarControllerAI>();
				Assert.True(ai.GetLap() == 2 || ai.GetEndRace(), car.name + " lap " + ai.GetLap());
			}
			Assert.NotEmpty(overtook);
		}

		[Fact]
		public void AnAICarLeftOnItsRoofRightsItselfAndDrivesOn () {
			GameHud hud = Race(0, 5);
			EngineHost.Wait(5f);
			Transform car = hud.opponents[0].transform;
			car.rotation = Quaternion.AngleAxis(180f, car.forward) * car.rotation;
			car.position += Vector3.up;
			car.GetComponent<Rigidbody>().velocity = Vector3.zero;
			EngineHost.Wait(1f);
			Assert.True(car.up.y < 0f);
			bool recovered = false;
			for (float t = 0f; t < 20f && !recovered; t += 0.5f) {
				EngineHost.Wait(0.5f);
				recovered = car.up.y > 0.9f && car.GetComponent<IRDSCarControllInput>().GetCarSpeed() > 5f;
			}
			Assert.True(recovered);
		}

		[Fact]
		public void TheTyresGripLessOnGrassSoTheCarAcceleratesSlowerThere () {
			GameHud hud = Race(0, 0);
			Transform car = hud.player.transform;
			Rigidbody body = car.GetComponent<Rigidbody>();
			IRDSCarControllInput input = car.GetComponent<IRDSCarControllInput>();
			float[] speeds = new float[2];
			for (int run = 0; run < 2; run++) {
				Input.SetAxis("Vertical", 1f);
				EngineHost.Wait(2.5f);
				speeds[run] = input.GetCarSpeed();
				foreach (IRDSWheel wheel in car.GetComponentsInChildren<IRDSWheel>()) Assert.Equal(run == 0 ? -1 : -2, wheel.materialIndex);
				// Then from a standstill in the infield, on the grass, heading the same way.
				Input.SetAxis("Vertical", 0f);
				car.position = new Vector3(0f, car.position.y + 0.2f, -20f);
				car.rotation = Quaternion.identity;
				body.velocity = body.angularVelocity = Vector3.zero;
				foreach (IRDSWheel wheel in car.GetComponentsInChildren<IRDSWheel>()) wheel.angularVelocity = 0f;
				EngineHost.Wait(0.5f);
			}
			Assert.True(speeds[1] < speeds[0] * 0.9f, speeds[0] + " on the track, " + speeds[1] + " on grass");
		}

		[Fact]
		public void TheCameraFollowsThePlayerThenTheCarItIsTurnedTo () {
			GameHud hud = Race(0, 5);
			IRDSCarCamera camera = hud.statistics[0].GetCarCamera();
			Assert.Equal(hud.player.transform, camera.target.root);
			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(3f);
			Assert.True(Vector3.Distance(camera.transform.position, hud.player.transform.position) < 15f);
			camera.changeTarget();
			Transform other = camera.target.root;
			Assert.NotEqual(hud.player.transform, other);
			EngineHost.Wait(3f);
			Assert.True(Vector3.Distance(camera.transform.position, other.position) < 15f);
		}

		[Fact]
		public void AWallDentsTheCarAndPlaysItsCrashAndBrakingLeavesSkidmarks () {
			GameHud hud = Race(0, 0);
			IRDSSkidmarks skidmarks = Object.FindObjectOfType<IRDSSkidmarks>();
			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(4f);
			Input.SetAxis("Vertical", -1f);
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
			for (float t = 0f; t < 15f && !crashed; t += 0.1f) {
				EngineHost.Wait(0.1f);
				// The crash source is silent until Crash sets its volume (the placeholder clips are empty).
				crashed = crash.volume > 0f && damage.totalDamage > before;
			}
			Assert.True(crashed);
			Assert.True(hud.player.transform.position.z > RaceTrack.HalfStraight + RaceTrack.Radius, "at the barrier");
		}

		[Fact]
		public void AnAICarSentToThePitsStopsInItsBoxAndCarsAreAddedRemovedAndRegridded () {
			GameHud hud = Race(0, 5);
			Vector3 grid = hud.player.transform.position;
			IRDSCarControllerAI pitter = hud.opponents[0].GetComponent<IRDSCarControllerAI>();
			pitter.GetCarInputs().SetGoPits(true);
			bool pitted = false;
			for (float t = 0f; t < 60f && !pitted; t += 0.5f) {
				EngineHost.Wait(0.5f);
				pitted = pitter.isPitting;
			}
			Assert.True(pitted);

			IRDSPlaceCars place = Object.FindObjectOfType<IRDSPlaceCars>();
			IRDSCarControllerAI added = place.AddNewAICar(Resources.Load("AICars/Car1AI"), Color.red, "Extra");
			EngineHost.Wait(1f);
			Assert.Equal(7, hud.statistics[0].GetAllDrivers().Length);
			Assert.True(place.RemoveCar(added));
			EngineHost.Wait(1f);
			Assert.Equal(6, hud.statistics[0].GetAllDrivers().Length);

			Input.SetAxis("Vertical", 1f);
			EngineHost.Wait(3f);
			Input.SetAxis("Vertical", 0f);
			Assert.True(Vector3.Distance(grid, hud.player.transform.position) > 10f);
			Input.PressKey(KeyCode.R);
			EngineHost.Wait(0.5f);
			Assert.True(Vector3.Distance(grid, hud.player.transform.position) < 2f);
		}

		[Fact]
		public void TiltSteersBothWaysAlikePastItsDeadZoneAndTheOffroadStripSlowsTheCar () {
			InGame.StartGame();
			DataManager.Instance.persistentObject.steerType = 1;
			InGame.StartLevel(0);
			GameController controller = Object.FindObjectOfType<GameController>();
			Input.acceleration = new Vector3(0.5f, 0f, 0f);
			EngineHost.Wait(1f);
			Assert.Equal(0f, controller.steer);
			EngineHost.Wait(3f);
			float right = controller.steer;
			Input.acceleration = new Vector3(-0.5f, 0f, 0f);
			EngineHost.Wait(1f);
			Assert.True(right > 0f);
			Assert.Equal(-right, controller.steer, 3);
			Input.acceleration = new Vector3(0.05f, 0f, 0f);
			EngineHost.Wait(1f);
			Assert.Equal(0f, controller.steer);

			EVP.VehicleController vehicle = Hud.player.GetComponent<EVP.VehicleController>();
			Vector3 onTrack = Hud.player.transform.position;
			Transform offroad = Hud.statistics[0].transform.root.Find("Props/Offroad");
			Hud.player.transform.position = offroad.position;
			EngineHost.Wait(0.5f);
			Assert.Equal(2f, vehicle.defaultGroundDrag);
			Hud.player.transform.position = onTrack;
			EngineHost.Wait(0.5f);
			Assert.Equal(0f, vehicle.defaultGroundDrag);
		}
	}
}
