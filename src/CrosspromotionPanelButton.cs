/*
 * A single more-games entry. setButton stores a thumb index and loads that thumb's image and
 * title, and a click logs an analytics event and opens the thumb's platform link.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrosspromotionPanelButton : BaseUIButtonScript {

	private int index;
	public Image image;
	public Text title;

	protected override void OnClick()
	{
		base.OnClick();
		
		// Falls back to thumbs[0] when the list has fewer entries than the index.
		string gameLink=CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count>index?
			CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[index].link.platformValue:
			CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[0].link.platformValue;
		CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("MoreGamesCrosspromotionButtonClick", new Dictionary<string, object>() { {"Index","_"+index}, {"Link",gameLink} });
		Utils.OpenURL(gameLink);
	}

	/// <summary>
	/// Reads thumbs[i] without a bounds check, so it must be called after local data has loaded and
	/// with an index in range, as CrosspromotionMoreGamesPanel does from its data callback.
	/// </summary>
	public void setButton(int i){
		index = i;
		PersistentLocalSingleton<CrosspromotionManager>.Instance.setSpriteImage(image,index);
		title.text=CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[index].name;
	}


}
