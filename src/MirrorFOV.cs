/// <summary>
/// Each frame copies the parent camera's field of view onto this camera, so both objects need a
/// Camera component.
/// </summary>
public class MirrorFOV : UnityEngine.MonoBehaviour {
    private void Update() {
        base.gameObject.GetComponent<UnityEngine.Camera>().fieldOfView = base.transform.parent.gameObject.GetComponent<UnityEngine.Camera>().fieldOfView;
    }
}
