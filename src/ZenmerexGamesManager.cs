using UnityEngine;
using System.Collections;
using System.Xml;
using System;

public class ZenmerexGamesManager : CustomUnitySingletonPersistent<ZenmerexGamesManager>
{
    int localTime=0;
    private DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private int getTime {
        get {
            return (int)(DateTime.UtcNow - epochStart).TotalSeconds;
        }
    }

	public string houseadslink {
		get
		{
			// The setting HOUSE_ADS_URL points the game at another copy of the house-ads server.
			return Environment.GetEnvironmentVariable("HOUSE_ADS_URL") ?? ((Application.platform==RuntimePlatform.IPhonePlayer)?"http://ios.adserver.example":"http://android.adserver.example");
		}
	}
	
	public string houseadslinkbanner {
		get
		{
			return (Application.platform==RuntimePlatform.IPhonePlayer)?"http://ios.adserver.example":"http://android.adserver.example";
		}
	}
	
	Texture2D bannerimg;
	
	protected override void CustomAwake ()
    {
        CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(() => {
            Priority_Ad = showadcompany;
            init_ads();
        });
    }

	internal UnityEngine.UI.Image instImage;
	internal GameObject instcanvas;
	
	string bannerLink;
	string spotid;
	string adid;
	internal string[] adCompanies;
	internal int adcounter;
	
	internal string admobAdsid;
	internal string unityAdsid;
	internal string FBAdsid;

    internal bool isLoadingAdCodes;

    public void loadAdCodes() {
        isLoadingAdCodes = true;
        StartCoroutine(loadAdCodesEnum());
    }

    IEnumerator loadAdCodesEnum() {
        WWW www = new WWW(houseadslink+"/loadbanner.php?bid="+CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId);
        
        yield return www;
        print("loadAdCodes "+houseadslink+"/loadbanner.php?bid="+CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId+" / "+www.text);
        if (String.IsNullOrEmpty(www.error) && !String.IsNullOrEmpty(www.text)) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(www.text);
            XmlNodeList bannerinfo=doc.SelectNodes("banner");

            if (CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.adMobInterstitial==null)
                CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.adMobInterstitial= new LocalDataObject.PlatformValues();
            if (CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.unityAds==null)
                CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.unityAds= new LocalDataObject.PlatformValues();

            CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.adMobInterstitial.platformValue = bannerinfo[0].SelectSingleNode("adadmobid").InnerXml;
            CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.unityAds.platformValue = bannerinfo[0].SelectSingleNode("adunityid").InnerXml;
            
            print("Zenmerex Games adMobInterstitial"+CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.adMobInterstitial.platformValue);
            print("Zenmerex Games unityAds"+CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.unityAds.platformValue);
        }
        isLoadingAdCodes=false;
    }

	public void showad() {
		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(() => {
			LoadAd();
		});
	}

	public void showadmob() {
		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(() => {
			change_priority(1);
			LoadAd();
		});
	}

	public void showunity() {
		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(() => {
			change_priority(2);
			LoadAd();
		});
	}

	public void showownad()
	{
        if (localTime<getTime)
        {
            localTime=getTime+1800;
			CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(() => {
				change_priority(3);
				LoadAd();
			});
        }
	}

	public void showpagead()
	{
		
		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(() => {
			change_priority(5);
			LoadAd();
		});
	}

	public void showfbad()
	{
		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(() => {
			change_priority(4);
			LoadAd();
		});
	}
	
	bool isAppInstalled( string bundleID  ) { 
		#if UNITY_ANDROID&&!UNITY_EDITOR
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject curActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = curActivity.Call<AndroidJavaObject>("getPackageManager");
		
		Debug.Log (" ********LaunchOtherApp " + bundleID);
		AndroidJavaObject launchIntent = null;
		//if the app is installed, no errors. Else, doesn't get past next line
		try
		{
			launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage",bundleID);
		}
		catch (Exception ex)
		{
			Debug.Log("exception"+ex.Message);
		}
		
		if (launchIntent == null)
		{
			//Application is NOT installed
			return false;
		}
		else
		{
			//Application IS installed            
			
			return true;
		}
		
		#endif
		return false;
	}


	public void clicked()
	{
		print ("click");
		StartCoroutine(makeclick());
	}

	public void closenow()
	{
		Time.timeScale=1;
		StartCoroutine(removenowdelay());
	}
	
	IEnumerator removenowdelay()
	{
		yield return new WaitForSeconds(0.05f);
		instcanvas.SetActive(false);
		Destroy(instcanvas);
	}
	
	IEnumerator makeclick()
	{
		WWW www = new WWW(houseadslink+"/loadbanner.php?clicked=1&spotid="+spotid+"&adid="+adid+"&bid="+CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId+"&deviceid="+SystemInfo.deviceUniqueIdentifier);
		yield return www;
		Application.OpenURL(bannerLink);
		closenow();
	}

	IEnumerator installcheck()
	{
		WWW www = new WWW(houseadslink+"/loadbanner.php?installcheck=1&spotid="+spotid+"&adid="+adid+"&bid="+CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId+"&deviceid="+SystemInfo.deviceUniqueIdentifier);
		yield return www;
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(www.text);
		XmlNodeList bannerinfo=doc.SelectNodes("banner");
		adcounter=int.Parse(bannerinfo[0].SelectSingleNode("adcounter").InnerXml);
		admobAdsid=bannerinfo[0].SelectSingleNode("adadmobid").InnerXml;
		print("installcheck "+admobAdsid);
		unityAdsid=bannerinfo[0].SelectSingleNode("adunityid").InnerXml;
		FBAdsid=bannerinfo[0].SelectSingleNode("adfbid").InnerXml;
		adCompanies=bannerinfo[0].SelectSingleNode("showadcompany").InnerXml.Split(","[0]);
		
		showadcompany = int.Parse(adCompanies[0]);
		closenow();
	}
	
	IEnumerator impressionok()
	{
		WWW www = new WWW(houseadslink+"/loadbanner.php?impressieok=1&spotid="+spotid+"&adid="+adid+"&bid="+CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId+"&deviceid="+SystemInfo.deviceUniqueIdentifier);
		
		yield return www;
	}


	public IEnumerator loadbanner (int start=0)
	{
		WWW www = new WWW(houseadslink+"/loadbanner.php?load="+start+"&bid="+CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId+"&deviceid="+SystemInfo.deviceUniqueIdentifier);
		yield return www;
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(www.text);
		XmlNodeList bannerinfo=doc.SelectNodes("banner");
		
		
		
		adCompanies=bannerinfo[0].SelectSingleNode("showadcompany").InnerXml.Split(","[0]);

		showadcompany = int.Parse(adCompanies[0]);


		admobAdsid=bannerinfo[0].SelectSingleNode("adadmobid").InnerXml;
		print("loadbanner "+admobAdsid);
		unityAdsid=bannerinfo[0].SelectSingleNode("adunityid").InnerXml;
		FBAdsid=bannerinfo[0].SelectSingleNode("adfbid").InnerXml;			
		adcounter=int.Parse(bannerinfo[0].SelectSingleNode("adcounter").InnerXml);
		
		if (bannerinfo[0].SelectSingleNode("packed").InnerText=="zero")
		{
			StartCoroutine(installcheck());
			yield break;
		}
		if (!isAppInstalled(bannerinfo[0].SelectSingleNode("packed").InnerText))
		{
		
		WWW wwwimg = new WWW(bannerinfo[0].SelectSingleNode("image").InnerText);
		
		bannerimg = new Texture2D(300, 250, TextureFormat.RGB24, false);
		yield return wwwimg;
		
		wwwimg.LoadImageIntoTexture(bannerimg);
		
		
		Sprite imagespr = Sprite.Create(bannerimg, new Rect(0, 0, bannerimg.width, bannerimg.height), new Vector2(0.5f, 0.5f));
		instImage.sprite = imagespr;
		instcanvas.SetActive(true);
		
		Time.timeScale=0;
		
		spotid=bannerinfo[0].SelectSingleNode("spotid").InnerText;
		adid=bannerinfo[0].SelectSingleNode("adid").InnerText;
		bannerLink=bannerinfo[0].SelectSingleNode("link").InnerText;
			var cur_time = (System.DateTime.UtcNow - epochStart).TotalSeconds;
			PlayerPrefs.SetInt("vginstshowtimeout",(int)cur_time+int.Parse(bannerinfo[0].SelectSingleNode("showtimeout").InnerText)*60);
		
		StartCoroutine(impressionok());
		}
		else
		{
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(loadbanner(start+1));
		}
	}
	
	
	// #### AD PROVIDER ADAPTER ####

	//Ad preloaded yes/no
	bool admobadspreloaded = false;
	
	public static int Priority_Ad = 1;
	
	internal int showadcompany = 1; // 1 showad // 2= unityad //3= own
	
	//VERSION 2.0 - change_priority // VERSION 2.0 - Loading priority (which addiction is loaded the first)
	public void change_priority(int num) {
		
		
		Priority_Ad = num;
		
		init_ads();
		
		switch(Priority_Ad) {
		case 1:
			prewarm_ads();
			break;
		default:
			break;
		}
		
	}
	
	//VERSION 2.0 - Admob interstitial preloaded event
	void OnReceiveAdInterstitial() {

		Debug.Log(this.GetType().ToString() + " - OnReceiveAdInterstitial() Fired.");
		
		admobadspreloaded = true;
	}
	
	//VERSION 2.0 - Admob interstitial not loaded
	void OnFailedToReceiveAdInterstitial( string err ) {

		Debug.Log(this.GetType().ToString() + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err );
		
		admobadspreloaded = false;
	}
	
	//VERSION 2.0 - Init ads
	public void init_ads() {

		if(Priority_Ad == 2 && !unityinit) {
			Debug.Log("init unity ad with "+unityAdsid);
			unityinit = true;
		}

		if(Priority_Ad == 4 && !fbainit) {
			fbainit = true;
		}

		//Admob
		if(!admobinit) {
			Debug.Log("init admob with "+admobAdsid);
			admobinit = true;

			prewarm_ads();
		}
	}

	// VERSION 2.0 - next company
	internal int adRequestCount = 0;
	public void nextcompany()
	{
        if (CustomUnitySingletonPersistent<ZenmerexGamesManager>.Instance.adCompanies==null)
            return;
		if (CustomUnitySingletonPersistent<ZenmerexGamesManager>.Instance.adCompanies.Length>1)
		{
			adCompanyIndex++;
			if (adCompanyIndex>=CustomUnitySingletonPersistent<ZenmerexGamesManager>.Instance.adCompanies.Length)
				adCompanyIndex=0;
			change_priority(int.Parse(CustomUnitySingletonPersistent<ZenmerexGamesManager>.Instance.adCompanies[adCompanyIndex]));
		}
	}

	//VERSION 2.0 - Prewarm ads
	int adCompanyIndex=0;
	public void prewarm_ads() {
		StartCoroutine(Delay_ads(ad_reload_time));
	}

	float ad_reload_time = 0f;
	System.Collections.IEnumerator Delay_ads(float T) {
		yield return new WaitForSeconds(T);
	
		ad_reload_time = 4f;
	}

	public void showadmobdirect() {
		print ("Admob status " + admobadspreloaded);
	}


	//VERSION 2.0 - LOAD ad fall.
	
	internal bool unityinit = false;
	internal bool fbainit = false;
	internal bool admobinit = false;
	
	public void LoadAd () {

        adRequestCount++;
        if (CustomUnitySingletonPersistent<ZenmerexGamesManager>.Instance.adcounter<=adRequestCount)
        {
        adRequestCount = 0;
		switch(Priority_Ad) {
		case 1:
				show_admob();
			break;
		case 2:
				show_unityads();
			break;
		case 3:
            show_Own_ad();
			break;
        case 4:
            show_fb();
            break;
        case 5:
            show_page_ad();
            break;
        case 6:
            break;
        default:
            show_admob();
			break;
        }
        }

        nextcompany();
	}

	//VERSION 2.0 - Admob
	//Show Admob Ad - if preloaded yet.
	public void show_admob() {
        print ("Admob status " + admobadspreloaded);
        if( admobadspreloaded ) {

			admobadspreloaded = false;
		}
		prewarm_ads();
	}
	
	public void show_fb() {
        prewarm_ads();
    }

    public void show_page_ad()
    {
        Instantiate(Resources.Load("vg_ownpagead"));
    }
	
	public void show_unityads() {
        PersistentLocalSingleton<UnityAdsManager>.Instance.showVideo("Zenmerex", null);

    }
	
	//VERSION 2.0 - own ads
	public void show_Own_ad()
    {
        GameObject newAd = Instantiate(Resources.Load("ZenmerexGames_ownha")) as GameObject;
        instcanvas = newAd;
        instImage = newAd.GetComponentInChildren<UnityEngine.UI.Image>(true);
        StartCoroutine(loadbanner());
	}
		// #### AD PROVIDER ADAPTER ####

}
