/*
 * Mirrors this component's enabled state onto gObjects: enabling sets them to enableGameObjects,
 * and disabling sets them to the opposite.
 */
using UnityEngine;

public class EnableGameObjects : MonoBehaviour {
	public GameObject[] gObjects;
	public bool enableGameObjects = true;

	protected void Awake(){
		// Awake also covers the case where the component starts disabled, because OnEnable does
		// not run then.
		if(enabled){
			Utils.SetActive(gObjects, enableGameObjects);
		}
		else {
			Utils.SetActive(gObjects, !enableGameObjects);
		}
	}

	protected void OnEnable(){
		Utils.SetActive(gObjects, enableGameObjects);
	}

	protected void OnDisable(){
		Utils.SetActive(gObjects, !enableGameObjects);
	}


}
