/// <summary>
/// Manages the colliders under this object. Start caches them in an array and, in play, stretches
/// activateRange by 10 percent. While enabled, a MeasureDist call repeats every 0.3 seconds, and
/// disabling cancels it along with any running coroutine. The SwitchColliders coroutine turns the
/// cached colliders on or off a few at a time, and two context-menu commands switch them all at
/// once from the editor.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public class ColliderActivator : UnityEngine.MonoBehaviour {
    private const int colsPerFrame = 10;
    private const float distanceFactor = 1.1f;
    private UnityEngine.Collider[] colliders;
    private float distance;
    public float activateRange = 200f;
    private bool activated = true;
    public ColliderActivator() {
    }
    private void Start() {
        activated = false;
        // Scaled only once, so the default 200 becomes 220. After Start the gizmo shows the
        // stretched radius. Not in edit mode, where the editor would save the stretched range and
        // stretch it again at each scene open or script reload.
        if (UnityEngine.Application.isPlaying) {
            activateRange = activateRange * distanceFactor;
        }
        colliders = base.GetComponentsInChildren<UnityEngine.Collider>();
    }
    [UnityEngine.ContextMenu("DisableAllColiders")]
    public void disableAllColiders() {
        colliders = base.GetComponentsInChildren<UnityEngine.Collider>();
        foreach (UnityEngine.Collider collider in colliders) {
            collider.enabled = false;
        }
    }
    [UnityEngine.ContextMenu("EnableAllColiders")]
    public void enableAllColiders() {
        colliders = base.GetComponentsInChildren<UnityEngine.Collider>();
        foreach (UnityEngine.Collider collider in colliders) {
            collider.enabled = true;
        }
    }
    private void OnEnable() {
        // The random first delay of 0.1 to 0.3 seconds offsets instances from each other before
        // the fixed 0.3 second repeat begins.
        base.InvokeRepeating("MeasureDist", UnityEngine.Random.Range(0.1f, 0.3f), 0.3f);
    }
    private void OnDisable() {
        // Stopping coroutines keeps a half-finished SwitchColliders batch from continuing while
        // the component is disabled.
        base.CancelInvoke("MeasureDist");
        base.StopAllCoroutines();
    }
    private void MeasureDist() {
        distance = UnityEngine.Vector3.Distance(UnityEngine.Camera.main.transform.position, base.transform.position);
        if (distance < activateRange && !activated) {
            activated = true;
            base.StartCoroutine(SwitchColliders(true));
        } else if (distance > activateRange && activated) {
            activated = false;
            base.StartCoroutine(SwitchColliders(false));
        }
    }
    private void OnDrawGizmosSelected() {
        UnityEngine.Gizmos.color = UnityEngine.Color.cyan;
        UnityEngine.Gizmos.DrawWireSphere(base.transform.position, activateRange);
    }
    /// <summary>
    /// Relies on colliders already filled by Start or a context-menu method. The wait comes after
    /// col reaches 10, so the first frame sets 11 colliders and each later frame sets 10.
    /// </summary>
    private System.Collections.IEnumerator SwitchColliders(bool act) {
        int col = 0;
        int i = 0;
        while (i < colliders.Length) {
            colliders[i].enabled = act;
            if (col >= colsPerFrame) {
                yield return new UnityEngine.WaitForEndOfFrame();
                col = 0;
            }
            col++;
            i++;
        }
        yield return null;
    }
}
