/// <summary>
/// Deactivates every object in the backfires array once when the scene starts, so they all begin
/// hidden.
/// </summary>
public class Backfires_new : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject[] backfires;
    private void Start() {
        foreach (UnityEngine.GameObject backfire in backfires) {
            backfire.SetActive(false);
        }
    }
}
