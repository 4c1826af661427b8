/*
 * Runs the diamond store. Once local data has loaded, it builds one free video button followed by
 * one button per configured diamond pack, priced from the purchase manager or from a default.
 * Every frame it updates the video button's icon and label to show either availability or a
 * countdown. Paid buttons pass their pack to the store manager. The free button plays a rewarded
 * video, and after every third request it blocks videos for ten minutes using Unix-second
 * timestamps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StorePanel : MonoBehaviour
{
    /// <summary>
    /// Number of video requests allowed before the wait begins.
    /// </summary>
    private const int BATCH_SIZE = 3;

    /// <summary>
    /// Length of the wait in seconds, because getTime counts seconds: 600 is ten minutes.
    /// </summary>
    private const int DELAY_TIME = 600;

    public UIDynamicTable buttonsDiamondsTable;

    public GameObject removeAdsLabel;

    private int videoAdIndex;

    /// <summary>
    /// Unix second until which videos stay blocked; it starts at zero, so videos are open until the
    /// first batch is used up.
    /// </summary>
    private int startAdsTime;

    private DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private void Start()
    {
        CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(initialize);
    }

    private void initialize()
    {
        var storeSettings = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.storeSettings;

        // One extra row for the free video button at index 0, so two packs give three buttons.
        buttonsDiamondsTable.number = storeSettings.diamondPacks.Length + 1;
        buttonsDiamondsTable.refresh();

        for (int buttonIndex = 0; buttonIndex < buttonsDiamondsTable.elementsList.Count; buttonIndex++)
        {
            ItemButtonStore storeButton = buttonsDiamondsTable.elementsList[buttonIndex].GetComponent<ItemButtonStore>();

            if (buttonIndex == 0)
            {
                storeButton.setButton(storeSettings.videoAdsRewardDiamonds + "x", "FREE", 0);
            }
            else
            {
                // Button i maps to pack i - 1 because row 0 is the video button.
                string productId = storeSettings.diamondsPacksName(buttonIndex - 1);
                UM_InAppProduct product = SA_Singleton<UM_InAppPurchaseManager>.Instance.GetProductById(productId);

                if (product != null)
                {
                    print("Item " + productId + " price: " + product.LocalizedPrice + " / " + product.ActualPrice + " / " + product.CurrencyCode);
                }

                // Falls back to the configured default price plus a dollar sign when the product
                // is missing or has no localized price.
                string price = product != null && !string.IsNullOrEmpty(product.LocalizedPrice)
                    ? product.LocalizedPrice
                    : storeSettings.diamondPacks[buttonIndex - 1].defaultPrice + " $";

                storeButton.setButton(storeSettings.diamondPacks[buttonIndex - 1].value + "x", price, buttonIndex);
            }

            int index = buttonIndex;
            buttonsDiamondsTable.elementsList[buttonIndex].GetComponent<Button>().onClick.AddListener(() => clickDiamondButton(index));
        }
    }

    private void Update()
    {
        ItemButtonStore videoButton = buttonsDiamondsTable.elementsList[0].GetComponent<ItemButtonStore>();

        // Icon index 1 means a video can be shown now; 0 means it cannot.
        bool videoReady = PersistentLocalSingleton<GlobalAdManager>.Instance.hasVideo("rewardedVideo") && startAdsTime < getTime;
        videoButton.icon.index = videoReady ? 1 : 0;

        if (startAdsTime >= getTime)
        {
            // Shows the remaining wait as minutes and seconds, so 125 seconds left reads WAIT FOR:
            // 02:05.
            TimeSpan wait = TimeSpan.FromSeconds(startAdsTime - getTime);
            videoButton.localPriceLabel.text = "WAIT FOR: " + string.Format("{0:D2}:{1:D2}", wait.Minutes, wait.Seconds);
        }
        else
        {
            videoButton.localPriceLabel.text = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localizedText("WatchVideo", true);
        }

        if (DataManager.Instance.persistentObject.analyticsUserType)
        {
            removeAdsLabel.SetActive(false);
        }
    }

    public void clickDiamondButton(int index)
    {
        var storeSettings = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.storeSettings;

        if (index != 0)
        {
            PersistentLocalSingleton<StoreManager>.Instance.buyDiamondPack(index - 1, storeSettings.diamondPacks[index - 1].value);
            return;
        }

        if (!PersistentLocalSingleton<GlobalAdManager>.Instance.hasVideo("rewardedVideo") || startAdsTime >= getTime)
        {
            return;
        }

        PersistentLocalSingleton<GlobalAdManager>.Instance.showVideoAds(() =>
        {
            print("Receive reward!");
            // Diamonds are added only in the reward callback, so a video that grants no reward
            // adds nothing.
            DataManager.Instance.persistentObject.diamonds += CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.storeSettings.videoAdsRewardDiamonds;
        }, "rewardedVideo");

        // The count rises when a video is requested, not when it is rewarded. The third request
        // sets the deadline to now plus 600 and resets the count to zero.
        videoAdIndex++;
        if (videoAdIndex >= BATCH_SIZE)
        {
            startAdsTime = getTime + DELAY_TIME;
            videoAdIndex = 0;
        }
    }

    private int getTime
    {
        get { return (int)(DateTime.UtcNow - epochStart).TotalSeconds; }
    }

    public void resetTransactions()
    {
        SA_Singleton<UM_InAppPurchaseManager>.Instance.RestorePurchases();
    }
}
