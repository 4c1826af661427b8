/*
 * Implements AdProviderInterface with nothing available: each has method returns false and each
 * show or hide method does nothing, so callers that check availability first never show a Vungle
 * ad.
 */
using UnityEngine;

public class VungleCustomManager : PersistentLocalSingleton<VungleCustomManager>, AdProviderInterface
{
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
	
    public bool hasVideo( string placement )
	{
		return false;
    }
    
    public void showVideo( string placement, System.Action onRewardAction )
	{
	}

}
