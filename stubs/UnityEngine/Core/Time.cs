// Stand-in for the engine's Time: driven by the host's loop, never by the wall clock, so the same
// input gives the same run. Inside FixedUpdate, deltaTime answers the fixed step.
namespace UnityEngine {

	public static class Time {
		static double now, fixedNow, realNow;
		static float frameDelta, unscaledFrameDelta;
		static bool inFixedStep;
		static float scale = 1f;

		public static float time { get { return inFixedStep ? (float)fixedNow : (float)now; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }
		public static float unscaledTime { get { return (float)realNow; } }
		public static float realtimeSinceStartup { get { return (float)realNow; } }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }

		public static float timeScale {
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void BeginFrame (float dt) {
			frameCount++;
			unscaledFrameDelta = dt;
			realNow += dt;
			frameDelta = dt * scale;
			now += frameDelta;
		}

		internal static bool NextFixedStep () {
			if (fixedNow + fixedDeltaTime > now + 1e-6) return false;
			fixedNow += fixedDeltaTime;
			inFixedStep = true;
			return true;
		}

		internal static void EndFixedStep () { inFixedStep = false; }

		internal static void Reset () {
			now = fixedNow = realNow = 0;
			frameDelta = unscaledFrameDelta = 0f;
			inFixedStep = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
