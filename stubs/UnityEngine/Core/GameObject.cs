// Stand-in for the engine's GameObject: a named node holding its components (the Transform first),
// its own active flag, tag and layer. Activating it runs Awake and OnEnable on its components,
// deactivating runs OnDisable and stops their coroutines (EngineHost does the bookkeeping).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed partial class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool isPrefab;
		internal bool keepOnLoad;
		string tagName = "Untagged";

		public int layer;
		public bool isStatic;

		public GameObject () : this("New Game Object") { }

		public GameObject (string name) : this(name, new Type[0]) { }

		public GameObject (string name, params Type[] components) {
			this.name = name;
			isPrefab = EngineHost.buildingPrefab > 0;
			Transform t = new Transform();
			Attach(t);
			EngineHost.Register(this);
			foreach (Type type in components) AddComponent(type);
		}

		internal void Attach (Component c) {
			c.owner = this;
			if (c is Transform && components.Count > 0) components[0] = c;
			else components.Add(c);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		public string tag {
			get { return tagName; }
			// Any string is stored as the tag in this stub, unlike Unity, which throws when the
			// tag is not defined in the project's tag list.
			set { tagName = value; }
		}

		public bool CompareTag (string tag) { return tagName == tag; }

		public bool activeSelf { get { return activeFlag; } }

		// Kept until any object's activation or parent changes (activeStamp moves on).
		internal static int activeStamp;
		int activeCacheStamp = -1;
		bool activeCache;

		public bool activeInHierarchy {
			get {
				if (destroyed || isPrefab) return false;
				if (activeCacheStamp != activeStamp) {
					activeCache = activeFlag && ((object)transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);
					activeCacheStamp = activeStamp;
				}
				return activeCache;
			}
		}

		public void SetActive (bool value) {
			if (activeFlag == value) return;
			bool before = activeInHierarchy;
			activeFlag = value;
			activeStamp++;
			bool after = activeInHierarchy;
			if (before && !after) EngineHost.Deactivate(this);
			else if (!before && after) EngineHost.Activate(this);
		}

		// ---- components ----

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent (Type type) {
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type need in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			}
			if (typeof(Transform).IsAssignableFrom(type)) {
				Transform old = transform;
				if (old.GetType() == type) return old;
				Transform replacement = (Transform)Activator.CreateInstance(type, true);
				replacement.TakeOver(old);
				Attach(replacement);
				return replacement;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Cloner.ApplySerializedDefaults(c, 0);
			Attach(c);
			EngineHost.ComponentAdded(c);
			return c;
		}

		public Component GetComponent (Type type) {
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent(typeof(T)); }

		public Component[] GetComponents (Type type) {
			List<Component> list = new List<Component>();
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T[] GetComponents<T> () { return ToArray<T>(GetComponents(typeof(T))); }

		internal static T[] ToArray<T> (IList<Component> list) {
			T[] arr = new T[list.Count];
			for (int i = 0; i < arr.Length; i++) arr[i] = (T)(object)list[i];
			return arr;
		}

		public T GetComponentInChildren<T> () { return (T)(object)GetComponentInChildren(typeof(T), false); }

		public T GetComponentInChildren<T> (bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren (Type type, bool includeInactive) {
			List<Component> found = new List<Component>();
			CollectInChildren(transform, type, includeInactive, found, true);
			return found.Count > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T> (bool includeInactive) {
			List<Component> found = new List<Component>();
			CollectInChildren(transform, typeof(T), includeInactive, found, false);
			return ToArray<T>(found);
		}

		static void CollectInChildren (Transform t, Type type, bool includeInactive, List<Component> found, bool firstOnly) {
			GameObject go = t.gameObject;
			if (!includeInactive && !go.activeInHierarchy && !go.isPrefab) return;
			if (!includeInactive && go.isPrefab && !go.activeFlag) return;
			foreach (Component c in go.components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) {
					found.Add(c);
					if (firstOnly) return;
				}
			}
			foreach (Transform child in t.children.ToArray()) {
				CollectInChildren(child, type, includeInactive, found, firstOnly);
				if (firstOnly && found.Count > 0) return;
			}
		}

		public T GetComponentInParent<T> () { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent (Type type) {
			for (Transform t = transform; (object)t != null; t = t.parentTransform) {
				if (!t.gameObject.activeInHierarchy && !isPrefab) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		// ---- messages ----

		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage (string methodName, object value, SendMessageOptions options) {
			if (!EngineHost.SendToObject(this, methodName, value, true) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- search ----

		public static GameObject Find (string name) {
			if (name.Contains("/")) {
				bool rooted = name.StartsWith("/");
				string path = name.TrimStart('/');
				foreach (GameObject root in EngineHost.Roots()) {
					if (!root.activeInHierarchy) continue;
					string first = path.Split('/')[0];
					if (root.name == first) {
						Transform t = path.Length > first.Length ? root.transform.Find(path.Substring(first.Length + 1)) : root.transform;
						if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
					if (rooted) continue;
				}
				foreach (GameObject go in EngineHost.AllObjects()) {
					if (rooted || !go.activeInHierarchy) continue;
					Transform t = go.transform.Find(path);
					if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.AllObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}
