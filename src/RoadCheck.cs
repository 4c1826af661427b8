/// <summary>
/// Sets the player vehicle's ground drag from whatever collider stays in this trigger. Off-road
/// colliders raise the drag and any other collider clears it.
/// </summary>
public class RoadCheck : UnityEngine.MonoBehaviour {
    public RoadCheck() {
    }
    private void OnTriggerStay(UnityEngine.Collider other) {
        if (other.CompareTag("OffroadCollider")) {
            // Off-road drag is 2 in pack 0 and 2 + pack later on, so pack 2 gives 4.
            if (DataManager.Instance.currentPack > 0) {
                CustomUnitySingleton<GameHud>.Instance.player.GetComponent<EVP.VehicleController>().defaultGroundDrag = 2 + DataManager.Instance.currentPack;
            } else {
                CustomUnitySingleton<GameHud>.Instance.player.GetComponent<EVP.VehicleController>().defaultGroundDrag = 2f;
            }
        } else if (CustomUnitySingleton<GameHud>.Instance.player != null) {
            CustomUnitySingleton<GameHud>.Instance.player.GetComponent<EVP.VehicleController>().defaultGroundDrag = 0f;
        }
    }
}
