/*
 * Adapts Unity Ads to AdProviderInterface for rewarded video only. CustomStart initializes the SDK
 * with the game ID from local data, hasVideo reports whether a placement is ready, and showVideo
 * plays the placement and maps its result to the reward callback. The banner and interstitial
 * members report nothing available and do nothing.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class UnityAdsManager : PersistentLocalSingleton<UnityAdsManager>, AdProviderInterface
{
	protected override void CustomStart()
	{
		Debug.Log ("UNITY ADS CUSTOM: start" );
		if (Advertisement.isSupported)
		{
			// The second argument turns on test mode in debug builds and in the editor.
			Advertisement.Initialize (CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.unityAds.platformValue, Debug.isDebugBuild || Application.isEditor);
			Debug.Log ("UNITY ADS CUSTOM: try initialized " + Application.platform + "  / " + CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.unityAds.platformValue );
		}
		else
		{
			Debug.Log ("UNITY ADS CUSTOM: Platform not supported!");
		}
	}

	// Banners

	public bool hasBanner()
	{
		return false;
	}

	public void showBanner( string bannerAlignment, System.Action onClickAction )
	{	
	}
		
	public void hideBanner()
	{
	}


	// Interstitial

	public bool hasInterstitial()
	{
		return false;
	}
	
	public void showInterstitial( System.Action onClick, System.Action onClose )
	{
	}
	
	
    public bool hasVideo( string placement)
	{
		 return Advertisement.IsReady( placement );
    }
    public void showVideo(string placement,  System.Action onRewardAction )
	{
        Action onSkipped = null;
        Action onFailed  = null;

        // If the placement is not ready, nothing is shown and onRewardAction is never called.
        if (Advertisement.IsReady(placement)) {
            Advertisement.Show(placement, new ShowOptions
            {
                resultCallback = result => {
                    Debug.Log("Unity Ads : " + result.ToString());
                    switch (result) {
                        case ShowResult.Finished: {
			                // gift youe items
                            if (onRewardAction != null)
                                onRewardAction();
                            break;
                        }
                        // A skip still grants the reward, just as Finished does; only Failed
                        // withholds it.
                        case ShowResult.Skipped: {
                            if (onSkipped != null)
                                onSkipped();
                            // falling to reward view since Skipping an AD mean show reward view
                            if (onRewardAction != null)
                                onRewardAction();
                            break;
                        }
                        case ShowResult.Failed: {
			//view has failed - usually because there is no internet connection, but could also indicate some other issue. Make sure not to reward the player in this case and potentially try again later.;
                            if (onFailed != null)
                                onFailed();
                            break;
                        }
                        // Any other result throws inside the callback, so restartMusic below is
                        // not reached for it.
                        default:
                            throw new ArgumentOutOfRangeException("result");

                    }
                    // Runs after every Finished, Skipped or Failed result to resume the game
                    // music.
                    CustomUnitySingletonPersistent<SoundManager>.Instance.restartMusic();
                }
            });
        }
	}
}
