/*
 * On click, opens the configured URL through Utils.OpenURL.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// Go to URL by button.
public class ButtonGotoUrl : BaseUIButtonScript {
	public string url;

	protected override void OnClick() {
		base.OnClick();
		if (enabled) {
			Utils.OpenURL(url);
		}
	}
}
