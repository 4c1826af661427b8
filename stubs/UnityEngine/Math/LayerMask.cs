// Stand-in for the engine's LayerMask: a bit mask of layers, made implicitly from an int.
using System;

namespace UnityEngine {
	[Serializable]
	public struct LayerMask {
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator LayerMask (int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
	}
}
