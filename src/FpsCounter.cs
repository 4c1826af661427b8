/*
 * Every half second, shows the average frames per second on this object's Text, colored red below
 * 10, yellow below 30, and green otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour
{	
	private const float updateInterval = 0.5f; 

	private float accum; 
	private int frames; 
	private float timeleft; 

	void Start()
	{
		timeleft = updateInterval;
	}

	void Update()
	{
		timeleft -= Time.deltaTime; 
		// Adds each frame's rate scaled by timeScale, and the interval end divides by the frame
		// count; 30 frames at 0.02 s each with timeScale 1 add up to 1500, which gives 50 FPS.
		accum += Time.timeScale/Time.deltaTime; 
		++frames; 

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 ) 
		{
			// display two fractional digits 
			float fps = accum/frames; 
			string format = System.String.Format("{0:F2} FPS",fps); 
			GetComponent<Text>().text =	 format;

			if(fps < 10)
				GetComponent<Text>().color = Color.red;
			else if(fps < 30)
				GetComponent<Text>().color = Color.yellow;
			else    
				GetComponent<Text>().color = Color.green;

			timeleft = updateInterval; 
			accum = 0.0f; 
			frames = 0; 
		} 
	}
}
