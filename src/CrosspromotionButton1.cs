/*
 * On start, fills its Image through CrosspromotionManager for its index. On click, once local data
 * is loaded, it logs an analytics event and opens the matching thumb's platform link.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrosspromotionButton1 : BaseUIButtonScript {
	public int index;
	public Image image;

	private void Start () {
		PersistentLocalSingleton<CrosspromotionManager>.Instance.setSpriteImage(image, index);
	}

	protected override void OnClick() {
		base.OnClick();
        if (CustomUnitySingletonPersistent<LocalDataManager>.Instance.isDataLoaded) {
		    // An index beyond the thumb list falls back to the first thumb's link; e.g. index 3
		    // with two thumbs opens thumbs[0].
		    string url = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count > index ? CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[index].link.platformValue : CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[0].link.platformValue;
		    CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("PanelCrosspromotionButtonClick", new Dictionary<string, object>(){{"Index","_"+index},{"Link", url}});
		    Utils.OpenURL(url);
        }
	}
}
