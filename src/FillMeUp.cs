public class FillMeUp : UnityEngine.MonoBehaviour {
    public UnityEngine.UI.Image speed;
    public UnityEngine.UI.Image acceleration;
    public UnityEngine.UI.Image nos;
    public FillMeUp() {
    }
}
