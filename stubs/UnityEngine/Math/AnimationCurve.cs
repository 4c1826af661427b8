// Stand-in for the engine's AnimationCurve: the game gives its curves no keys, so a curve is empty
// and Evaluate answers 0, as the engine's does for an empty curve.
using System;

namespace UnityEngine {
	[Serializable]
	public class AnimationCurve {
		public float Evaluate (float time) { return 0f; }
	}
}
