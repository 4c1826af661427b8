/*
 * Each frame, scales the brightness of every child lens flare by the distance to the main camera
 * and, optionally, by the angle between this object's forward direction and the camera's.
 */
using UnityEngine;

public class DimFlares : MonoBehaviour {

    public float strength = 1.0f;
	public bool compareCameraAngle = false;
	float distance, distanceFactor;
	LensFlare[] flares;
	// Use this for initialization
	void Start () {
		flares = GetComponentsInChildren<LensFlare>();
	}
	
	// Update is called once per frame
	void Update () {
		distance = Mathf.Clamp(Vector3.Distance(Camera.main.transform.position,transform.position), 1, 300);
		// The distance is clamped to 1..300, so distanceFactor ranges from 3.5*strength down to about
		// 0.0117*strength; with strength 1 at distance 10, distanceFactor is 0.35.
		distanceFactor = 7.0f * strength / (2.0f * distance);
		float angleFactor = 1;
		if(compareCameraAngle){
			// Angles of 120 degrees or less give 0, 150 degrees gives 0.5, and 180 degrees gives
			// 1.
			angleFactor = (Vector3.Angle(transform.forward,Camera.main.transform.forward)-120)/60;
			if(angleFactor<0) angleFactor = 0;
		}
		else{
			angleFactor = 1;
		}

		for(int i=0;i<flares.Length;i++){
			flares[i].brightness = strength*distanceFactor*angleFactor;
		}
	}
}
