// Stand-in for the vehicle physics kit's EVP.VehicleController: only the three tuning fields the
// game sets, worked on the car's Rigidbody in the fixed step (the IRDS classes do the driving):
// while the car stands on the ground, defaultGroundDrag slows it by that many m/s each second, and
// its forward speed (m/s) is capped at maxSpeedForward. defaultGroundGrip is held only: the IRDS
// wheels give the car its grip.
using UnityEngine;

namespace EVP {
	public class VehicleController : MonoBehaviour {
		public float maxSpeedForward;
		public float defaultGroundGrip;
		public float defaultGroundDrag;

		void FixedUpdate () {
			Rigidbody body = GetComponent<Rigidbody>();
			if (defaultGroundDrag > 0f && OnGround()) body.velocity -= body.velocity.normalized * Mathf.Min(body.velocity.magnitude, defaultGroundDrag * Time.fixedDeltaTime);
			float forward = Vector3.Dot(body.velocity, transform.forward);
			if (forward > maxSpeedForward) body.velocity -= transform.forward * (forward - maxSpeedForward);
		}

		// Something solid, not the car itself, within half a metre under the car's base.
		bool OnGround () {
			foreach (RaycastHit hit in Physics.RaycastAll(transform.position + transform.up * 0.5f, -transform.up, 1f)) {
				if (!hit.collider.isTrigger && hit.transform != transform) return true;
			}
			return false;
		}
	}
}
