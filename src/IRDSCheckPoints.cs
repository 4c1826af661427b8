/*
 * Holds one checkpoint's number, collider, model, waypoint index and extra time, which defaults to
 * 25.
 */
using UnityEngine;

public class IRDSCheckPoints : MonoBehaviour {

	public int myCheckPointNumber;
	public BoxCollider thisCollider;
	public GameObject checkPointModel;
	public int myCheckPointWaypoint;
	public float checkPointExtraTime = 25;


}
