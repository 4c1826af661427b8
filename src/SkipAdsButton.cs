/*
 * Empty component with nothing to configure or run.
 */
using UnityEngine;

public class SkipAdsButton : MonoBehaviour
{
}
