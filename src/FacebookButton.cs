using UnityEngine;

/// <summary>
/// A button that, when clicked while the component is enabled, asks SocialManager to like the page.
/// </summary>
public class FacebookButton: BaseUIButtonScript {
	protected override void OnClick()
	{
		base.OnClick();

		if(enabled)
		{
			PersistentLocalSingleton<SocialManager>.Instance.likePage();
		}
	}
}
