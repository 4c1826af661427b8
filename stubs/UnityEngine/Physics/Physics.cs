// Stand-in for the engine's Physics: gravity, the ray and swept-sphere queries (Raycast,
// RaycastAll, Linecast, SphereCastAll) against the live colliders (enabled, on an active object of
// the scene) of the layers in the mask, triggers included as the engine does by default; and the
// fixed step the player loop runs after FixedUpdate: bodies are integrated (Rigidbody.cs), then
// touching colliders are pushed apart and told (Contacts.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public static partial class Physics {
		public const int DefaultRaycastLayers = -5;

		static Vector3 gravityValue = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity { get { return gravityValue; } set { gravityValue = value; } }

		// Every collider and body made (prefabs too; the destroyed are dropped each step).
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static int stepCount;

		// ---- queries ----

		public static RaycastHit[] RaycastAll (Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return CastAll(origin, direction, 0f, maxDistance, layerMask);
		}

		public static bool Linecast (Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) {
			Vector3 d = end - start;
			return Cast(start, d, 0f, d.magnitude, layerMask, null, out hitInfo);
		}

		/// <summary>Colliders the sphere touches at the start are hit at distance 0, with the point zero
		/// and the normal against the sweep, as the engine documents.</summary>
		public static RaycastHit[] SphereCastAll (Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return CastAll(origin, direction, Math.Max(radius, 0f), maxDistance, layerMask);
		}

		static RaycastHit[] CastAll (Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask) {
			List<RaycastHit> all = new List<RaycastHit>();
			RaycastHit nearest;
			Cast(origin, direction, radius, maxDistance, layerMask, all, out nearest);
			return all.ToArray();
		}

		/// <summary>A ray (radius 0) or a swept sphere: the nearest hit, and every hit into the list if given.</summary>
		static bool Cast (Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, List<RaycastHit> all, out RaycastHit nearest) {
			nearest = new RaycastHit();
			float len = direction.magnitude;
			if (!(len > 1e-12f) || !(maxDistance >= 0f)) return false;
			Vector3 d = direction / len;
			bool any = false;
			float best = float.PositiveInfinity;
			for (int i = 0; i < colliders.Count; i++) {
				Collider c = colliders[i];
				if (!c.live || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
				Shape s;
				if (!c.WorldShape(out s)) continue;
				if (!RayNearBounds(ref s, origin, d, radius, maxDistance)) continue;
				float t;
				Vector3 n, p;
				if (radius > 0f) {
					if (Geometry.Distance(ref s, origin) <= radius) {
						t = 0f;
						n = -d;
						p = Vector3.zero;
					} else if (!Geometry.SweepSphere(ref s, origin, d, radius, out t, out n, out p)) continue;
				} else {
					if (!Geometry.RayShape(ref s, origin, d, out t, out n)) continue;
					p = origin + d * t;
				}
				if (t > maxDistance) continue;
				RaycastHit hit = new RaycastHit(c, p, n, t);
				if (all != null) all.Add(hit);
				if (t < best) {
					best = t;
					nearest = hit;
					any = true;
				}
			}
			return any;
		}

		/// <summary>Whether the ray, within its length, passes the shape's bounds grown by the radius.</summary>
		static bool RayNearBounds (ref Shape s, Vector3 o, Vector3 d, float radius, float maxDistance) {
			float tmin = 0f, tmax = maxDistance;
			for (int i = 0; i < 3; i++) {
				float lo = s.min[i] - radius, hi = s.max[i] + radius, oi = o[i], di = d[i];
				if (Math.Abs(di) < 1e-12f) {
					if (oi < lo || oi > hi) return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			return true;
		}

		// ---- the fixed step ----

		/// <summary>Called by the player loop once per fixed step, after FixedUpdate.</summary>
		internal static void Step (float dt) {
			stepCount++;
			bodies.RemoveAll(b => b.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			foreach (Rigidbody rb in bodies.ToArray()) if (rb.live) rb.Integrate(dt);
			Contacts();
		}
	}
}
