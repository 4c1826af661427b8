/*
 * On click, asks UserInterface to switch to the chosen screen.
 */
using UnityEngine;

// Show on click to a specific screen.
public class ClickToScreen : BaseUIButtonScript {
	public ScreenName screen;

	protected override void OnClick() {
		CustomUnitySingleton<UserInterface>.Instance.changeScreen(screen);
	}
}
