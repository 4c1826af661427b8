/*
 * The garage's showroom: one car object per car (each with an UpgradeLevel holding a model per
 * upgrade level), indexed like the saved currentCar, and the upgrade level shown, which is the
 * saved upgrade level of the current car. Opening the garage makes the saved car the one raced
 * (IRDSLevelLoadVariables.selectedCar) and shows only that car, with only the model of its
 * upgrade level.
 */
using UnityEngine;

public class Garage : CustomUnitySingleton<Garage> {

	public GameObject[] carsArray;

	public int currentUpgrade {
		get { return DataManager.Instance.persistentObject.globalUpgradeLevel[DataManager.Instance.persistentObject.currentCar]; }
	}

	void OnEnable () {
		int car = DataManager.Instance.persistentObject.currentCar;
		CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.selectedCar = "Car" + car + "Level0";
		for (int i = 0; i < carsArray.Length; i++) {
			carsArray[i].SetActive(i == car);
		}
		GameObject[] models = carsArray[car].GetComponent<UpgradeLevel>().upgradeLevels;
		for (int i = 0; i < models.Length; i++) {
			models[i].SetActive(i == currentUpgrade);
		}
	}
}
