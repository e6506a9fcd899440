/*
 * Drives in-game banners and prompts based on the main cat's events and its shared theft count.
 * Start waits until ItemManager and the main cat exist, then hooks banner handlers onto the cat's
 * events. Ad banners appear after a short delay and then repeat every 130 seconds while the cat
 * stays hidden. The new-cat banner pulses its scale before hiding itself. The sale banner reads
 * its price text from AndroidPurchaseManager.Prices. Rate-us choices are stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class BannerManagger : MonoBehaviour
{
    public GameObject AdBanner;
    public GameObject AdBellBanner;
    public GameObject BuyCatBanner;
    public GameObject BFDNewCat;
    public GameObject RateUs;
    public GameObject SaleBanner;
    public GameObject SaleCross;
    public UnityEngine.UI.Text SaleText;
    public string AndroidSaleSKU;

    public string iOSSaleSKU;

    public static BannerManagger instance;

    /// <summary>
    /// Holds the running repeat routine so a new ad banner can stop the old loop, which keeps only
    /// one loop alive.
    /// </summary>
    IEnumerator AdBannerNum;
	IEnumerator Start()
	{
		if (instance == null)
		{
			instance = this;
		}
        // Cat.maincat and ItemManager.instance may be set later than this Start, so subscribing
        // waits frame by frame until both exist.
        while (ItemManager.instance == null || Cat.maincat == null)
        {
            yield return null;
        }
		Cat.maincat.CatItemTaken += TryShowNewCatBanner;
        Cat.maincat.CatItemTaken += TryEnableSaleBanner;
		Cat.maincat.CatSendedEvent += TryShowAdBanner;
		Cat.maincat.CatReturnedEvent += HideAdBanner;
		Cat.maincat.CatSkinBought += EnableBFDCatBanner;
		Cat.maincat.CatSkinBoughtHidden += EnableBFDCatBannerNoDelay;

	}

    void TryEnableSaleBanner()
    {
        // Fires on every 20th theft (20, 40, ...). A count of 0 is excluded because 0 % 20 is also
        // 0.
        if (Cat.TheftCount != 0 && Cat.TheftCount % 20 == 0)
        {
            EnableSaleBanner();
        }
    }
    public void EnableSaleBanner()
    {
        // The close cross is hidden first and comes back 2 s after the banner appears. If the sale
        // price is not known yet, no banner is shown.
        SaleCross.SetActive(false);
        if (AndroidPurchaseManager.instance.Prices != null)
        {

            if (AndroidPurchaseManager.instance.Prices.ContainsKey(AndroidSaleSKU))
            {
                SaleText.text = AndroidPurchaseManager.instance.Prices[AndroidSaleSKU];
                StartCoroutine(EnableSaleBannerDelay());
            }

        }
    }

    /// <summary>
    /// The banner appears 1.8 s after the call and its cross at 3.8 s.
    /// </summary>
    IEnumerator EnableSaleBannerDelay()
    {
        yield return new WaitForSeconds(1.8f);
            SaleBanner.SetActive(true);
            yield return new WaitForSeconds(2f);
            SaleCross.SetActive(true);
       
    }
    public void EnableAdBanner()
    {
        // Ad banners and the buy-cat banner are never shown together; each enable call hides the
        // other kind.
        DisableBuyCatBanner();
        AdBanner.SetActive(true);
    }
    public void EnableAdBell()
    {
        DisableBuyCatBanner();
        AdBellBanner.SetActive(true);
    }
    public void HideAdBanner()
    {
        AdBanner.SetActive(false);
        AdBellBanner.SetActive(false);
    }
    public void EnableBuyCatBanner()
    {
        HideAdBanner();
        if (BuyCatBanner != null)
        {
            BuyCatBanner.SetActive(true);
        }
    }
    public void DisableBuyCatBanner()
    {
        if (BuyCatBanner != null)
        {
            BuyCatBanner.SetActive(false);
        }
    }
    public void EnableBFDCatBanner()
    {
        if(!PlayerPrefs.HasKey("FIRSTBUYCAT"))
        {
          AnaliticsEvents.TutorrialEvent("Tutorial9");
          PlayerPrefs.SetInt("FIRSTBUYCAT", 1);
        }
        StartCoroutine(DisableBannerAfterTime());
    }
    public void EnableBFDCatBannerNoDelay()
    {
        if (!PlayerPrefs.HasKey("FIRSTBUYCAT"))
        {
            AnaliticsEvents.TutorrialEvent("Tutorial9");
            PlayerPrefs.SetInt("FIRSTBUYCAT", 1);
        }
        StartCoroutine(DisableBannerNoDelay());
    }
    /// <summary>
    /// Pulses the banner: 1.05 scale for 0.04 s, 1.0 for 1.4 s, 1.05 again for 0.04 s, then 1.0 for
    /// 0.05 s, so about 1.53 s in all. A hidden ad banner is offered again afterwards, subject to
    /// TryShowAdBanner's checks.
    /// </summary>
    IEnumerator DisableBannerNoDelay()
    {
        bool WasAdActive = false;
        if (AdBanner.activeInHierarchy)
        {
            WasAdActive = true;
            AdBanner.SetActive(false);
        }
        BFDNewCat.SetActive(true);
        BFDNewCat.transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
        yield return new WaitForSeconds(0.04f);
        BFDNewCat.transform.localScale = new Vector3(1f, 1f, 1f);
        yield return new WaitForSeconds(1.4f);
        BFDNewCat.transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
        yield return new WaitForSeconds(0.04f);
        BFDNewCat.transform.localScale = new Vector3(1f, 1f, 1f);
        yield return new WaitForSeconds(0.05f);
        BFDNewCat.SetActive(false);
        InventoryManager.instance.EnableNewCatShare();
        if(WasAdActive)
        {
            TryShowAdBanner();
        }
    }
    public void HideBFDCatBanner()
    {
        BFDNewCat.SetActive(false);
    }
    /// <summary>
    /// Same pulse as DisableBannerNoDelay after a 2 s wait, but it does not touch the ad banner or
    /// the share option.
    /// </summary>
    IEnumerator DisableBannerAfterTime()
    {
        yield return new WaitForSeconds(2f);
        BFDNewCat.SetActive(true);
        BFDNewCat.transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
        yield return new WaitForSeconds(0.04f);
        BFDNewCat.transform.localScale = new Vector3(1f, 1f, 1f);
        yield return new WaitForSeconds(1.4f);
        BFDNewCat.transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
        yield return new WaitForSeconds(0.04f);
        BFDNewCat.transform.localScale = new Vector3(1f, 1f, 1f);
        yield return new WaitForSeconds(0.05f);
        HideBFDCatBanner();

    }
    public void TryShowAdBanner()
    {
        // Ads start after the 7th theft. The rate prompt shows on multiples of 6 above 10, so at
        // 12, 18, 24 and so on.
        if (Cat.TheftCount > 6)
        {
            if (Cat.TheftCount > 10)
            {
                if (Cat.TheftCount % 6 == 0)
                {
                    EnableRate();
                }
            }
            if (Advertisement.IsReady())
            {
				if (!AdBanner.activeInHierarchy)
				{
                    StartCoroutine(ShowAddBannerDelay());
				}
            }
        }
    }

    IEnumerator TryShowAdBannerRoutine()
    {
        // The state is checked before each 130 s wait. The loop ends on the first check after the
        // cat leaves the hidden state, and it does not stack a banner on one already shown.
        while (Cat.maincat.currentState == eCatState.Hidden)
        {
            yield return new WaitForSeconds(130f);
            if (!AdBanner.activeInHierarchy && !AdBellBanner.activeInHierarchy)
            {
                if (Cat.maincat.currentState == eCatState.Hidden && Advertisement.IsReady())
                {
                    StartCoroutine(ShowAddBannerDelay());
                    
                }
            }
        }
    }
    IEnumerator ShowCatBuyBannerDelay()
    {
        yield return new WaitForSeconds(1.2f);
        EnableBuyCatBanner();
    }

	IEnumerator ShowAddBannerDelay()
	{
		yield return new WaitForSeconds(1.2f);
        PlayerPrefs.SetInt("lockgemui", 1);	
        // Random.Range with ints returns 0 to 99, so 16 of 100 values pick the bell version, a 16%
        // chance.
        if (Random.Range(0, 100) < 16)
        {
			EnableAdBell();
		}
		else {
			EnableAdBanner();
		}
        if (AdBannerNum != null)
        {
            StopCoroutine(AdBannerNum);
        }

        AdBannerNum = TryShowAdBannerRoutine();
        StartCoroutine(AdBannerNum);
  	}
    void TryShowNewCatBanner()
    {
        // Needs at least 1000 coins and a theft count that is a multiple of 3 above 3, for example
        // 6, 9 or 12.
        if (ItemManager.instance.GetCoins() > 999)
        {
            if (Cat.TheftCount > 3)
            {
                if (Cat.TheftCount % 3 == 0)
                {
                    StartCoroutine(ShowCatBuyBannerDelay());
                }
            }
        }
    }

    public void EnableRate()
    {
        if (!PlayerPrefs.HasKey("RateLocked"))
        {
            RateUs.SetActive(true);
        }
    }
    public void Rate()
    {
        // RateLocked blocks EnableRate from then on. RemindLater leaves it unset, so the prompt
        // can show again on a later multiple of 6.
        PlayerPrefs.SetInt("RateLocked", 1);
        AnaliticsEvents.RateUsGood();
        CloseRate();
        AndroidNativeUtility.OpenAppRatingPage("https://play.google.com/store/apps/details?id=YOUR_APP_PACKAGE");
    }
    public void DontRate()
    {
        AnaliticsEvents.RateUsBad();
        PlayerPrefs.SetInt("RateLocked", 1);
        CloseRate();
    }
    public void RemindLater()
    {
        AnaliticsEvents.RateUsLater();
        CloseRate();
    }
    public void CloseRate()
    {
        RateUs.SetActive(false);
    }
}
