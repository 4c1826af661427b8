/*
 * Shows the current cobrand's sprite on this button's Image and, on the web platform or in the
 * editor, reports clicks to WebManager. The sprite is set on Awake and, while not playing,
 * refreshed every frame so edit-mode changes show.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CobrandButton : BaseUIButtonScript {
	public CobrandImage[] sprites;

	[System.Serializable]
	public class CobrandImage {
		public string name;
		public Sprite sprite;
	}

	private void Awake() {
		changeSprite();
	}

    protected override void OnClick() {
        base.OnClick();
        if (GameManager.isWebPlatformOrEditor) {
		    CustomUnitySingletonPersistent<WebManager>.Instance.cobrandClick();
        }
    }

	private void Update() {
        if (Application.isPlaying) {
            return;
        }

		if (GameManager.isWebPlatformOrEditor) {
			changeSprite();
		}
	}

	private void changeSprite(){
		gameObject.GetComponent<Image>().enabled = !string.IsNullOrEmpty(WebManager.cobrandSpriteName[(int)CustomUnitySingletonPersistent<WebManager>.Instance.cobrand]) && GameManager.isWebPlatformOrEditor;
		if (sprites.Length > 0) {
			// The cobrand's enum value indexes sprites, clamped to the last entry; e.g. value 5
			// with 3 sprites uses sprites[2].
			gameObject.GetComponent<Image>().sprite = sprites[Mathf.Min((int)CustomUnitySingletonPersistent<WebManager>.Instance.cobrand, sprites.Length - 1)].sprite;
		}
	}
}
