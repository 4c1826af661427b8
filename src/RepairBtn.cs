/// <summary>
/// Button that adds no members of its own to BaseUIButtonScript.
/// </summary>
public class RepairBtn : BaseUIButtonScript {
    public RepairBtn() {
    }
}
