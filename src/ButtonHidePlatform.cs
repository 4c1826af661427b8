/*
 * On start, keeps the object active only when hideOnWeb matches whether the platform is mobile.
 */
using UnityEngine;

// Hide platform depending by web/desktop/mobile.
public class ButtonHidePlatform : MonoBehaviour {
	public bool hideOnWeb = true;

	private void Start () {
		gameObject.SetActive(!(hideOnWeb && !GameManager.isMobilePlatform || !hideOnWeb && GameManager.isMobilePlatform));
	}
}
