/// <summary>
/// Keeps this object level with the root of its hierarchy, at a fixed vertical offset. OnEnable
/// records the local position, the root and its own transform. While distance is nonzero, Update
/// snaps the object onto the root's X and Z and adds the recorded local Y to the root's height. The
/// underscore properties only wrap the public tuning fields.
/// </summary>
public class IRDSCameraPosition : UnityEngine.MonoBehaviour {
    public float height;
    public float heightDamping;
    public float rotationDamping;
    public float distance;
    private UnityEngine.Vector3 originalPos;
    private UnityEngine.Transform rootTransform;
    private UnityEngine.Transform myTransform;
    public float sidesDamping;
    public bool getRotationFromWaypoints;
    public int fieldOfView = 50;
    public int minFieldOfView = 55;
    public int maxFieldOfView = 72;
    public float fieldOfViewChangeSpeedMultiplier = 1f;
    public UnityEngine.Vector3 distanceSides = UnityEngine.Vector3.zero;
    /// <summary>
    /// Passes straight through to the field, as do the other underscore properties.
    /// </summary>
    public float height_ {
        get {
            return height;
        }
        set {
            height = value;
        }
    }
    public float heightDamping_ {
        get {
            return heightDamping;
        }
        set {
            heightDamping = value;
        }
    }
    public float rotationDamping_ {
        get {
            return rotationDamping;
        }
        set {
            rotationDamping = value;
        }
    }
    public float distance_ {
        get {
            return distance;
        }
        set {
            distance = value;
        }
    }
    private void OnEnable() {
        // The local Y recorded here becomes the fixed height offset used in Update, so changes
        // made after enabling are not picked up.
        originalPos = base.transform.localPosition;
        rootTransform = base.transform.root;
        myTransform = base.transform;
    }
    private void Update() {
        // A distance of 0 leaves the object wherever its parent puts it.
        if (distance != 0f) {
            // Rotation is left untouched, and the recorded local Y is added in world space, so the
            // root's rotation and scale do not affect the offset.
            myTransform.position = new UnityEngine.Vector3(rootTransform.position.x, rootTransform.position.y + originalPos.y, rootTransform.position.z);
        }
    }
}
