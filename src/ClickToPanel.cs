/*
 * On click, asks UserInterface to go to the assigned panel; an empty field does nothing.
 */
using UnityEngine;

// Show panel on button click.
public class ClickToPanel : BaseUIButtonScript {
	public GameObject panel;

	protected override void OnClick() {
		if (panel != null) {
			CustomUnitySingleton<UserInterface>.Instance.goToPanel(panel);
		}
	}
}
