/*
 * Shows only the car skin at the saved currentCar index and records it as currentSkin; the index
 * must lie within cars.
 */
using UnityEngine;

public class CarSkinContainer : MonoBehaviour {
    public CarSkinElement[] cars;
    internal CarSkinElement currentSkin;

	// Use this for initialization
	void Awake () {
	    // Set in Awake so currentSkin is ready before other components' Start.
	    currentSkin = cars[DataManager.Instance.persistentObject.currentCar];
	    for (int i = 0; i < cars.Length; i++)
	    {
	        if (i == DataManager.Instance.persistentObject.currentCar)
	        {
	            cars[i].gameObject.SetActive(true);
	        }
	        else
	        {
	            cars[i].gameObject.SetActive(false);
	        }
	    }
	}

    void Start()
    {
       
    }
}
