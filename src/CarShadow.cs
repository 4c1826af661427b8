/*
 * Keeps this object level each frame, following only its parent's yaw.
 */
using UnityEngine;

public class CarShadow : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.rotation = Quaternion.Euler(new Vector3(0, transform.parent.rotation.eulerAngles.y, 0));
	}
}
