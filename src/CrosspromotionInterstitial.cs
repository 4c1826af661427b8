/*
 * Shows one cross-promotion game each time the object is enabled, and opens that game's link when
 * clicked. OnEnable waits for local data, advances the index shared through DataManager, fills the
 * image and title, and logs a show event. OnClick logs a click event, calls backToPanel on
 * UserInterface, and opens the link.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrosspromotionInterstitial : BaseUIButtonScript
{
	/// <summary>
	/// The index is stored in DataManager rather than on this component, so the rotation carries on
	/// across every instance and every enable.
	/// </summary>
	private int index
	{
		get { 
			return(DataManager.Instance.crosspromotionGameIndex);	
		}
		set{
			DataManager.Instance.crosspromotionGameIndex=value;
		}
	}



	public Image image;
	public Text title;


	protected override void OnClick()
	{
		base.OnClick();

		// Clicks that come before local data has loaded do nothing beyond the base click.
		if(CustomUnitySingletonPersistent<LocalDataManager>.Instance.isDataLoaded)
		{
			// Uses thumbs[0] when the index is past the end of the list; for example, with 3
			// thumbs an index of 5 opens the first game.
			string gameLink=CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count>index?
				CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[index].link.platformValue:
				CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[0].link.platformValue;
			CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("CrosspromotionInterstitialClick", new Dictionary<string, object>() { {"Index","_"+index}, {"Link",gameLink} });
			
			CustomUnitySingleton<UserInterface>.Instance.backToPanel ();
			Utils.OpenURL(gameLink);
		}		
	}

	protected void OnEnable ()
	{
		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData (()=>{

			// Wraps by crossPromotionInterstitialMaxGames, not by the thumb count; with a maximum
			// of 3, an index of 2 becomes 0. An index past the end of the list shows the first game,
			// as the image and the link do.
			index=(index+1)%CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotionInterstitialMaxGames;
			PersistentLocalSingleton<CrosspromotionManager>.Instance.setSpriteImage(image,index);

			title.text=CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count>index?
				CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[index].name:
				CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[0].name;
			
			string gameLink=CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count>index?
				CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[index].link.platformValue:
				CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs[0].link.platformValue;
			
			CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("CrosspromotionInterstitialShow", new Dictionary<string, object>() { {"Index","_"+index}, {"Link",gameLink} });
		});
	}
}
