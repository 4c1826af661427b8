/*
 * Draws two immediate-mode buttons: one cycles through the cars array so exactly one car is
 * active, and the other loads the city scene through the transition manager. Start indexes
 * cars[0], so the array needs at least one entry.
 */
using UnityEngine;

public class NextCar : MonoBehaviour
{
    public GameObject[] cars;

    private int carIndex;

    private void OnGUI()
    {
        Rect changeCarRect = new Rect(Screen.width / 2 - 100, Screen.height - 70, 200f, 50f);
        if (GUI.Button(changeCarRect, "ChangeCar"))
        {
            SelectNext();
        }

        if (GUI.Button(new Rect(100f, 70f, 200f, 50f), "Go to City"))
        {
            clickStart();
        }
    }

    private void Start()
    {
        for (carIndex = 0; carIndex < cars.Length; carIndex++)
        {
            cars[carIndex].gameObject.SetActive(false);
        }

        cars[0].gameObject.SetActive(true);
        carIndex = 0;
    }

    private void SelectNext()
    {
        cars[carIndex].gameObject.SetActive(false);
        // Wraps around: with three cars the index goes 0, 1, 2 and then back to 0.
        carIndex = carIndex == cars.Length - 1 ? 0 : carIndex + 1;
        cars[carIndex].gameObject.SetActive(true);
    }

    public void clickStart()
    {
        CustomUnitySingletonPersistent<TransitionManager>.Instance.navigateToScene("MafiaCity");
    }
}
