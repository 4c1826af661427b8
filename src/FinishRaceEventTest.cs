/*
 * Registers a callback on the attached AI car that logs when its race ends.
 */
using UnityEngine;

public class FinishRaceEventTest : MonoBehaviour
{

	public IRDSCarControllerAI car;

	void Start ()
	{
		car = GetComponent<IRDSCarControllerAI>();
		car.onRaceEnd = OnRaceEnd;
	}

	void OnRaceEnd ()
	{
		Debug.Log ("FINISHED!");
	}
}
