// Stand-in for the engine's Random: static random numbers from one seeded System.Random, so the same input gives the same run.
// The host calls Reset(seed) before a run.
using System;

namespace UnityEngine {
	public static class Random {
		public const int DefaultSeed = 12345;
		static System.Random rng = new System.Random(DefaultSeed);

		public static void Reset (int seed) { rng = new System.Random(seed); }

		// A float in 0..1, both ends included.
		public static float value { get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

		// A float in [min, max] (both included).
		public static float Range (float min, float max) { return min + (max - min) * value; }

		// An int in [min, max): max is excluded; min == max gives min; max < min gives (max, min].
		public static int Range (int min, int max) {
			if (min == max) return min;
			long span = (long)max - min;
			if (span > 0) return (int)(min + NextLong(span));
			return (int)(min - NextLong(-span));
		}
		static long NextLong (long span) {
			if (span <= int.MaxValue) return rng.Next((int)span);
			return (long)(rng.NextDouble() * span);
		}

		public static Vector3 onUnitSphere {
			get {
				float z = Range(-1f, 1f);
				float theta = (float)(rng.NextDouble() * 2.0 * Math.PI);
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(theta), r * (float)Math.Sin(theta), z);
			}
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }
	}
}
