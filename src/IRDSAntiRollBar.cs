/*
 * Couples two wheels' suspensions each physics step, pushing them in opposite directions in
 * proportion to their compression difference.
 */
using UnityEngine;

[AddComponentMenu("IRDrift Simulator/IRDSAntiRollBar")]

public class IRDSAntiRollBar : MonoBehaviour
{

    public IRDSWheel wheel1;
    public IRDSWheel wheel2;
    public float coefficient = 6000;

    public float GetCoefficient()
    {
        return coefficient;
    }

    public void SetCoefficient(float Value)
    {
        coefficient = Value;
    }

    void FixedUpdate()
    {
        // E.g. compressions 0.3 and 0.1 with coefficient 6000 give 1200 to wheel1 and -1200 to
        // wheel2.
        float kRoll = (wheel1.compression - wheel2.compression) * coefficient;
        wheel1.suspensionForceInput = kRoll;
        wheel2.suspensionForceInput = -kRoll;
    }
}
