/*
 * Sets the game-over panel title from the HUD's fail reason on each enable, and each frame shows
 * the ads button only while a "video" ad is available.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitContinuePanel : MonoBehaviour
{
	public Text titleLabel;
	public GameObject adsButton;
	private readonly string[] titleStrings = new string[] { "CRASHED", "Time over", "Busted", "Cargo Dropped" };

	// Use this for initialization
	private void OnEnable ()
	{
		// failReasonIndex must be 0 to 3 to index titleStrings.
		titleLabel.text = titleStrings [CustomUnitySingleton<GameHud>.Instance.failReasonIndex];
	}

	private void Update ()
	{
		if (adsButton.activeSelf != PersistentLocalSingleton<GlobalAdManager>.Instance.hasVideo ("video")) {
			adsButton.SetActive (PersistentLocalSingleton<GlobalAdManager>.Instance.hasVideo ("video"));
		}
	}
}
