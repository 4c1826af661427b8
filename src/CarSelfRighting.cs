/*
 * Puts a car upright once it has stayed upside down and nearly still for waitTime seconds.
 */
using UnityEngine;

public class CarSelfRighting : MonoBehaviour
{
    [SerializeField]
    private float waitTime = 3;
    [SerializeField]
    private float velocityThreshold = 1;

    private float lastOkTime;

    void Update()
    {
        // Any frame upright or moving faster than the threshold restarts the wait.
        if (transform.up.y > 0 || GetComponent<Rigidbody>().velocity.magnitude > velocityThreshold)
        {
            lastOkTime = Time.time;
        }

        if (Time.time > lastOkTime + waitTime)
        {
            RightCar();
        }
    }

    void RightCar()
    {
        // raise it up in case it's stuck in the ground somewhere, then re-align
        transform.position += Vector3.up;
        // Keeps the forward direction and rolls the car so its up points as near world up as that
        // allows.
        transform.rotation = Quaternion.LookRotation(transform.forward);
    }
}
