// For the tests of the game's rules inside the test process: a fresh engine and fresh singleton
// slots before each test, and components made awake or asleep (on an inactive object, so no
// message runs).
using System;
using UnityEngine;

namespace Program.Tests {

	public static class InGame {
		static readonly Type[] singletons = { typeof(CustomUnitySingleton<>), typeof(CustomUnitySingletonPersistent<>), typeof(PersistentLocalSingleton<>) };

		public static void Reset () {
			EngineHost.Reset();
			EngineHost.DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			foreach (Type type in typeof(DataManager).Assembly.GetTypes()) {
				for (Type b = type.BaseType; b != null; b = b.BaseType) {
					if (!b.IsGenericType || b.ContainsGenericParameters || Array.IndexOf(singletons, b.GetGenericTypeDefinition()) < 0) continue;
					b.GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
					b.GetField("hasInstance").SetValue(null, false);
				}
			}
		}

		/// <summary>Makes a component the instance of its persistent singleton without waking it.</summary>
		public static void SetInstance<T> (T component) where T : Component {
			typeof(CustomUnitySingletonPersistent<T>).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, component);
		}

		static bool registered;

		/// <summary>Starts the whole game in the test process, as the start does, and runs it until
		/// GameScene's title is up (the settings come from the stub server).</summary>
		public static void StartGame () {
			new GameProcess();
			Reset();
			if (!registered) Example.Host.Register();
			registered = true;
			Environment.SetEnvironmentVariable("SPREADSHEET_SERVICE_URL", GameProcess.ServiceUrl);
			Environment.SetEnvironmentVariable("HOUSE_ADS_URL", GameProcess.ServiceUrl.Replace("/exec", ""));
			Example.Host.Start();
			EngineHost.Wait(4f);
		}

		/// <summary>Starts level (0 to 5) of the first pack from the garage and ends the camera's
		/// fly-over, as a tap does.</summary>
		public static void StartLevel (int level) {
			DataManager.Instance.currentPack = 0;
			DataManager.Instance.currentLevel = level;
			CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Game);
			EngineHost.Wait(2f);
			Input.PressKey(KeyCode.Return);
			EngineHost.Frame();
		}

		/// <summary>Drives the player's car along the track's centre line through the keyboard axes
		/// that GameController reads, as a player would, for that many seconds of game time or until
		/// the race ends for the player.</summary>
		public static void Drive (float seconds, float bendSpeed = 14f) {
			GameHud hud = CustomUnitySingleton<GameHud>.Instance;
			float stuck = 0f;
			for (float t = 0f; t < seconds && hud.currentState != GameHud.ParkingState.End; t += 0.1f) {
				Transform car = hud.player.transform;
				float speed = hud.player.GetComponent<IRDSCarControllInput>().GetCarSpeed();
				Vector3 p = car.position, heading;
				bool bend, bendAhead = false;
				float off;
				float best = Nearest(p, out off);
				for (float ahead = 0f; ahead < 40f && !bendAhead; ahead += 1f) RaceTrack.Point(best + ahead, out heading, out bendAhead);
				Vector3 to = RaceTrack.Point(best + 6f + speed * 0.5f, out heading, out bend) - p;
				Vector3 forward = car.forward;
				float angle = Vector3.Angle(new Vector3(forward.x, 0f, forward.z), new Vector3(to.x, 0f, to.z)) * Mathf.Sign(Vector3.Cross(forward, to).y);
				// Against a wall: back away for two seconds, steering the other way.
				stuck = speed < 1f && hud.currentState == GameHud.ParkingState.Game ? stuck + 0.1f : stuck > 1f ? stuck + 0.1f : 0f;
				if (stuck > 3f) stuck = 0f;
				Input.SetAxis("Horizontal", Mathf.Clamp(angle / 20f, -1f, 1f) * (stuck > 1f ? -1f : 1f));
				Input.SetAxis("Vertical", stuck > 1f || bendAhead && speed > bendSpeed ? -1f : 1f);
				EngineHost.Wait(0.1f);
			}
			Input.SetAxis("Horizontal", 0f);
			Input.SetAxis("Vertical", 0f);
		}

		/// <summary>Where along the track's centre line (to half a metre) its point nearest p lies, and
		/// how far p is off it across the ground.</summary>
		public static float Nearest (Vector3 p, out float off) {
			Vector3 heading;
			bool bend;
			float best = 0f, bestDistance = float.MaxValue;
			for (float s = 0f; s < RaceTrack.Length; s += 0.5f) {
				float d = (RaceTrack.Point(s, out heading, out bend) - new Vector3(p.x, 0f, p.z)).sqrMagnitude;
				if (d < bestDistance) { bestDistance = d; best = s; }
			}
			off = Mathf.Sqrt(bestDistance);
			return best;
		}

		public static T Awake<T> () where T : Component {
			return new GameObject(typeof(T).Name).AddComponent<T>();
		}

		public static T Asleep<T> () where T : Component {
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}
	}
}
