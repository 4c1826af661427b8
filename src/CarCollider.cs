/*
 * Declares a component holding a self reference, a waiting flag and a minimum velocity constant.
 */
using UnityEngine;

public class CarCollider : MonoBehaviour {

    private CarCollider carCollider;

    private bool isWaiting = false;

    const float MIN_VELOCITY_VALUE = 2f;

    // Use this for initialization
    void Start () {
        carCollider = GetComponent<CarCollider>();
    }
}
