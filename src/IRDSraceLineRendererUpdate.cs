/*
 * Recolours one race-line segment, whose index IRDSraceLineRenderer assigns, against the current
 * car. Every nextActionTime seconds, segments up to 100 ahead of the car's waypoint are tinted
 * from white towards red as the car's speed nears or passes that segment's maximum; every frame
 * the segment directly behind the car returns to white.
 */
using UnityEngine;

public class IRDSraceLineRendererUpdate : MonoBehaviour{

	//raceLine color properties
	float myMaxSpeed;
	public int myNumber;
	Renderer myRenderer;
    Color lineRendererColor = Color.clear;
	
	public float nextActionTime = 0.2f;
	
	float startTime;
	float ellapsedT;
	
	void Start(){
		myRenderer = GetComponent<Renderer>();
		startTime = TimerStart();
	}
	
	void Update(){
		ellapsedT = getEllapsedTime(startTime);
		if(ellapsedT > nextActionTime){
			startTime = TimerStart();
			if(Time.timeScale != 0 && IRDSStatistics.canRace == true){
				if(IRDSStatistics.instance.CurrentCar && myNumber > IRDSStatistics.instance.CurrentCar.GetCurrentWaypointS()  &&
				   myNumber < IRDSStatistics.instance.CurrentCar.GetCurrentWaypointS() + 100){               

						myMaxSpeed = IRDSStatistics.instance.CurrentCar.GetMaxSpeedEspec (myNumber);
					
					lineRendererColor = Color.white;
                    lineRendererColor.r = 1f;
                    // Green and blue fall as speed nears the maximum: with max 30 and speed 29
                    // both are 0.5, pink; at 31 both clamp to 0, pure red.
                    lineRendererColor.g = Mathf.Clamp01((myMaxSpeed - IRDSStatistics.instance.CurrentCar.GetCarInputs().GetCarSpeed()) / 2);
                    lineRendererColor.b = Mathf.Clamp01((myMaxSpeed - IRDSStatistics.instance.CurrentCar.GetCarInputs().GetCarSpeed()) / 2);

					myRenderer.material.SetColor("_Color",lineRendererColor);
					myRenderer.material.SetColor("_Emission",lineRendererColor);
				}
			}
		}
		if(IRDSStatistics.instance.CurrentCar && IRDSStatistics.canRace == true){
			if(myNumber < IRDSStatistics.instance.CurrentCar.GetCurrentWaypointS() &&
				myNumber > IRDSStatistics.instance.CurrentCar.GetCurrentWaypointS() - 2){
				lineRendererColor = Color.white;
				myRenderer.material.SetColor("_Color",lineRendererColor);
				myRenderer.material.SetColor("_Emission",lineRendererColor);
			}
		}
	}
	
	private float getEllapsedTime(float startTime1){
		return(Time.time - startTime1);
	}
	
	private float TimerStart(){
		return(Time.time);
	}


}
