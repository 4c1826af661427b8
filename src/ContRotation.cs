/// <summary>
/// Spins the object about its local Y axis. Each rotation per minute adds 6 degrees per second,
/// which is 360 degrees over 60 seconds.
/// </summary>
public class ContRotation : UnityEngine.MonoBehaviour {
    public float rotationsPerMinute = 10f;
    public ContRotation() {
    }
    private void Start() {
    }
    private void Update() {
        base.transform.Rotate(0f, 6f * rotationsPerMinute * UnityEngine.Time.deltaTime, 0f);
    }
}
