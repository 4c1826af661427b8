/*
 * Picks one material from the array at random for this renderer.
 */
using UnityEngine;

public class RandomTexture : MonoBehaviour {
	

	public Material[] materials;

	// Use this for initialization
	void Start () {
		GetComponent<Renderer> ().material = materials [Random.Range(0,materials.Length)];
	}
	
}
