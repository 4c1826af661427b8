/*
 * Gives the camera a cull distance for one layer only; every other layer keeps 0, which Unity
 * treats as the far clip plane.
 */
using UnityEngine;

public class LayerCulling : MonoBehaviour {

	public int layer1Index;
	public int layer1Distance;
	
	void Start () {
		var distances =  new float[32];
		distances[layer1Index] = layer1Distance;

		GetComponent<Camera>().layerCullDistances  = distances;
	}
}
