/*
 * Holds the countdown object, progress slider and timer label, and clears the label each time the
 * bar is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParkingBar : MonoBehaviour
{
    public GameObject countDownObject;

    public Slider progressBar;

    public Text timerLabel;

    private void OnEnable()
    {
        timerLabel.text = string.Empty;
    }
}
