// Stand-in for the engine's query and contact results: RaycastHit (what a ray or a swept sphere
// hit), ContactPoint and Collision (what OnCollisionEnter/Stay/Exit receive). The contact normal
// points from the other collider towards this one; relativeVelocity is the other body's velocity
// minus this one's, before the contact is resolved.
namespace UnityEngine {

	public struct RaycastHit {
		Collider hitCollider;

		internal RaycastHit (Collider collider, Vector3 point, Vector3 normal, float distance) : this() {
			hitCollider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
		}

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return hitCollider; } }
		public Rigidbody rigidbody { get { return hitCollider == null ? null : hitCollider.attachedRigidbody; } }

		/// <summary>The Transform of the Rigidbody hit, else of the collider.</summary>
		public Transform transform {
			get {
				if (hitCollider == null) return null;
				Rigidbody rb = hitCollider.attachedRigidbody;
				return rb != null ? rb.transform : hitCollider.transform;
			}
		}
	}

	public struct ContactPoint {
		Vector3 contactPoint, contactNormal;
		Collider self, other;

		internal ContactPoint (Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider) {
			contactPoint = point;
			contactNormal = normal;
			self = thisCollider;
			other = otherCollider;
		}

		public Vector3 point { get { return contactPoint; } }
		public Vector3 normal { get { return contactNormal; } }
		public Collider thisCollider { get { return self; } }
		public Collider otherCollider { get { return other; } }
	}

	public class Collision {
		readonly Collider otherCollider;
		readonly Vector3 velocity;
		readonly ContactPoint[] points;

		internal Collision (Collider other, Vector3 relativeVelocity, ContactPoint[] contacts) {
			otherCollider = other;
			velocity = relativeVelocity;
			points = contacts;
		}

		public Rigidbody rigidbody { get { return otherCollider == null ? null : otherCollider.attachedRigidbody; } }

		public Vector3 relativeVelocity { get { return velocity; } }
		public ContactPoint[] contacts { get { return points; } }
	}
}
