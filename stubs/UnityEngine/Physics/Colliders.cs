// Stand-in for the engine's colliders and physic materials (frictions combined by frictionCombine): Collider (enabled, isTrigger, the
// attached Rigidbody on the object or a parent, world bounds, shared material), BoxCollider, SphereCollider,
// CapsuleCollider, MeshCollider (its mesh's bounds as a box) and WheelCollider (no shape of its own:
// it is found by type, and touches and blocks nothing). Each shape follows its transform's position,
// rotation and lossy scale.
using System;

namespace UnityEngine {

	/// <summary>How two touching materials' frictions combine; when they differ, the later one here wins.</summary>
	public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

	public class PhysicMaterial : Object {
		public PhysicMaterial () { dynamicFriction = 0.6f; staticFriction = 0.6f; }
		public PhysicMaterial (string name) : this() { this.name = name; }

		public float dynamicFriction { get; set; }
		public float staticFriction { get; set; }
		public float bounciness { get; set; }
		public PhysicMaterialCombine frictionCombine { get; set; }
	}

	public class Collider : Component {
		bool colliderEnabled = true;
		bool trigger;
		PhysicMaterial shared;

		public Collider () { Physics.colliders.Add(this); }

		public bool enabled { get { return colliderEnabled; } set { colliderEnabled = value; } }

		public bool isTrigger { get { return trigger; } set { trigger = value; } }

		public PhysicMaterial sharedMaterial { get { return shared; } set { shared = value; } }

		/// <summary>The Rigidbody on this object or the nearest parent holding one.</summary>
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; (object)t != null; t = t.parentTransform) {
					foreach (Component c in t.gameObject.components) {
						Rigidbody rb = c as Rigidbody;
						if ((object)rb != null && !rb.destroyed) return rb;
					}
				}
				return null;
			}
		}

		/// <summary>World-space bounds; empty while the collider is disabled or its object inactive.</summary>
		public Bounds bounds {
			get {
				Shape s;
				if (!live) return new Bounds(Vector3.zero, Vector3.zero);
				if (!WorldShape(out s)) return new Bounds(transform.position, Vector3.zero);
				Bounds b = new Bounds();
				b.SetMinMax(s.min, s.max);
				return b;
			}
		}

		internal bool live { get { return !destroyed && colliderEnabled && (object)owner != null && owner.activeInHierarchy; } }

		// The world shape is kept until a transform changes anywhere, or this collider's own shape.
		[NonSerialized] Shape cachedShape;
		[NonSerialized] bool cachedHasShape;
		[NonSerialized] internal int shapeStamp = -1;

		internal bool WorldShape (out Shape s) {
			if (shapeStamp != Transform.changeStamp) {
				cachedHasShape = GetShape(out cachedShape);
				shapeStamp = Transform.changeStamp;
			}
			s = cachedShape;
			return cachedHasShape;
		}

		/// <summary>The world-space shape; false for colliders without one.</summary>
		internal virtual bool GetShape (out Shape s) {
			s = new Shape();
			return false;
		}

		internal float Bounciness { get { return shared == null ? 0f : shared.bounciness; } }

		internal float Friction { get { return shared == null ? 0.6f : shared.dynamicFriction; } }

		internal PhysicMaterialCombine FrictionCombine { get { return shared == null ? PhysicMaterialCombine.Average : shared.frictionCombine; } }

		internal static float MaxAbs (float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }
	}

	public class BoxCollider : Collider {
		Vector3 boxCenter = Vector3.zero;
		Vector3 boxSize = Vector3.one;

		public Vector3 center { get { return boxCenter; } set { boxCenter = value; shapeStamp = -1; } }
		public Vector3 size { get { return boxSize; } set { boxSize = value; shapeStamp = -1; } }

		internal override bool GetShape (out Shape s) {
			Transform t = transform;
			s = Shape.MakeBox(t.TransformPoint(boxCenter), t.rotation, Vector3.Scale(boxSize, t.lossyScale) * 0.5f);
			return true;
		}
	}

	public class SphereCollider : Collider {
		Vector3 sphereCenter = Vector3.zero;
		float sphereRadius = 0.5f;

		public float radius { get { return sphereRadius; } set { sphereRadius = value; shapeStamp = -1; } }

		internal override bool GetShape (out Shape s) {
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Vector3 c = t.TransformPoint(sphereCenter);
			s = Shape.MakeRound(c, c, sphereRadius * MaxAbs(scale.x, MaxAbs(scale.y, scale.z)));
			return true;
		}
	}

	public class CapsuleCollider : Collider {
		Vector3 capsuleCenter = Vector3.zero;
		float capsuleRadius = 0.5f;
		float capsuleHeight = 2f;
		int capsuleDirection = 1;

		internal override bool GetShape (out Shape s) {
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			int dir = Mathf.Clamp(capsuleDirection, 0, 2);
			Vector3 axis = dir == 0 ? Vector3.right : (dir == 1 ? Vector3.up : Vector3.forward);
			float r = capsuleRadius * MaxAbs(scale[(dir + 1) % 3], scale[(dir + 2) % 3]);
			float half = Math.Max(capsuleHeight * Math.Abs(scale[dir]) * 0.5f - r, 0f);
			Vector3 c = t.TransformPoint(capsuleCenter);
			Vector3 w = t.rotation * axis * half;
			s = Shape.MakeRound(c - w, c + w, r);
			return true;
		}
	}

	/// <summary>Collides and is hit as the box of its mesh's bounds.</summary>
	public class MeshCollider : Collider {
		Mesh mesh;

		public Mesh sharedMesh { get { return mesh; } set { mesh = value; shapeStamp = -1; } }

		internal override bool GetShape (out Shape s) {
			if (mesh == null) {
				s = new Shape();
				return false;
			}
			Transform t = transform;
			Bounds b = mesh.bounds;
			s = Shape.MakeBox(t.TransformPoint(b.center), t.rotation, Vector3.Scale(b.size, t.lossyScale) * 0.5f);
			return true;
		}
	}

	public class WheelCollider : Collider { }
}
