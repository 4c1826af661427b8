using UnityEngine;
using System;
using System.Collections.Generic;

public class SocialManager : PersistentLocalSingleton<SocialManager>
{
	string CALNENIA_PAGE_ANDROID = "fb://page/000000000000000";
	string CALNENIA_PAGE_IPHONE = "fb://profile/000000000000000";
	string CALNENIA_PAGE_URL = "http://facebook.com/Calnenia/";
	
    // Use this for initialization
    protected override void CustomStart () {
		SPFacebook.OnInitCompleteAction += OnPluginFacebookInit;
	}

	private System.Action onFacebookInit;
	private System.Action onFacebookLogin;
	
	public void facebookInit(System.Action onComplete = null){
#if !UNITY_EDITOR
		onFacebookInit = onComplete;

		if(!SPFacebook.Instance.IsInited)
			SPFacebook.Instance.Init();
		else if(onFacebookInit != null){
			onFacebookInit();
			onFacebookInit = null;
		}
#endif
	}
	
	public void facebookLogin(System.Action onComplete = null){
#if !UNITY_EDITOR
		facebookInit(()=>{
			onFacebookLogin = onComplete;
			
			if(!SPFacebook.Instance.IsLoggedIn)
				SPFacebook.Instance.Login();
			else if(onFacebookLogin != null){
				onFacebookLogin();
				onFacebookLogin = null;
			}
		});
#endif
	}

	private void OnPluginFacebookInit(){
		Debug.Log("FB init finished");
		
		if(onFacebookInit != null){
			onFacebookInit();
			onFacebookInit = null;
		}
	}
	
	private void OnFocusChanged(bool focus){
	}
	
	public void shareOnTwitter(){
		string twitterMessage = "Play this awesome game: " + CustomUnitySingletonPersistent<LocalDataManager>.Instance.appNameTitle + "   #" + CustomUnitySingletonPersistent<LocalDataManager>.Instance.shortBundleIdentifier;
		SPShareUtility.TwitterShare(twitterMessage);
	}
	
	public void likePage(){
		if(Application.isEditor || Application.isWebPlayer) 
			Application.OpenURL(CALNENIA_PAGE_URL);
		else if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			AnalyticsManager.Instance.SendEventHit("SocialAction", new Dictionary<string, object>() { { "Action", "facebook_click" } });

			facebookLogin(() => {
                AnalyticsManager.Instance.SendEventHit("SocialAction", new Dictionary<string, object>() { { "Action", "facebook_login" } });

				Application.OpenURL (Application.platform == RuntimePlatform.Android ? CALNENIA_PAGE_ANDROID : CALNENIA_PAGE_IPHONE);
			});
		}
	}
}
