using UnityEngine;

public class IRDSSpeedLimits : MonoBehaviour
{
	public int myWP;
	public int totalWP;
	/// <summary>
	/// Defaults to float.MaxValue until assigned; getHillRadius returns it unchanged.
	/// </summary>
	public float hillRadius = float.MaxValue;
	public float getHillRadius()
	{
		return hillRadius;
	}
		
	private void OnDrawGizmosSelected()
	{
		// Draws a magenta unit cube only when the parent isn't named TrackCenter.
		if(transform.parent.name != "TrackCenter")
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawCube(transform.position, Vector3.one);
		}
	}

}
