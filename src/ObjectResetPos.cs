/*
 * Restores the local position and rotation recorded in Awake whenever the object is enabled or
 * reset is called, and zeroes the velocities of any Rigidbody.
 */
using UnityEngine;

public class ObjectResetPos : MonoBehaviour {
    private Vector3 originalPosition;
    private Quaternion originalRotation;

    void Awake () {
        // Captured only once, so later movement never changes the point that reset returns to.
        originalPosition = transform.localPosition;
        originalRotation = transform.localRotation;
    }

	void OnEnable () {
		reset();
	}
	
    public void reset () {
        transform.localPosition = originalPosition;
        transform.localRotation = originalRotation;
        if (GetComponent<Rigidbody>()){
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
    }
}
