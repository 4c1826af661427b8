// The host's surface for the UI (no engine counterpart; it stands in for the engine's input module
// delivering a player's touches): pointer and drag events sent to a UI object as the event system
// sends them, a click on an OnGUI button by its label, and the texts on show. Each event goes to
// the first object from the target up its parents that has a live handler of that kind (an active,
// enabled component implementing the interface), and to every such handler on that object. The
// pointer stands at the target's centre on the screen.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {

	public static class UIHost {
		/// <summary>Pointer down, up and click on the object; true when something took the click.</summary>
		public static bool Click (GameObject target) {
			PointerEventData data = Pointer(target);
			if (data == null) return false;
			Down(target, data);
			Up(target, data);
			return ExecuteHierarchy<IPointerClickHandler>(target, data, (h, d) => h.OnPointerClick(d)) != null;
		}

		/// <summary>Pointer down only; true when something took it.</summary>
		public static bool Press (GameObject target) {
			PointerEventData data = Pointer(target);
			return data != null && Down(target, data) != null;
		}

		/// <summary>Pointer up only; true when something took it.</summary>
		public static bool Release (GameObject target) {
			PointerEventData data = Pointer(target);
			return data != null && Up(target, data) != null;
		}

		/// <summary>A drag from the object's centre by delta screen pixels: begin, one drag, a frame held, end, sent to
		/// the first object up the parents that handles dragging; true when one did.</summary>
		public static bool Drag (GameObject target, Vector2 delta) {
			PointerEventData data = Pointer(target);
			if (data == null) return false;
			GameObject dragged = FindHandler<IDragHandler>(target);
			if (dragged == null) return false;
			Execute<IBeginDragHandler>(dragged, data, (h, d) => h.OnBeginDrag(d));
			data.position = data.pressPosition + delta;
			Execute<IDragHandler>(dragged, data, (h, d) => h.OnDrag(d));
			// The pointer is held for one frame before it lets go, as a finger does.
			EngineHost.Frame();
			Execute<IEndDragHandler>(dragged, data, (h, d) => h.OnEndDrag(d));
			return true;
		}

		/// <summary>The next GUI.Button with this label (in the next OnGUI pass) answers true once.</summary>
		public static void PressGuiButton (string label) { GUI.QueuePress(label); }

		/// <summary>The path and text of every live Text and GUIText, in hierarchy order.</summary>
		public static List<KeyValuePair<string, string>> VisibleTexts () {
			List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
			foreach (GameObject go in EngineHost.AllObjects()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					Text text = c as Text;
					GUIText guiText = c as GUIText;
					if (c.destroyed) continue;
					if ((object)text != null && text.enabledFlag) list.Add(new KeyValuePair<string, string>(EngineHost.PathOf(go), text.text));
					else if ((object)guiText != null && guiText.enabledFlag) list.Add(new KeyValuePair<string, string>(EngineHost.PathOf(go), guiText.text));
				}
			}
			return list;
		}

		// ---- routing ----

		static PointerEventData Pointer (GameObject target) {
			if (target == null || !target.activeInHierarchy) return null;
			Canvas.ForceUpdateCanvases();
			PointerEventData data = new PointerEventData();
			data.button = PointerEventData.InputButton.Left;
			data.position = data.pressPosition = ScreenPoint(target);
			return data;
		}

		// The target's centre in screen pixels: a rectangle's centre (a screen-space canvas's world
		// units are pixels), a GUITexture's screen rectangle's centre, else the position.
		static Vector2 ScreenPoint (GameObject target) {
			RectTransform rt = target.transform as RectTransform;
			if ((object)rt != null) return rt.TransformPoint(rt.rect.center);
			GUITexture gt = target.GetComponent<GUITexture>();
			if (gt != null) return gt.ScreenRect().center;
			return target.transform.position;
		}

		static GameObject Down (GameObject target, PointerEventData data) {
			return ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d));
		}

		static GameObject Up (GameObject target, PointerEventData data) {
			return ExecuteHierarchy<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp(d));
		}

		static bool Live (Component c) {
			if (c.destroyed || !c.owner.activeInHierarchy) return false;
			Behaviour b = c as Behaviour;
			return (object)b == null || b.enabledFlag;
		}

		static List<T> Handlers<T> (GameObject go) where T : class {
			List<T> found = new List<T>();
			if (go.activeInHierarchy)
				foreach (Component c in go.components) {
					T h = c as T;
					if (h != null && Live(c)) found.Add(h);
				}
			return found;
		}

		static GameObject FindHandler<T> (GameObject target) where T : class {
			for (Transform t = target.transform; (object)t != null; t = t.parentTransform)
				if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			return null;
		}

		// Calls every live handler of that kind on the object; an exception is logged, as the
		// engine's event system does.
		static void Execute<T> (GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class {
			foreach (T h in Handlers<T>(go)) {
				try { call(h, data); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		static GameObject ExecuteHierarchy<T> (GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : class {
			GameObject handler = FindHandler<T>(target);
			if (handler != null) Execute(handler, data, call);
			return handler;
		}
	}
}
