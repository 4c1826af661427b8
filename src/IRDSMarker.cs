/*
 * Stores a marker's two control values, two offsets, a subtrack index (default -1) and a rotation.
 */
using UnityEngine;

public class IRDSMarker : MonoBehaviour 
{
	public float controlPoint1; 
	public float controlPoint2;
	public bool bothControlPoints;
	public bool bothOffsets;
	public Vector2 offset = Vector2.zero;
	public Vector2 offset2 = Vector2.zero;
	public int subtrackIndex = -1;
	
	public Quaternion backwardsDir = Quaternion.identity;
}
