// Stand-in for the engine's Input: what the host sets. Axes and buttons by name (0 or false when
// never set), keys (a press is down for one frame, then up the next) and acceleration; no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Touch {
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> releaseNext = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>
		/// Can be set here, unlike Unity, where Input.acceleration is read-only and comes from the
		/// device; deviceOrientation below is likewise settable only in this stub.
		/// </summary>
		public static Vector3 acceleration { get; set; }
		public static bool multiTouchEnabled { get; set; }
		public static DeviceOrientation deviceOrientation { get; set; }

		public static bool GetKey (KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown (KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp (KeyCode key) { return up.Contains(key); }
		public static bool anyKey { get { return held.Count > 0; } }

		public static float GetAxis (string axisName) {
			float v;
			// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
			// ArgumentException for an axis name not set up in its input settings.
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// A button is an axis whose value is not 0; its down and up are the frame it changes.
		public static bool GetButton (string buttonName) { return GetAxis(buttonName) != 0f; }
		public static bool GetButtonDown (string buttonName) { return buttonDown.Contains(buttonName); }
		public static bool GetButtonUp (string buttonName) { return buttonUp.Contains(buttonName); }
		static readonly HashSet<string> buttonDown = new HashSet<string>();
		static readonly HashSet<string> buttonUp = new HashSet<string>();

		/// <summary>
		/// Fixed at 0 here, unlike Unity, which reports the device's current touches.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch (int index) { throw new ArgumentOutOfRangeException("index"); }

		public static KeyCode Parse (string name) {
			KeyCode key;
			if (Enum.TryParse(name, true, out key)) return key;
			if (name.Length == 1 && Enum.TryParse(name.ToUpperInvariant(), out key)) return key;
			switch (name.ToLowerInvariant()) {
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left ctrl": return KeyCode.LeftControl;
				case "left shift": return KeyCode.LeftShift;
				case "enter": return KeyCode.Return;
				case "esc": return KeyCode.Escape;
			}
			return KeyCode.None;
		}

		// ---- host surface ----

		/// <summary>Presses a key for one frame: down and held this frame, up the next.</summary>
		public static void PressKey (KeyCode key) {
			HoldKey(key);
			releaseNext.Add(key);
		}

		public static void HoldKey (KeyCode key) {
			if (held.Add(key)) down.Add(key);
		}

		public static void ReleaseKey (KeyCode key) {
			if (held.Remove(key)) up.Add(key);
		}

		public static void SetAxis (string name, float value) {
			bool was = GetAxis(name) != 0f;
			axes[name] = value;
			bool now = value != 0f;
			if (now && !was) buttonDown.Add(name);
			if (!now && was) buttonUp.Add(name);
		}

		internal static void EndFrame () {
			down.Clear();
			up.Clear();
			buttonDown.Clear();
			buttonUp.Clear();
			foreach (KeyCode key in releaseNext) if (held.Remove(key)) up.Add(key);
			releaseNext.Clear();
		}

		internal static void Reset () {
			held.Clear(); down.Clear(); up.Clear(); releaseNext.Clear();
			axes.Clear(); buttonDown.Clear(); buttonUp.Clear();
			acceleration = Vector3.zero;
		}
	}
}
