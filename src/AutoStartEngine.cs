/*
 * Sets the drivetrain's startEngine flag once, when the component starts.
 */
using UnityEngine;

public class AutoStartEngine : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<IRDSDrivetrain>().startEngine = true;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
