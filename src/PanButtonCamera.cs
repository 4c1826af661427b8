/*
 * Empty component that carries no data or behaviour of its own.
 */
using UnityEngine;

public class PanButtonCamera : MonoBehaviour
{
}
