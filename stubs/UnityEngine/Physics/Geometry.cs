// Stand-in for the engine's collision geometry (the part of its physics engine that finds what a ray,
// a swept sphere or another collider touches). Each live collider is a world-space shape: a round
// one (a segment and a radius: a sphere when the segment is a point, else a capsule) or an oriented
// box (a mesh collider is the box of its mesh's bounds). Rays that start inside a shape miss it.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	internal struct Shape {
		internal const int None = 0, Round = 1, Box = 2;
		internal int kind;
		internal Vector3 center;          // box centre, or the segment's middle
		internal Vector3 ax0, ax1, ax2;   // box axes (unit length)
		internal Vector3 ext;             // box half extents along its axes
		internal Vector3 p0, p1;          // round: the segment (equal ends for a sphere)
		internal float radius;            // round: the radius
		internal Vector3 min, max;        // world-space bounds

		internal static Shape MakeBox (Vector3 center, Quaternion rotation, Vector3 halfExtents) {
			Shape s = new Shape();
			s.kind = Box;
			s.center = center;
			s.ax0 = rotation * Vector3.right;
			s.ax1 = rotation * Vector3.up;
			s.ax2 = rotation * Vector3.forward;
			s.ext = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z));
			Vector3 r = Abs(s.ax0) * s.ext.x + Abs(s.ax1) * s.ext.y + Abs(s.ax2) * s.ext.z;
			s.min = center - r;
			s.max = center + r;
			return s;
		}

		internal static Shape MakeRound (Vector3 p0, Vector3 p1, float radius) {
			Shape s = new Shape();
			s.kind = Round;
			s.p0 = p0;
			s.p1 = p1;
			s.center = (p0 + p1) * 0.5f;
			s.radius = Math.Abs(radius);
			Vector3 r = new Vector3(s.radius, s.radius, s.radius);
			s.min = Vector3.Min(p0, p1) - r;
			s.max = Vector3.Max(p0, p1) + r;
			return s;
		}

		internal Vector3 Axis (int i) { return i == 0 ? ax0 : (i == 1 ? ax1 : ax2); }

		internal float Ext (int i) { return i == 0 ? ext.x : (i == 1 ? ext.y : ext.z); }

		internal static Vector3 Abs (Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	internal static class Geometry {
		const float Eps = 1e-7f;

		// ---- closest points ----

		internal static Vector3 ClosestOnBox (ref Shape b, Vector3 p) {
			Vector3 d = p - b.center;
			Vector3 q = b.center;
			for (int i = 0; i < 3; i++) {
				Vector3 a = b.Axis(i);
				float e = b.Ext(i);
				float t = Vector3.Dot(d, a);
				q += a * (t < -e ? -e : (t > e ? e : t));
			}
			return q;
		}

		internal static Vector3 ClosestOnSegment (Vector3 a, Vector3 b, Vector3 p) {
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			if (len < Eps) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		/// <summary>Closest points of two segments (a textbook clamped solution).</summary>
		internal static void ClosestSegments (Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2) {
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= Eps && e <= Eps) { s = 0f; t = 0f; }
			else if (a <= Eps) { s = 0f; t = Mathf.Clamp01(f / e); }
			else {
				float c = Vector3.Dot(d1, r);
				if (e <= Eps) { t = 0f; s = Mathf.Clamp01(-c / a); }
				else {
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom > Eps ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		/// <summary>The point of a segment nearest to a box (the distance is convex along the segment).</summary>
		internal static Vector3 SegmentPointNearBox (ref Shape b, Vector3 p0, Vector3 p1) {
			if ((p1 - p0).sqrMagnitude < Eps) return p0;
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 40; i++) {
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				Vector3 a = p0 + (p1 - p0) * m1, c = p0 + (p1 - p0) * m2;
				if ((a - ClosestOnBox(ref b, a)).sqrMagnitude <= (c - ClosestOnBox(ref b, c)).sqrMagnitude) hi = m2;
				else lo = m1;
			}
			return p0 + (p1 - p0) * ((lo + hi) * 0.5f);
		}

		/// <summary>Distance from a point to the shape's surface, 0 or less inside.</summary>
		internal static float Distance (ref Shape s, Vector3 p) {
			if (s.kind == Shape.Round) return (p - ClosestOnSegment(s.p0, s.p1, p)).magnitude - s.radius;
			return (p - ClosestOnBox(ref s, p)).magnitude;
		}

		// ---- rays (direction of unit length) ----

		internal static bool RayShape (ref Shape s, Vector3 o, Vector3 d, out float t, out Vector3 normal) {
			if (s.kind == Shape.Round) return RayCapsule(o, d, s.p0, s.p1, s.radius, out t, out normal);
			return RayBox(o, d, s.center, s.ax0, s.ax1, s.ax2, s.ext, out t, out normal);
		}

		static bool RaySphere (Vector3 o, Vector3 d, Vector3 c, float r, out float t) {
			t = 0f;
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d);
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0f || b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			if (t < 0f) t = 0f;
			return true;
		}

		internal static bool RayCapsule (Vector3 o, Vector3 d, Vector3 p0, Vector3 p1, float r, out float t, out Vector3 normal) {
			t = float.PositiveInfinity;
			normal = Vector3.zero;
			if ((o - ClosestOnSegment(p0, p1, o)).sqrMagnitude <= r * r) return false;
			float ts;
			if (RaySphere(o, d, p0, r, out ts) && ts < t) t = ts;
			if (RaySphere(o, d, p1, r, out ts) && ts < t) t = ts;
			Vector3 axis = p1 - p0;
			float len = axis.magnitude;
			if (len > Eps) {
				Vector3 u = axis / len;
				Vector3 m = o - p0;
				Vector3 dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
				float a = Vector3.Dot(dp, dp), b = Vector3.Dot(mp, dp), c = Vector3.Dot(mp, mp) - r * r;
				if (a > Eps) {
					float disc = b * b - a * c;
					if (disc >= 0f) {
						float tc = (-b - (float)Math.Sqrt(disc)) / a;
						if (tc >= 0f && tc < t) {
							float h = Vector3.Dot(m + d * tc, u);
							if (h >= 0f && h <= len) t = tc;
						}
					}
				}
			}
			if (float.IsInfinity(t)) return false;
			Vector3 hit = o + d * t;
			normal = (hit - ClosestOnSegment(p0, p1, hit)).normalized;
			return true;
		}

		internal static bool RayBox (Vector3 o, Vector3 d, Vector3 c, Vector3 a0, Vector3 a1, Vector3 a2, Vector3 ext, out float t, out Vector3 normal) {
			t = 0f;
			normal = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 lo = o - c;
			for (int i = 0; i < 3; i++) {
				Vector3 a = i == 0 ? a0 : (i == 1 ? a1 : a2);
				float e = i == 0 ? ext.x : (i == 1 ? ext.y : ext.z);
				float oi = Vector3.Dot(lo, a), di = Vector3.Dot(d, a);
				if (Math.Abs(di) < Eps) {
					if (oi < -e || oi > e) return false;
					continue;
				}
				float t1 = (-e - oi) / di, t2 = (e - oi) / di;
				Vector3 n = di > 0f ? -a : a;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) { tmin = t1; normal = n; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < 0f || float.IsInfinity(tmin)) return false;
			t = tmin;
			return true;
		}

		/// <summary>A sphere of that radius swept along the ray: the distance of first touch, the surface
		/// normal and the touched point of the shape. The caller checks a touch at the start.</summary>
		internal static bool SweepSphere (ref Shape s, Vector3 o, Vector3 d, float radius, out float t, out Vector3 normal, out Vector3 point) {
			point = Vector3.zero;
			if (s.kind == Shape.Round) {
				if (!RayCapsule(o, d, s.p0, s.p1, s.radius + radius, out t, out normal)) return false;
				Vector3 c = o + d * t;
				point = c - normal * radius;
				return true;
			}
			// The box grown by the radius: three boxes grown along one axis each, and the twelve edges as capsules.
			t = float.PositiveInfinity;
			normal = Vector3.zero;
			float ts;
			Vector3 n;
			for (int i = 0; i < 3; i++) {
				Vector3 e = s.ext;
				e[i] += radius;
				if (RayBox(o, d, s.center, s.ax0, s.ax1, s.ax2, e, out ts, out n) && ts < t) t = ts;
			}
			for (int i = 0; i < 3; i++) {
				int j = (i + 1) % 3, k = (i + 2) % 3;
				Vector3 half = s.Axis(i) * s.Ext(i);
				for (int sj = -1; sj <= 1; sj += 2) {
					for (int sk = -1; sk <= 1; sk += 2) {
						Vector3 mid = s.center + s.Axis(j) * (s.Ext(j) * sj) + s.Axis(k) * (s.Ext(k) * sk);
						if (RayCapsule(o, d, mid - half, mid + half, radius, out ts, out n) && ts < t) t = ts;
					}
				}
			}
			if (float.IsInfinity(t)) return false;
			Vector3 centre = o + d * t;
			point = ClosestOnBox(ref s, centre);
			normal = (centre - point).normalized;
			return true;
		}

		// ---- overlaps: normal n points from a towards b (the way to move b out of a) ----

		internal static bool Overlap (ref Shape a, ref Shape b, out Vector3 n, out float depth, List<Vector3> points) {
			points.Clear();
			if (a.kind == Shape.Round && b.kind == Shape.Round) return RoundRound(ref a, ref b, out n, out depth, points);
			if (a.kind == Shape.Box && b.kind == Shape.Box) return BoxBox(ref a, ref b, out n, out depth, points);
			if (a.kind == Shape.Box) return BoxRound(ref a, ref b, out n, out depth, points);
			bool hit = BoxRound(ref b, ref a, out n, out depth, points);
			n = -n;
			return hit;
		}

		static bool RoundRound (ref Shape a, ref Shape b, out Vector3 n, out float depth, List<Vector3> points) {
			Vector3 c1, c2;
			ClosestSegments(a.p0, a.p1, b.p0, b.p1, out c1, out c2);
			Vector3 diff = c2 - c1;
			float dist = diff.magnitude;
			depth = a.radius + b.radius - dist;
			n = Vector3.up;
			if (depth <= 0f) return false;
			if (dist > 1e-6f) n = diff / dist;
			else if ((b.center - a.center).sqrMagnitude > 1e-12f) n = (b.center - a.center).normalized;
			points.Add(c1 + n * (a.radius - depth * 0.5f));
			return true;
		}

		static bool BoxRound (ref Shape box, ref Shape r, out Vector3 n, out float depth, List<Vector3> points) {
			Vector3 p = SegmentPointNearBox(ref box, r.p0, r.p1);
			Vector3 q = ClosestOnBox(ref box, p);
			Vector3 diff = p - q;
			float dist = diff.magnitude;
			n = Vector3.up;
			if (dist > 1e-6f) {
				depth = r.radius - dist;
				if (depth <= 0f) return false;
				// Off an edge or a corner, the face p stands furthest out from gives the normal, so a
				// ball rolling over the seam of two boxes is not thrown by the next box's edge.
				float most = float.NegativeInfinity;
				for (int i = 0; i < 3; i++) {
					float u = Vector3.Dot(p - box.center, box.Axis(i)), beyond = Math.Abs(u) - box.Ext(i);
					if (beyond > most) { most = beyond; n = u < 0f ? -box.Axis(i) : box.Axis(i); }
				}
				points.Add(q);
				return true;
			}
			// The segment reaches inside the box: push it out along the box axis that needs the least.
			depth = float.PositiveInfinity;
			Vector3 l0 = r.p0 - box.center, l1 = r.p1 - box.center;
			for (int i = 0; i < 3; i++) {
				Vector3 a = box.Axis(i);
				float e = box.Ext(i);
				float u0 = Vector3.Dot(l0, a), u1 = Vector3.Dot(l1, a);
				float lo = Math.Min(u0, u1) - r.radius, hi = Math.Max(u0, u1) + r.radius;
				if (e - lo < depth) { depth = e - lo; n = a; }
				if (hi + e < depth) { depth = hi + e; n = -a; }
			}
			points.Add(p);
			return true;
		}

		static Vector3 Support (ref Shape b, Vector3 dir) {
			Vector3 p = b.center;
			for (int i = 0; i < 3; i++) {
				Vector3 a = b.Axis(i);
				p += a * (Vector3.Dot(a, dir) >= 0f ? b.Ext(i) : -b.Ext(i));
			}
			return p;
		}

		static bool InsideBox (ref Shape b, Vector3 p, float tolerance) {
			Vector3 d = p - b.center;
			for (int i = 0; i < 3; i++) if (Math.Abs(Vector3.Dot(d, b.Axis(i))) > b.Ext(i) + tolerance) return false;
			return true;
		}

		static void AddCorners (ref Shape from, ref Shape into, List<Vector3> points) {
			for (int c = 0; c < 8; c++) {
				Vector3 p = from.center + from.ax0 * ((c & 1) == 0 ? -from.ext.x : from.ext.x)
					+ from.ax1 * ((c & 2) == 0 ? -from.ext.y : from.ext.y) + from.ax2 * ((c & 4) == 0 ? -from.ext.z : from.ext.z);
				if (InsideBox(ref into, p, 1e-4f)) points.Add(p);
			}
		}

		/// <summary>Separating axis test of two oriented boxes: the axis of least overlap gives the normal;
		/// the contacts are the corners of each box inside the other (or the middle of the deepest corners).</summary>
		static bool BoxBox (ref Shape a, ref Shape b, out Vector3 n, out float depth, List<Vector3> points) {
			n = Vector3.up;
			depth = float.PositiveInfinity;
			Vector3 T = b.center - a.center;
			for (int k = 0; k < 15; k++) {
				Vector3 L;
				bool face = k < 6;
				if (k < 3) L = a.Axis(k);
				else if (k < 6) L = b.Axis(k - 3);
				else {
					L = Vector3.Cross(a.Axis((k - 6) / 3), b.Axis((k - 6) % 3));
					float len = L.magnitude;
					if (len < 1e-4f) continue;
					L /= len;
				}
				float ra = a.ext.x * Math.Abs(Vector3.Dot(a.ax0, L)) + a.ext.y * Math.Abs(Vector3.Dot(a.ax1, L)) + a.ext.z * Math.Abs(Vector3.Dot(a.ax2, L));
				float rb = b.ext.x * Math.Abs(Vector3.Dot(b.ax0, L)) + b.ext.y * Math.Abs(Vector3.Dot(b.ax1, L)) + b.ext.z * Math.Abs(Vector3.Dot(b.ax2, L));
				float dist = Vector3.Dot(T, L);
				float overlap = ra + rb - Math.Abs(dist);
				if (overlap <= 0f) return false;
				// Edge axes must be clearly better, so resting faces keep a face normal.
				if (face ? overlap < depth : overlap < depth * 0.95f - 1e-3f) {
					depth = overlap;
					n = dist < 0f ? -L : L;
				}
			}
			AddCorners(ref b, ref a, points);
			AddCorners(ref a, ref b, points);
			if (points.Count == 0) points.Add((Support(ref a, n) + Support(ref b, -n)) * 0.5f);
			return true;
		}
	}
}
