/// <summary>
/// Turns the garage's displayed car model a little every frame after other updates.
/// </summary>
public class RotateCarButton1 : BaseUIButtonScript {
    public UnityEngine.Transform carTransform;
    private float speed;
    public float speedDefault = 0.6f;
    [UnityEngine.RangeAttribute(0f, 1f)]
    public float speedDamp = 0.96f;
    public float speedMultiply = 0.03f;
    public RotateCarButton1() {
    }
    private void Start() {
    }
    private void LateUpdate() {
        // Looked up each frame so that switching car or upgrade rotates the newly shown model.
        carTransform = CustomUnitySingleton<Garage>.Instance.carsArray[DataManager.Instance.persistentObject.currentCar].GetComponent<UpgradeLevel>().upgradeLevels[CustomUnitySingleton<Garage>.Instance.currentUpgrade].transform;
        // speed is not assigned in this class, so each frame turns by -0.6 degrees, and the spin
        // speed depends on frame rate.
        carTransform.Rotate(UnityEngine.Vector3.up, -speedDefault - speed * speedMultiply);
    }
}
