// Stand-in for the engine's Rigidbody: a body integrated in the fixed step (Physics.Step) from
// gravity, the forces and torques added since the last step (torques through the world inertia
// tensor), drag and constraints; then its transform is moved. The centre of mass and the inertia
// tensor come from the colliders attached to it (each taken as its box, mass spread by volume)
// unless set. Velocity and the forces added are runtime state, not copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints {
		None = 0,
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public sealed class Rigidbody : Component {
		float bodyMass = 1f;
		float linearDrag;
		float angularDamping = 0.05f;
		bool gravity = true;
		bool kinematic;
		RigidbodyConstraints frozen;

		[NonSerialized] internal Vector3 vel;
		[NonSerialized] internal Vector3 angVel;
		[NonSerialized] Vector3 force, torque;
		[NonSerialized] bool rotatePending;
		[NonSerialized] Quaternion rotateTarget;
		[NonSerialized] float maxAngular = 7f;
		// Set by scripts (not kept by copies, as in the engine); else computed from the colliders.
		[NonSerialized] bool comSet, tensorSet, tensorRotSet;
		[NonSerialized] Vector3 comValue, tensorValue;
		[NonSerialized] Quaternion tensorRotValue = Quaternion.identity;
		[NonSerialized] int computedStep = -1;
		[NonSerialized] float computedMass;
		[NonSerialized] Vector3 computedCom, computedTensor = Vector3.one;
		[NonSerialized] Quaternion computedTensorRot = Quaternion.identity;

		public Rigidbody () { Physics.bodies.Add(this); }

		public float mass { get { return bodyMass; } set { bodyMass = Math.Max(value, 1e-7f); } }
		public float drag { get { return linearDrag; } set { linearDrag = Math.Max(value, 0f); } }
		public float angularDrag { get { return angularDamping; } set { angularDamping = Math.Max(value, 0f); } }
		public bool useGravity { get { return gravity; } set { gravity = value; } }
		public bool isKinematic { get { return kinematic; } set { kinematic = value; } }
		public RigidbodyConstraints constraints { get { return frozen; } set { frozen = value; } }
		public float maxAngularVelocity { get { return maxAngular; } set { maxAngular = Math.Max(value, 0f); } }

		public Vector3 velocity { get { return vel; } set { vel = value; } }

		/// <summary>In radians per second, world space.</summary>
		public Vector3 angularVelocity { get { return angVel; } set { angVel = value; } }

		public Quaternion rotation {
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>Relative to the transform's position and rotation (not its scale).</summary>
		public Vector3 centerOfMass {
			get { if (comSet) return comValue; Compute(); return computedCom; }
			set { comValue = value; comSet = true; }
		}

		public Vector3 worldCenterOfMass {
			get { Transform t = transform; return t.position + t.rotation * centerOfMass; }
		}

		/// <summary>The principal moments, about the axes given by inertiaTensorRotation.</summary>
		public Vector3 inertiaTensor {
			get { if (tensorSet) return tensorValue; Compute(); return computedTensor; }
			set { tensorValue = value; tensorSet = true; }
		}

		public Quaternion inertiaTensorRotation {
			get { if (tensorRotSet) return tensorRotValue; Compute(); return computedTensorRot; }
			set { tensorRotValue = value; tensorRotSet = true; }
		}

		// ---- forces: gathered as forces and torques, applied in the next step ----

		public void AddForce (Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce (Vector3 force, ForceMode mode) { this.force += AsForce(force, mode); }

		/// <summary>The force that gives the same change of velocity over one fixed step.</summary>
		Vector3 AsForce (Vector3 force, ForceMode mode) {
			switch (mode) {
				case ForceMode.Acceleration: return force * bodyMass;
				case ForceMode.Impulse: return force / Time.fixedDeltaTime;
				case ForceMode.VelocityChange: return force * (bodyMass / Time.fixedDeltaTime);
				default: return force;
			}
		}

		public void AddTorque (Vector3 torque) { AddTorque(torque, ForceMode.Force); }

		/// <summary>Acceleration and VelocityChange ignore the inertia tensor, as they ignore mass.</summary>
		public void AddTorque (Vector3 torque, ForceMode mode) {
			float dt = Time.fixedDeltaTime;
			switch (mode) {
				case ForceMode.Acceleration: this.torque += WorldInertia(torque, false); break;
				case ForceMode.Impulse: this.torque += torque / dt; break;
				case ForceMode.VelocityChange: this.torque += WorldInertia(torque, false) / dt; break;
				default: this.torque += torque; break;
			}
		}

		public void AddRelativeTorque (Vector3 torque) { AddTorque(transform.TransformDirection(torque), ForceMode.Force); }

		public void AddForceAtPosition (Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }

		public void AddForceAtPosition (Vector3 force, Vector3 position, ForceMode mode) {
			Vector3 f = AsForce(force, mode);
			this.force += f;
			torque += Vector3.Cross(position - worldCenterOfMass, f);
		}

		// ---- velocities of points ----

		public Vector3 GetPointVelocity (Vector3 worldPoint) {
			return vel + Vector3.Cross(angVel, worldPoint - worldCenterOfMass);
		}

		// ---- moves, done in the next step ----

		public void MoveRotation (Quaternion rot) { rotateTarget = rot; rotatePending = true; }

		// ---- the step ----

		internal bool live { get { return !destroyed && (object)owner != null && owner.activeInHierarchy; } }

		/// <summary>Multiplies by the world inertia tensor (inverse: divides by it).</summary>
		Vector3 WorldInertia (Vector3 v, bool inverse) {
			Quaternion q = transform.rotation * inertiaTensorRotation;
			Vector3 local = Quaternion.Inverse(q) * v;
			Vector3 I = inertiaTensor;
			if (inverse) local = new Vector3(Div(local.x, I.x), Div(local.y, I.y), Div(local.z, I.z));
			else local = new Vector3(local.x * I.x, local.y * I.y, local.z * I.z);
			return q * local;
		}

		static float Div (float a, float b) { return b > 1e-12f ? a / b : 0f; }

		internal Vector3 Constrain (Vector3 v, bool angular) {
			int shift = angular ? 4 : 1;
			int f = (int)frozen >> shift;
			if ((f & 1) != 0) v.x = 0f;
			if ((f & 2) != 0) v.y = 0f;
			if ((f & 4) != 0) v.z = 0f;
			return v;
		}

		internal void Integrate (float dt) {
			Transform t = transform;
			if (rotatePending) t.rotation = rotateTarget;
			rotatePending = false;
			if (kinematic) {
				force = torque = Vector3.zero;
				return;
			}
			Vector3 v = vel, w = angVel;
			if (gravity) v += Physics.gravity * dt;
			v += force * (dt / bodyMass);
			w += WorldInertia(torque, true) * dt;
			force = torque = Vector3.zero;
			v *= 1f / (1f + linearDrag * dt);
			w *= 1f / (1f + angularDamping * dt);
			v = Constrain(v, false);
			w = Constrain(w, true);
			float speed = w.magnitude;
			if (speed > maxAngular) {
				w *= maxAngular / speed;
				speed = maxAngular;
			}
			vel = v;
			angVel = w;
			Vector3 com = centerOfMass;
			Quaternion rot = t.rotation;
			Vector3 worldCom = t.position + rot * com + v * dt;
			if (speed * dt > 1e-9f) {
				rot = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * rot;
				rot = Quaternion.Normalize(rot);
				t.rotation = rot;
			}
			t.position = worldCom - rot * com;
		}

		// ---- mass properties from the attached colliders ----

		void Compute () {
			if (computedStep == Physics.stepCount && computedMass == bodyMass) return;
			computedStep = Physics.stepCount;
			computedMass = bodyMass;
			List<Shape> boxes = new List<Shape>();
			Collect(transform, boxes, true);
			Transform t = transform;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 origin = t.position;
			float total = 0f;
			Vector3 com = Vector3.zero;
			float[] vols = new float[boxes.Count];
			for (int i = 0; i < boxes.Count; i++) {
				Shape b = boxes[i];
				vols[i] = 8f * b.ext.x * b.ext.y * b.ext.z + 1e-9f;
				total += vols[i];
				com += (inv * (b.center - origin)) * vols[i];
			}
			if (boxes.Count == 0) {
				computedCom = Vector3.zero;
				computedTensor = Vector3.one * (bodyMass / 6f);
				computedTensorRot = Quaternion.identity;
				return;
			}
			com /= total;
			computedCom = com;
			// The tensor about the centre of mass in the body's frame, each box by the parallel axis rule.
			float[,] I = new float[3, 3];
			for (int i = 0; i < boxes.Count; i++) {
				Shape b = boxes[i];
				float m = bodyMass * vols[i] / total;
				Vector3 e = b.ext;
				Vector3 own = new Vector3(m / 3f * (e.y * e.y + e.z * e.z), m / 3f * (e.x * e.x + e.z * e.z), m / 3f * (e.x * e.x + e.y * e.y));
				Vector3[] ax = { inv * b.ax0, inv * b.ax1, inv * b.ax2 };
				Vector3 d = inv * (b.center - origin) - com;
				for (int r = 0; r < 3; r++) {
					for (int c = 0; c < 3; c++) {
						float sum = 0f;
						for (int k = 0; k < 3; k++) sum += ax[k][r] * own[k] * ax[k][c];
						sum += m * ((r == c ? d.sqrMagnitude : 0f) - d[r] * d[c]);
						I[r, c] += sum;
					}
				}
			}
			Vector3 moments;
			Quaternion axes;
			PrincipalAxes(I, out moments, out axes);
			computedTensor = moments;
			computedTensorRot = axes;
		}

		static void Collect (Transform t, List<Shape> boxes, bool first) {
			if (!first && t.gameObject.GetComponent(typeof(Rigidbody)) != null) return;
			foreach (Component c in t.gameObject.components) {
				Collider col = c as Collider;
				Shape s;
				if ((object)col == null || col.destroyed || !col.enabled || col.isTrigger || !col.WorldShape(out s)) continue;
				if (s.kind == Shape.Round) {
					// Its box: along the segment and the radius across.
					Vector3 along = s.p1 - s.p0;
					float len = along.magnitude;
					Quaternion rot = len > 1e-6f ? Quaternion.FromToRotation(Vector3.up, along / len) : Quaternion.identity;
					s = Shape.MakeBox(s.center, rot, new Vector3(s.radius, len * 0.5f + s.radius, s.radius));
				}
				boxes.Add(s);
			}
			foreach (Transform child in t.children) Collect(child, boxes, false);
		}

		/// <summary>Eigenvalues and eigenvectors of a symmetric 3x3 matrix (cyclic Jacobi rotations).</summary>
		static void PrincipalAxes (float[,] a, out Vector3 values, out Quaternion rotation) {
			double[,] m = new double[3, 3], v = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
			for (int r = 0; r < 3; r++) for (int c = 0; c < 3; c++) m[r, c] = 0.5 * (a[r, c] + a[c, r]);
			for (int sweep = 0; sweep < 50; sweep++) {
				double off = Math.Abs(m[0, 1]) + Math.Abs(m[0, 2]) + Math.Abs(m[1, 2]);
				double scale = Math.Abs(m[0, 0]) + Math.Abs(m[1, 1]) + Math.Abs(m[2, 2]);
				if (off <= 1e-12 * (scale + 1e-30)) break;
				for (int p = 0; p < 2; p++) {
					for (int q = p + 1; q < 3; q++) {
						if (Math.Abs(m[p, q]) < 1e-30) continue;
						double theta = (m[q, q] - m[p, p]) / (2 * m[p, q]);
						double tn = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
						double c = 1 / Math.Sqrt(tn * tn + 1), s = tn * c;
						for (int k = 0; k < 3; k++) {
							double mkp = m[k, p], mkq = m[k, q];
							m[k, p] = c * mkp - s * mkq;
							m[k, q] = s * mkp + c * mkq;
						}
						for (int k = 0; k < 3; k++) {
							double mpk = m[p, k], mqk = m[q, k];
							m[p, k] = c * mpk - s * mqk;
							m[q, k] = s * mpk + c * mqk;
						}
						for (int k = 0; k < 3; k++) {
							double vkp = v[k, p], vkq = v[k, q];
							v[k, p] = c * vkp - s * vkq;
							v[k, q] = s * vkp + c * vkq;
						}
					}
				}
			}
			values = new Vector3((float)m[0, 0], (float)m[1, 1], (float)m[2, 2]);
			Vector3 y = new Vector3((float)v[0, 1], (float)v[1, 1], (float)v[2, 1]);
			Vector3 z = new Vector3((float)v[0, 2], (float)v[1, 2], (float)v[2, 2]);
			// Columns y and z fix the rotation; x follows as y cross z (a proper rotation).
			rotation = Quaternion.LookRotation(z, y);
		}
	}
}
