/*
 * Each physics step, halts AI drivers whose race has ended by disabling their controller and
 * forcing zero throttle with full brake and handbrake. Start copies lapCountWidth into the
 * manager's roadWidth.
 */
using UnityEngine;

public class EndRaceForceStop : MonoBehaviour
{

	IRDSStatistics statistics;
	IRDSWPManager manager;

	public float lapCountWidth = 20;
	IRDSManager mainManager;

	// Use this for initialization
	void Start ()
	{
		mainManager = FindObjectOfType (typeof(IRDSManager)) as IRDSManager;
		mainManager.roadWidth = lapCountWidth;
		statistics = FindObjectOfType (typeof(IRDSStatistics)) as IRDSStatistics;
	}

	// Update is called once per frame
	void FixedUpdate ()
	{
		//check if cars will end the race by cheking if they are going to pass the whole race track and cut the AI. After that stop them at that position.
		foreach (IRDSCarControllerAI car in statistics.GetAllDrivers()) {
			// The enabled check makes each car stop only once, because its controller is disabled
			// just below.
			if (car.GetEndRace () && car.enabled) {
				IRDSCarControllInput carInputs = car.GetCarInputs ();
				car.enabled = false;
				carInputs.setThrottleInput (0);
				carInputs.setBrakeInput (1);
				carInputs.setHandBrakeInput (1);
			}
		}
	}
}
