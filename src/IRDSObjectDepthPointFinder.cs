/*
 * Marker component whose transform IRDSCarCamera records as a car's depth point.
 */
using UnityEngine;

public class IRDSObjectDepthPointFinder : MonoBehaviour
{
}
