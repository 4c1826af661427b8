/*
 * Holds a car's throttle on each LateUpdate, at one minus the brake input once racing is allowed;
 * Start disables it when GetCarPilot() is false.
 */
using UnityEngine;

public class AutoThrottle : MonoBehaviour {

	public IRDSCarControllInput carInput;
	/// <summary>
	/// Makes shiftUp run only on the first racing frame.
	/// </summary>
	bool once;

	// Use this for initialization
	void Start () {
		carInput = GetComponent<IRDSCarControllInput>();
		if (!carInput.GetCarPilot())
			this.enabled = false;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(IRDSStatistics.GetCanRace())
		{
			if(carInput.GetThrottleInput()==0 && carInput.GetBrakeInput()==0 && carInput.GetDrivetrain().GetGear()==0)
			{
				// A car below speed 1 asks for gear 2; a faster one gets the handbrake instead.
				if(carInput.GetCarSpeed()<1)
					carInput.GetDrivetrain().gearWanted = 2;
				else
					carInput.setHandBrakeInput(1);
			}

			carInput.setThrottleInput(1-carInput.GetBrakeInput());
			
			if(!once)
			{
				once = true;
				carInput.shiftUp();
			}			
		}else{
			carInput.setThrottleInput (1);
		}
	}
}
