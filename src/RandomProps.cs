/*
 * Each time the object is enabled, activates one random skin, swaps in a random mesh if a
 * MeshFilter is present, and optionally sets a random Y rotation.
 */
using UnityEngine;

public class RandomProps : MonoBehaviour {
	public GameObject[] skins;
	public Mesh[] meshes; 
	public bool randomRotationY=true;
	// Use this for initialization
	void OnEnable () {
		if(skins!=null && skins.Length>0){
			// The integer form of Random.Range excludes its maximum, so idx is always a valid skin
			// index.
			int idx = UnityEngine.Random.Range(0,skins.Length);
			for(int i=0;i<skins.Length;i++)
			{
				skins[i].SetActive(i==idx);
			}
		}
		
		if(meshes!=null && meshes.Length>0 && gameObject.GetComponent<MeshFilter>()!=null){
			gameObject.GetComponent<MeshFilter>().mesh=meshes[UnityEngine.Random.Range(0,meshes.Length)];
		}
		
		// The integer range gives whole degrees from 0 to 358.
		if(randomRotationY)
			Utils.setEulerY(transform,UnityEngine.Random.Range(0,359));
		
		
		
	}
}
