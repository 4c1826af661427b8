/// <summary>
/// Each frame overwrites this object's world rotation with otherWheel's, so otherWheel must be
/// assigned.
/// </summary>
public class CopyRotation : UnityEngine.MonoBehaviour {
    public UnityEngine.Transform otherWheel;
    public CopyRotation() {
    }
    private void Start() {
    }
    private void Update() {
        base.transform.rotation = otherWheel.rotation;
    }
}
