/*
 * Draws a yellow wire sphere matching the attached IRDSWheel's radius.
 */
using UnityEngine;

public class IRDSWheelSize : MonoBehaviour
{
	private void OnDrawGizmos()
	{
		Gizmos.color =  Color.yellow;
		Gizmos.DrawWireSphere(transform.position, transform.GetComponent<IRDSWheel>().radius);		
	}
}
