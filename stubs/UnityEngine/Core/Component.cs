// Stand-in for the engine's Component and Behaviour: what every component shares (its GameObject,
// Transform, tag, lookups and messages through its GameObject) and the enabled flag of behaviours,
// whose change runs OnEnable or OnDisable while the object is active.
using System;

namespace UnityEngine {

	public class Component : Object {
		internal GameObject owner;
		internal bool awoken;
		internal bool enableCalled;

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return (object)owner == null ? null : owner.transform; } }

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag (string tag) { return owner.CompareTag(tag); }

		public Component GetComponent (Type type) { return owner.GetComponent(type); }
		public T GetComponent<T> () { return owner.GetComponent<T>(); }
		public Component[] GetComponents (Type type) { return owner.GetComponents(type); }
		public T[] GetComponents<T> () { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T> () { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T> (bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T> () { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T> () { return owner.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		internal bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (!destroyed && (object)owner != null && owner.activeInHierarchy) EngineHost.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledFlag && !destroyed && owner.activeInHierarchy; } }
	}
}
