/*
 * Shows rewarded Unity Ads videos on request and grants a reward when a video finishes: either
 * forcing the main cat to return or adding 50 coins. The WaitForAdAndEnable coroutine dims
 * AdsButton to half alpha and clears isAdReady, then polls until Advertisement.IsReady reports
 * true, restores full opacity and sets the flag. Both show methods proceed only while the flag is
 * set, and they restart that poll right after calling Show. Whatever the result, the ad callback
 * schedules WaitTryAdBanner, which asks BannerManagger to show a banner six seconds later.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using UnityEngine.UI;

public class adsmanager : MonoBehaviour 
{
    private const string gameId = "YOUR_GAME_ID";
    private const string iOSID = "YOUR_IOS_GAME_ID";

    /// <summary>
    /// Set by the first adsmanager to run Start; later instances leave it unchanged and are not
    /// destroyed.
    /// </summary>
    public static adsmanager instance;
    public Image AdsButton;
    /// <summary>
    /// Handle to the running readiness poll so it can be stopped before a new one starts; the
    /// coroutine sets it back to null when it finishes.
    /// </summary>
    IEnumerator AdRoutine;
    IEnumerator BannerRoutine;
    /// <summary>
    /// Gate checked by both show methods; only WaitForAdAndEnable sets it.
    /// </summary>
    bool isAdReady = false;


    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (Advertisement.isSupported)
        {
            // Initialization is skipped on unsupported platforms, but the readiness poll below
            // still starts.
            Advertisement.Initialize(gameId);
        }
        AdRoutine = WaitForAdAndEnable();
        StartCoroutine(AdRoutine);
    }

    public void ShowAdReturnCat()
    {
       
            // When no ad is ready this method does nothing at all, unlike ShowAdGainMoney, which
            // restarts the poll.
            if (isAdReady)
            {
                ShowOptions options = new ShowOptions();
                // Runs after the ad closes; only Finished grants the reward, while Failed and
                // Skipped just schedule the banner.
                options.resultCallback = result =>
                {
                    switch (result)
                    {
                        case ShowResult.Failed:
                            break;
                        case ShowResult.Finished:
                            Cat.maincat.ForceCatReturn();
                            AnaliticsEvents.WatchAdBell();
                            SoundManager.instance.PlaySound("Bell");
                            break;
                        case ShowResult.Skipped:
                            break;

                    }
                    if (BannerRoutine != null)
                        BannerRoutine = null;

                    BannerRoutine = WaitTryAdBanner();
                    StartCoroutine(BannerRoutine);

                };

                Advertisement.Show(null, options);

                // Restarting the poll right away dims the button while the ad plays and keeps it
                // dim until the next ad is ready.
                if (AdRoutine != null)
                    StopCoroutine(AdRoutine);

                AdRoutine = WaitForAdAndEnable();
                StartCoroutine(AdRoutine);
            }
        
    }

    public void ShowAdGainMoney()
    {
        if (isAdReady)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = result =>
            {
                switch (result)
                {
                    case ShowResult.Failed:
                        break;
                    case ShowResult.Finished:
                        ItemManager.instance.AddCoins(50);

                        SoundManager.instance.PlaySound("Coin get");
                        break;
                    case ShowResult.Skipped:
                        break;

                }
                if (BannerRoutine != null)
                    BannerRoutine = null;

                BannerRoutine = WaitTryAdBanner();
                StartCoroutine(BannerRoutine);
            };

            Advertisement.Show(null, options);

            if (AdRoutine != null)
                StopCoroutine(AdRoutine);

            AdRoutine = WaitForAdAndEnable();
            StartCoroutine(AdRoutine);
        }
        else
        {
            // With no ad ready, the poll is restarted so the button stays dimmed and the flag is
            // rechecked.
            if (AdRoutine != null)
                StopCoroutine(AdRoutine);

            AdRoutine = WaitForAdAndEnable();
            StartCoroutine(AdRoutine);
        }


    }

    IEnumerator WaitTryAdBanner()
    {
        // Waits six seconds after an ad result, then skips the banner if no BannerManagger
        // instance exists.
        yield return new WaitForSeconds(6);
        if(BannerManagger.instance != null)
        BannerManagger.instance.TryShowAdBanner();
        BannerRoutine = null;
    }

    IEnumerator WaitForAdAndEnable()
    {
        isAdReady = false;
        AdsButton.color = new Color(1, 1, 1, 0.5f);
        // Waits 0.1 s once, then checks readiness every frame until it becomes true.
        yield return new WaitForSeconds(0.1f);
        while (!Advertisement.IsReady())
        {

            yield return null;
        }
        AdsButton.color = new Color(1, 1, 1, 1);
        isAdReady = true;
        AdRoutine = null;

    }
}
