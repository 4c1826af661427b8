/*
 * Empty component whose only role is its presence on an object.
 */
using UnityEngine;

public class StateButton : MonoBehaviour
{
}
