/*
 * Debug keys: R regrids cars and resets the camera, Space logs each driver's grid and race
 * position, and Y moves every scene car onto grid spots in find order before restarting
 * statistics.
 */
using UnityEngine;

public class RestartRace : MonoBehaviour {

	// Use this for initialization
	IRDSPlaceCars placeCars;
	void Start () {
		placeCars = FindObjectOfType (typeof(IRDSPlaceCars)) as IRDSPlaceCars;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.R)) {
			placeCars.RestartRaceAutoPositionCarsOnGrid();
			IRDSCarCamera.SetInitialView(true);
		}

		if (Input.GetKeyUp (KeyCode.Space)) {
			foreach (IRDSCarControllerAI driver in IRDSStatistics.instance.GetAllDriversList()) {
				Debug.Log (driver.GetCarName () + "  " + driver.myGridPosition + " " + driver.racePosition);
			}
		}

		if (Input.GetKeyUp (KeyCode.Y)) {
			IRDSCarControllerAI[] sceneCarsAis = FindSceneObjectsOfType (typeof(IRDSCarControllerAI)) as IRDSCarControllerAI[];
			// GetComponentsInChildren puts the grid parent's own Transform at index 0, so
			// placement starts at 1.
			Transform[] positions = placeCars.GetGridPositions().GetComponentsInChildren<Transform>();
			int arrayPos = 1;
			// Needs at least one grid child per car found in the scene.
			foreach (IRDSCarControllerAI driver in sceneCarsAis) {
				driver.transform.position = positions[arrayPos].position;
				driver.transform.rotation = positions[arrayPos].rotation;
				// Zeroing both velocities stops moved cars from carrying momentum onto the grid.
				driver.GetComponent<Rigidbody>().velocity = Vector3.zero;
				driver.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				arrayPos++;
			}
			IRDSStatistics.RestartRaceWithoutDestroyingCars();
		}
	}
}
