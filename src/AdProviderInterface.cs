/*
 * Contract that an ad network adapter fulfils: query and show banners, interstitials and
 * placement-keyed reward videos, with callbacks for click, close and reward.
 */
using System;

public interface AdProviderInterface
{
    bool hasBanner();

    void showBanner(string bannerAlignment, Action onClick);

    void hideBanner();

    bool hasInterstitial();

    void showInterstitial(Action onClick, Action onClose);

    bool hasVideo(string placement);

    void showVideo(string placement, Action onReward);
}
