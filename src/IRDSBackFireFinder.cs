/*
 * Declares an empty component listed in the component menu, with no behavior.
 */
using UnityEngine;

[AddComponentMenu("IRDrift Simulator/IRDSBackFireFinder")]

public class IRDSBackFireFinder : MonoBehaviour
{
	
}
