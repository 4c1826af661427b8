/*
 * Loads app configuration from spreadsheet worksheets into one LocalDataObject and serves
 * localized strings from it. Start runs getData, which sends seven worksheet requests whose
 * callbacks each parse into a part of localData, then registers one completion callback with
 * GoogleSpreadsheetUtils.onEndLoadData. When that callback fires, isDataLoaded is set and the
 * callbacks queued through getLocalData run once and are cleared. mUpdate repeats the fetch into a
 * fresh LocalDataObject and reports to its own callback instead. The nested LocalDataObject types
 * hold per-platform ad ids, cross-promotion links, store packs and item prices.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalDataManager : CustomUnitySingletonPersistent<LocalDataManager>
{
    /// <summary>
    /// Worksheet names requested by getData: the first four are read only from the custom
    /// spreadsheet, CrossPromotion only from the global one, and Localization from both.
    /// </summary>
    private const string settingsGeneralWorksheetName = "GeneralSettings";
    private const string adCodesWorksheetName = "AdCodes";
    private const string storeSettingsWorksheetName = "StoreSettings";
    private const string localPricesWorksheetName = "LocalPrices";
    private const string crossPromotionWorksheetName = "CrossPromotion";
    private const string localizationWorksheetName = "Localization";

    private const string globalSpreadsheetId = "YOUR_GLOBAL_SPREADSHEET_ID";
    private const string globalSpreadsheetPass = "YOUR_GLOBAL_SPREADSHEET_PASSWORD";

    /// <summary>
    /// Credentials for the project's own spreadsheet, used for every request except CrossPromotion
    /// and the first Localization request; as public fields they can be set in the Inspector.
    /// </summary>
    public string customSpreadsheetId = string.Empty;
    public string customSpreadsheetPass = string.Empty;


    public string companyName;
    public string appName;
    public string appNameTitle;
    public string bundleId;
    public string bundleVersion;
    public int bundleVersionCode;
    public string shortAppName;
    public string shortBundleIdentifier;
    public string bundleCompanyName;

    [HideInInspector]
    public List<string> localDataStrings;
    [HideInInspector]
    public LocalDataObject localData;
    /// <summary>
    /// Set only by Start's completion callback; mUpdate leaves it unchanged.
    /// </summary>
    internal bool isDataLoaded;
    /// <summary>
    /// Multicast delegate of callers waiting for the first load; it is invoked once and then set to
    /// null.
    /// </summary>
    internal System.Action endLoadedAction;

    public SystemLanguage language
    {
        get{
            return Application.systemLanguage;
        }
    }

    public string languageISOString
    {
        get
        {
            return LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
        }
    }

    /// <summary>
    /// Runs endLoad at once if the first load has finished, otherwise adds it to endLoadedAction so
    /// it runs when Start's completion callback fires; the same delegate added twice before then
    /// runs twice.
    /// </summary>
    public void getLocalData(System.Action endLoad)
    {
        if(isDataLoaded)
            endLoad();
        else
            endLoadedAction += endLoad;
    }

    protected override void Start()
    {
        getData();

        GoogleSpreadsheetUtils.onEndLoadData(this, (result) =>
        {
            print(result.status);

            // The flag is set before the queued callbacks run, so a getLocalData call made from
            // inside one of them runs immediately instead of joining a delegate that is about to
            // be cleared.
            isDataLoaded = true;
        
            if (endLoadedAction != null)
                endLoadedAction();
            endLoadedAction = null;
        });
    }

    /// <summary>
    /// Reloads every worksheet and calls applyPrefab when loading ends; unlike Start it touches
    /// neither isDataLoaded nor endLoadedAction, and localDataStrings must be non-null or Clear
    /// throws.
    /// </summary>
    public void mUpdate(System.Action applyPrefab){
        print("Update ...");
        localDataStrings.Clear();
        getData();

        GoogleSpreadsheetUtils.onEndLoadData(this, (result) =>
        {
            print(result.status);

            applyPrefab();
        });
    }

    private void getData(){

        // counter++ gives each request its own index in call order, 0 for GeneralSettings up to 6
        // for the custom Localization sheet.
        int counter = 0;
        // The new object replaces the old one before any response arrives, so readers of localData
        // see default values until the callbacks fill them in.
        localData = new LocalDataObject();

        GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, counter++, settingsGeneralWorksheetName, customSpreadsheetId, customSpreadsheetPass, (result) =>
            {
                GoogleSpreadsheetUtils.parseGeneralSettings(localData, result.responseString);
            });

        GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, counter++, adCodesWorksheetName, customSpreadsheetId, customSpreadsheetPass, (result) =>
            {
                GoogleSpreadsheetUtils.parseAdCodes(localData, result.responseString);
            });

        GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, counter++, storeSettingsWorksheetName, customSpreadsheetId, customSpreadsheetPass, (result) =>
            {
                GoogleSpreadsheetUtils.parseStoreSettings(localData.storeSettings, result.responseString);
            });

        GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, counter++, localPricesWorksheetName, customSpreadsheetId, customSpreadsheetPass, (result) =>
            {
                // Passed by ref so the parser can replace the array itself, not only its contents;
                // the thumbs list below is passed the same way.
                GoogleSpreadsheetUtils.parseLocalPrices(ref localData.localItemsSettings.carSkinsPrices, result.responseString);
            });

        GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, counter++, crossPromotionWorksheetName, globalSpreadsheetId, globalSpreadsheetPass, (result) =>
            {
                GoogleSpreadsheetUtils.parseArrayDataToList(ref localData.crossPromotion.thumbs, result.responseString);
            });

        // Both Localization requests parse into the same localizationStrings dictionary; how a key
        // present in both sheets ends up depends on parseArrayDataToDictionary and on which
        // response is parsed last.
        GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, counter++, localizationWorksheetName, globalSpreadsheetId, globalSpreadsheetPass, (result) =>
            {
                GoogleSpreadsheetUtils.parseArrayDataToDictionary(localData.localizationStrings, result.responseString);
            });

        GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, counter++, localizationWorksheetName, customSpreadsheetId, customSpreadsheetPass, (result) =>
            {
                GoogleSpreadsheetUtils.parseArrayDataToDictionary(localData.localizationStrings, result.responseString);
            });
    }

    #region Localization

    /// <summary>
    /// Looks up key in the table for the persisted current language. A missing language or key logs
    /// a warning and returns an empty string, so uppercase changes nothing then; a found value
    /// "Play" with uppercase true comes back as "PLAY".
    /// </summary>
    public string localizedText(string key, bool uppercase = false)
    {
        string returnString = string.Empty;
        if (hasLocalizedText (key))
        {
            returnString = localData.localizationStrings[DataManager.Instance.persistentObject.currentLanguage][key];
        }
        else
        {
            Debug.LogWarning("Language Key not found!");
        }

        return uppercase ? returnString.ToUpper() : returnString;
    }
		
	public bool hasLocalizedText (string key)
	{
        // The && chain short-circuits, so the language table is indexed only after ContainsKey
        // confirms it exists and no KeyNotFoundException can occur; it returns false while
        // BaseDataManager has no instance.
        return BaseDataManager.hasInstance && localData.localizationStrings.ContainsKey(DataManager.Instance.persistentObject.currentLanguage) && localData.localizationStrings[DataManager.Instance.persistentObject.currentLanguage].ContainsKey(key);
	}

	#endregion
}

#region LocalDataObject

public class LocalDataObject
{
    public string appName;
    public string appNameTitle;
    public string bundleId;
    public string company;

    public string googlePlayStoreBase64Key;

    public string appleId;
    public string facebookId;
    public string pushOneSignalAppID;
    public string googleProjectNumber;
    public string unityCrashReport;
    public string unityAnalyticsId;
    public string googleAnalyticsId;

    public bool enableCrosspromotionInterstitial;

    public int rateThisAppAfterTransitions;
    public int showInterstitialAfterContinue;
    public int showInterstitialAfterRestart;
    public int crossPromotionInterstitialMaxGames = 5;

    /// <summary>
    /// Ad network ids, each holding separate Google Play and iTunes values that platformValue picks
    /// between.
    /// </summary>
    public PlatformValues chartboostId;
    public PlatformValues chartboostSignature;
    public PlatformValues unityAds;
    public PlatformValues vungleAds;
    public PlatformValues inMobiAds;
    public PlatformValues adColonyId;
    public PlatformValues adColonyInterstitial;
    public PlatformValues adColonyVideo;
    public PlatformValues adMobBanner;
    public PlatformValues adMobInterstitial;

    public CrossPromotionSettings crossPromotion = new CrossPromotionSettings();
    public StoreSettings storeSettings = new StoreSettings();
    public LocalItemsSettings localItemsSettings = new LocalItemsSettings();
    /// <summary>
    /// Language code mapped to a table of text key to text, filled from the Localization
    /// worksheets.
    /// </summary>
    public Dictionary<string,Dictionary<string,string>> localizationStrings = new Dictionary<string,Dictionary<string, string>>();

    [System.Serializable]
    public class PlatformValues {
        public string googlePlay = string.Empty;
        public string iTunes = string.Empty;

        public string platformValue
        {
            get
            {
                // Only Android reads googlePlay; every other platform, the editor included, reads
                // iTunes.
                return Application.platform == RuntimePlatform.Android ? googlePlay : iTunes;
            }
            set
            {
                // Writes only the current platform's field and leaves the other one as it was.
                if(Application.platform == RuntimePlatform.Android)
                    googlePlay = value;
                else
                    iTunes = value;
            }
        }
    }

    [System.Serializable]
    public class CrossPromotionSettings
    {
        const string defaultGooglePlay = "https://play.google.com/store/apps/developer?id=Calnenia";
        const string defaultITunes = "https://itunes.apple.com/us/artist/calnenia/id000000000";

        public PlatformValues defaultLink = new PlatformValues() { googlePlay = defaultGooglePlay, iTunes = defaultITunes };
        public List<GameThumb> thumbs = new List<GameThumb>();

        [System.Serializable]
        public class GameThumb{
            public string name;
            public string thumb;
            public PlatformValues link;

            public GameThumb(string pName, string pThumb, string pGooglePlay, string piTunes){
                name = pName;
                thumb = pThumb;
                // A null or empty link for either store falls back to the matching default
                // constant of CrossPromotionSettings.
                link = new PlatformValues() { googlePlay = !string.IsNullOrEmpty(pGooglePlay) ? pGooglePlay : defaultGooglePlay, iTunes = !string.IsNullOrEmpty(piTunes) ? piTunes : defaultITunes};
            }
        }
    }

    [System.Serializable]
    public class StoreSettings
    {
        public int startCoins = 0;
        public int startDiamonds = 1000;
        public int videoAdsRewardDiamonds = 1000;

        public string coinsPacksName{
            get{
                // Built from the manager's bundleId, not from LocalDataObject.bundleId: with
                // bundleId "com.a.b" this gives "com.a.b.coin".
                return CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId + coinPrefix;
            }
        }

        /// <summary>
        /// index is a position in diamondPacks, not a skuIndex: with the defaults, index 0 picks
        /// skuIndex 1 and yields bundleId + ".diamond1"; an index outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string diamondsPacksName(int index){
            return CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId + diamondPrefix + diamondPacks[index].skuIndex;
        }
        
        public string coinPrefix = ".coin";
        public GameCurrency[] coinPacks = new GameCurrency[]{};
        
        public string diamondPrefix = ".diamond";
        /// <summary>
        /// Default packs, kept unless parseStoreSettings replaces them.
        /// </summary>
        public GameCurrency[] diamondPacks = new GameCurrency[]{
            new GameCurrency(){skuIndex = 1, value = 5000, defaultPrice = 0.99f},
            new GameCurrency(){skuIndex = 2, value = 30000, defaultPrice = 4.99f},
            new GameCurrency(){skuIndex = 3, value = 70000, defaultPrice = 9.99f},
            new GameCurrency(){skuIndex = 4, value = 200000, defaultPrice = 24.99f},
        };

        [System.Serializable]
        public class GameCurrency{
            public int skuIndex;
            public int value;
            public float defaultPrice;
        }
    }

    [System.Serializable]
    public class LocalItemsSettings{
        /// <summary>
        /// Empty by default; getData replaces it through the ref passed to parseLocalPrices.
        /// </summary>
        public ItemPrices[] carSkinsPrices = new ItemPrices[]{};

        [System.Serializable]
        public class ItemPrices{
            public string name;
            public int priceCoins;
            public int priceDiamonds;
        }
    }
}

#endregion
