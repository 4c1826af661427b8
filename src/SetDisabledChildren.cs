/*
 * In Awake, calls SetActive(false) on the assigned childrenGameObjects array.
 */
using UnityEngine;

public class SetDisabledChildren : MonoBehaviour {
	
	public GameObject[] childrenGameObjects;
	
	void Awake() {
		childrenGameObjects.SetActive(false);
	}
}
