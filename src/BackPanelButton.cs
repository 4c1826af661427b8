/*
 * On click, sends the shared UserInterface back to its start or back one panel, depending on
 * exitAll.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackPanelButton : BaseUIButtonScript {
	public bool exitAll;

	protected override void OnClick() {
		if (exitAll) {
			CustomUnitySingleton<UserInterface>.Instance.backToStart();
		} else {
			CustomUnitySingleton<UserInterface>.Instance.backToPanel();
		}
	}
}
