/*
 * Switches every listed renderer to the material at one tier index and turns the spotlight on only
 * for tier 2. Each entry's materials array must have an element at the chosen index, or the switch
 * stops partway.
 */
using System;
using UnityEngine;

public class CarSkinMaterial : MonoBehaviour {

    [Serializable]
    public class GameObjectMaterial
    {
        public GameObject gameObject;
        public Material[] materials;
        // 0 - default, 1 - max upgrade, 2 - super max
        public void setMaterial(int index)
        {
            gameObject.GetComponent<Renderer>().material = materials[index];
        }
    }
    public GameObjectMaterial[] objects;
    public GameObject spotLight;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void setMaterial(int index)
    {
        foreach (GameObjectMaterial gm in objects)
        {
            gm.setMaterial(index);
        }
        spotLight.SetActive(index == 2);
    }
}
