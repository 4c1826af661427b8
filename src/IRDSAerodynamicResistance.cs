/*
 * Applies air drag to the Rigidbody on the same object on every physics step while time is not
 * paused. The force points against the current velocity and grows with the square of speed; only
 * the z component of coefficients is read.
 */
using UnityEngine;

[AddComponentMenu("IRDrift Simulator/IRDSAerodynamicResistance")]

public class IRDSAerodynamicResistance : MonoBehaviour
{
    [HideInInspector]
    private float carDepth;
    [HideInInspector]
    private float carWidth;
    [HideInInspector]
    private float carHeight;

    private Transform myTransform;
    private Rigidbody body;

    public Vector3 coefficients = new Vector3(3f, 4f, 0.5f);

    public Vector3 GetCoefficients()
    {
        return coefficients;
    }

    public void SetCoefficients(Vector3 Value)
    {
        coefficients = Value;
    }

    void Start()
    {
        body = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (Time.timeScale != 0)
        {
            // Force is 0.5 * coefficients.z * 1.29 * speed squared; e.g. z = 0.5 at 20 m/s gives
            // 0.5 * 0.5 * 1.29 * 400 = 129.
            float dragRes = 0.5f * coefficients.z * 1.29f * body.velocity.sqrMagnitude;

            body.AddForce(-body.velocity.normalized * dragRes);
        }
    }
}
