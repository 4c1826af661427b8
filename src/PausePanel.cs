/*
 * Empty component that serves only as a marker on its object.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
}
