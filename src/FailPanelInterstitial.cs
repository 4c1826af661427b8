/*
 * Shows another game's promotion each time the panel is enabled: once local data is available, it
 * advances a rotation index kept in DataManager so it survives across openings, wrapping at the
 * configured maximum, then shows that game's image and name and logs a view. A click, once local
 * data has loaded, grants the last reward, logs a click, selects a reward car, switches to the
 * reward panel, hides this panel and opens the game's link.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class FailPanelInterstitial : BaseUIButtonScript {		
	public Image image;
	public Text title;
	public GameObjectGroup rewardObjects;
	
	int index {
		get { return DataManager.Instance.crosspromotionGameIndex; } 
		set { DataManager.Instance.crosspromotionGameIndex = value; } 
	}

	protected void OnEnable() 
	{
		rewardObjects.index = DataManager.Instance.currentRewardIndex;

		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData (() => { 
			// With a maximum of 3 and a stored index of 2, the next index is 0.
			index = (index + 1) % CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotionInterstitialMaxGames;
			PersistentLocalSingleton<CrosspromotionManager>.Instance.setSpriteImage (image, index);	

			title.text = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count > index 
				? CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs [index].name 
				: CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs [0].name;
			// Falls back to the first thumb's link when the index is past the end of the list.
			string link = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count > index 
				? CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[index].link.platformValue 
				: CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[0].link.platformValue;	

			CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit ("CrosspromotionInterstitialShow", new Dictionary<string, object> {
				{ "Index", "_" + index },
				{ "Link", link }
			});
		});
	}

	protected override void OnClick()
	{
		base.OnClick ();
		if (CustomUnitySingletonPersistent<LocalDataManager>.Instance.isDataLoaded) {
			int rewardIndex = DataManager.Instance.currentRewardIndex;
			// Grants the reward at the last index of rewardObjects.
			DataManager.Instance.activateReward (rewardObjects.gameObjects.Length - 1);
			
			string link = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count > index 
				? CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[index].link.platformValue 
				: CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[0].link.platformValue;	

			CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit ("CrosspromotionInterstitialClick", new Dictionary<string, object> {
				{ "Index", "_" + index },
				{ "Link", link }
			});		

			// A car reward (as activateReward grants one) makes its car, the reward's index plus 2, the
			// current car; with reward index 1, selectedCar becomes "Car3Level0". Diamonds keep the car.
			if (rewardIndex < rewardObjects.gameObjects.Length - 1) DataManager.Instance.persistentObject.currentCar = rewardIndex + 2;
			CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.selectedCar = "Car" + DataManager.Instance.persistentObject.currentCar.ToString () + "Level0";
			CustomUnitySingleton<UserInterface>.Instance.goToPanel(CustomUnitySingleton<UserInterface>.Instance.rewardCompletePanel);
			// The link opens only after the panel is hidden and the reward panel shown.
			gameObject.SetActive(false);
			
			Utils.OpenURL(link);
		}
	}
}
