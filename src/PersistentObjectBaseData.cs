/*
 * Serializable player data: currencies, social and rating flags, session count, volumes, device
 * identifier, language, and extra strings. The field initializers give the defaults for a fresh
 * record, and initialize replaces coins and diamonds with the store's starting amounts once local
 * data loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PersistentObjectBaseData
{
	public int coins=0;
	public int diamonds=0;

	public bool analyticsUserType=false;

	public bool hasRatedApp=false;
	public bool hasLoginOnFacebook=false;
	public bool hasLikedOnFacebook=false;
	public int sessionNumber=0;
	public bool isFirstSession{ 
		get{ 
			// Treats both 0 and 1 as the first session.
			return sessionNumber<=1;
		}
	}
	public bool isShowingAds = true;
	public float musicVolume = 1;
	public float soundVolume = 1;
	public string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
	public List<string> localDataStrings = new List<string>();

	/// <summary>
	/// Defaults to the device's system language, converted to a string by LanguageHelper.
	/// </summary>
	public string currentLanguage=LanguageHelper.GetStringFromLanguage(Application.systemLanguage);

	public void initialize(){

		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData (()=>{
			coins=CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.storeSettings.startCoins;
			diamonds=CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.storeSettings.startDiamonds;
		});
	}
}
