// Stand-in for the engine's Camera: it draws nothing, but keeps its settings and projects points as
// the engine documents: the camera looks along its transform's forward (+z) from its position;
// viewport space is (0,0) bottom-left to (1,1) top-right of the screen, screen space is in
// pixels of the Screen, and z is the distance in world units along the view direction. Perspective
// uses the vertical field of view and the aspect (Screen.width / Screen.height unless set).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class Camera : Behaviour {
		// Cameras that have woken, in that order; Camera.main is the first live one tagged MainCamera.
		static readonly List<Camera> awake = new List<Camera>();

		float fov = 60f;
		float aspectSet = -1f;
		float[] cullDistances = new float[32];

		void Awake () { if (!awake.Contains(this)) awake.Add(this); }

		void OnDestroy () { awake.Remove(this); }

		/// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main {
			get {
				awake.RemoveAll(c => c.destroyed);
				foreach (Camera c in awake)
					if (c.enabledFlag && c.owner.activeInHierarchy && c.owner.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		/// <summary>The camera rendering now: none, since nothing is rendered.</summary>
		public static Camera current { get { return null; } }

		public float fieldOfView { get { return fov; } set { fov = value; } }

		public float aspect {
			get { return aspectSet > 0f ? aspectSet : (float)Screen.width / Screen.height; }
			set { aspectSet = value; }
		}

		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		public float[] layerCullDistances {
			get { return (float[])cullDistances.Clone(); }
			set {
				if (value == null || value.Length != 32) { Debug.LogError("Array needs to contain exactly 32 floats for layerCullDistances."); return; }
				cullDistances = (float[])value.Clone();
			}
		}

		// ---- projection ----

		// Half the view's width and height at one unit of depth.
		Vector2 HalfExtent () {
			float h = Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint (Vector3 position) {
			Transform t = transform;
			Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
			Vector2 half = HalfExtent();
			return new Vector3(0.5f + 0.5f * v.x / (half.x * v.z), 0.5f + 0.5f * v.y / (half.y * v.z), v.z);
		}

		public Vector3 ViewportToScreenPoint (Vector3 position) {
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 WorldToScreenPoint (Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
	}
}
