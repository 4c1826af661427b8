// Stand-in for the engine's Canvas and the UI's CanvasScaler. A root canvas in screen space drives
// its RectTransform to cover the screen (size in canvas units, scale scaleFactor), so that its
// world units are screen pixels; the scaler sets that scale from the screen size.
using UnityEngine.EventSystems;

namespace UnityEngine {

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour {
		float scale = 1f;

		public float scaleFactor {
			get { return scale; }
			set {
				scale = value > 0f ? value : 1f;
				Drive();
			}
		}

		public bool isRootCanvas {
			get {
				for (Transform t = transform.parentTransform; (object)t != null; t = t.parentTransform)
					if (t.gameObject.GetComponent(typeof(Canvas)) != null) return false;
				return true;
			}
		}

		/// <summary>Brings every live root canvas up to date with the screen.</summary>
		public static void ForceUpdateCanvases () {
			RectTransform.SyncAll();
			foreach (Object o in EngineHost.FindAll(typeof(Canvas), false)) ((Canvas)o).Drive();
		}

		void OnEnable () { Drive(); }

		internal void Drive () {
			if (destroyed || (object)owner == null || owner.isPrefab || !isRootCanvas) return;
			RectTransform rt = transform as RectTransform;
			if ((object)rt != null) rt.DriveAsScreen(Screen.width, Screen.height, scale);
		}
	}
}

namespace UnityEngine.UI {

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour {
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

		public ScaleMode uiScaleMode { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		/// <summary>0 scales with the screen's width, 1 with its height, between blends the two.</summary>
		public float matchWidthOrHeight { get; set; }

		protected override void OnEnable () { Handle(); }

		void Update () { Handle(); }

		void Handle () {
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null) return;
			float s = scaleFactor;
			if (uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution.x > 0f && referenceResolution.y > 0f) {
				double w = System.Math.Log((double)Screen.width / referenceResolution.x, 2);
				double h = System.Math.Log((double)Screen.height / referenceResolution.y, 2);
				s = (float)System.Math.Pow(2, w + (h - w) * matchWidthOrHeight);
			}
			if (canvas.scaleFactor != s) canvas.scaleFactor = s;
		}
	}
}
