/*
 * Connects to Google Play billing and Play Games services, shows localized store prices, and
 * grants gems or coins for finished purchases. Billing runs as a chain of one-shot event handlers:
 * Start loads the store, setup success requests product details, and their arrival fills Prices
 * and the price labels. A purchase is consumed as soon as it succeeds, and the currency is granted
 * only when the consume succeeds. Score reports made while offline wait on the shared lockSend
 * flag until a connection attempt reports back. The static handlers reach scene objects through
 * the static instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class AndroidPurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start; the static billing callbacks and other scripts use it to reach this component.
    /// </summary>
    public static AndroidPurchaseManager instance = null;

    /// <summary>
    /// Maps SKU to localized price text. It stays null until product details arrive, so callers
    /// must check for null first.
    /// </summary>
    public Dictionary<string, string> Prices;

    /// <summary>
    /// Parallel to PriceLabels, and its index order sets the gem amount in OnProductConsumed, so it
    /// needs at least four entries.
    /// </summary>
    public string[] CoinSKUS;
    public string SaleONESKU;
    public Text[] PriceLabels;

    private static bool _isInited                        = false;

    /// <summary>
    /// True only until the first connection result arrives, so only a cancel on that first attempt
    /// sets the LockPlayService opt-out.
    /// </summary>
    bool OnStart = true;

    void Start() {
        instance = this;
        // These events are static, so each Start adds the handlers again; the billing callbacks
        // below use instance rather than this.
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

		SA_Singleton<AndroidInAppPurchaseManager>.Instance.loadStore();
        // A stored LockPlayService key means the player cancelled sign-in before, so no automatic
        // connection is tried.
        if (!PlayerPrefs.HasKey("LockPlayService"))
        {
            OnStart = true;
            InitPlayServices();
        }
    }
    /// <summary>
    /// Guards against a second Connect and a duplicate result subscription while one attempt is
    /// still pending.
    /// </summary>
    bool tryConnection = false;

    public void InitPlayServices()
    {
        if (!SA_Singleton<GooglePlayConnection>.Instance.IsConnected && !tryConnection)
        {
            tryConnection = true;
            GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
            SA_Singleton<GooglePlayConnection>.Instance.Connect();
        }
        else if (!tryConnection)
        {
            lockSend = false;
        }
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        lockSend = false;
        tryConnection = false;
        // Unsubscribes so that each Connect call gets exactly one result handler.
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        if (result.IsSuccess)
        {
            Debug.Log("Connected!");
        }
        else
        {
            if (OnStart)
            {
                if (result.code == GP_ConnectionResultCode.CANCELED)
                {
                    PlayerPrefs.SetInt("LockPlayService", 1);
                }
            }
            Debug.Log("Cnnection failed with code: " + result.code.ToString());
        }
        OnStart = false;
    }

    public void ShowLeaderBoards()
    {
        // The leaderboard UI only opens when already connected; otherwise this call only starts a
        // connection and the player must tap again.
        if (!SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            InitPlayServices();
        }
        else
        {
            SA_Singleton<GooglePlayManager>.Instance.ShowLeaderBoardsUI();
        }
    }

    public void ReportScore(int Score)
    {
        if (SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById("YOUR_LEADERBOARD_ID", Score);
        }
        else if (!PlayerPrefs.HasKey("LockPlayService"))
        {
            lockSend = true;
            StartCoroutine(LockScoreSubmit(Score));
            instance.InitPlayServices();
             
        }
    }

    /// <summary>
    /// Polls once per frame until the connection result clears lockSend, then submits only if the
    /// attempt succeeded. A failed attempt drops the score.
    /// </summary>
    IEnumerator LockScoreSubmit(int Score)
    {
        while (lockSend)
        {
            yield return null;
        }
        if (SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
        {
            SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById("YOUR_LEADERBOARD_ID", Score);
        }
    }

	/// <summary>
	/// ID indexes CoinSKUS; with billing disconnected the call does nothing.
	/// </summary>
	public void  TryPurchase(int ID) {
		if(SA_Singleton<AndroidInAppPurchaseManager>.Instance.IsConnected) {
			                                                                     
			SA_Singleton<AndroidInAppPurchaseManager>.Instance.Purchase(instance.CoinSKUS[ID]);
            AnaliticsEvents.ClickPurchaseButton();

		}
	}
    public void TryPurchaseSKU(string iSKU)
    {
        if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.IsConnected)
        {

            SA_Singleton<AndroidInAppPurchaseManager>.Instance.Purchase(iSKU);
            AnaliticsEvents.ClickPurchaseButton();

        }
    }
    bool lockSend;

	/// <summary>
	/// Assumes PriceLabels is at least as long as CoinSKUS. SKUs missing from Prices keep their
	/// current label text.
	/// </summary>
	void DrawLabels() {

		for(int i = 0; i < CoinSKUS.Length; i++) {
			if(Prices.ContainsKey(CoinSKUS[i]))  {

                PriceLabels[i].text = Prices[CoinSKUS[i]];

            } else {
				Debug.Log("Could ont find " + CoinSKUS[i] + " price");
			}
		}
	}

    private static void OnBillingConnected(BillingResult result) {
        // Removes itself so it runs once per subscription. On failure product details are never
        // requested and Prices stays null.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess) {

            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinished;
			SA_Singleton<AndroidInAppPurchaseManager>.Instance.retrieveProducDetails();
        }
        Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
    }

    public void LoadAndWriteProducts(AndroidInventory inv)
    {
        Debug.Log("Drawing Prices: " + inv.Products.Count);
        instance.Prices = new Dictionary<string, string>();
        for (int i = 0; i < inv.Products.Count; i++)
        {
            Debug.Log("PRICE :" + inv.Products[i].LocalizedPrice);
            // Dictionary.Add throws if the inventory lists the same SKU twice.
            instance.Prices.Add(inv.Products[i].SKU, inv.Products[i].LocalizedPrice);
        }
        instance.DrawLabels();

    }
    private static void OnRetriveProductsFinished(BillingResult result) {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinished;

        if (result.isSuccess) {

            _isInited = true;
            instance.LoadAndWriteProducts(SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory);

        }
        Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);

    }
    private static void OnProductPurchased(BillingResult result) {

        if (result.isSuccess) {
            // Consumes right away so the product can be bought again; the reward is given in
            // OnProductConsumed.
            OnProcessingPurchasedProduct(result.purchase);
        }
        Debug.Log("Purchased Responce: " + result.response.ToString() + " " + result.message);
    }
    private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
        SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(purchase.SKU);
       
    }
    /// <summary>
    /// Rewards by SKU: CoinSKUS[0] to [3] give 10, 25, 70 and 200 gems, and SaleONESKU gives 20
    /// gems plus 1000 coins. Analytics are skipped when product details are missing, but the reward
    /// is still given.
    /// </summary>
    private static void OnProductConsumed(BillingResult result) {
        if (result.isSuccess) {
           GoogleProductTemplate product = SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.GetProductDetails(result.purchase.SKU);
           if (result.purchase.SKU == instance.CoinSKUS[0])
           {
               ItemManager.instance.AddAndSaveGems(10);

                if (product != null)
                {
                    AnaliticsEvents.PurchaseIAPONE(product.SKU, (decimal)product.Price, product.PriceCurrencyCode, null, result.purchase.signature);
                }
           }
           if (result.purchase.SKU == instance.CoinSKUS[1])
           {
               ItemManager.instance.AddAndSaveGems(25);

               if (product != null) {
                   AnaliticsEvents.PurchaseIAPTWO(product.SKU, (decimal)product.Price, product.PriceCurrencyCode, null, result.purchase.signature);
               }
           }
           if (result.purchase.SKU == instance.CoinSKUS[2])
           {
               ItemManager.instance.AddAndSaveGems(70);
               if (product != null)
               {
                   AnaliticsEvents.PurchaseIAPTHREE(product.SKU, (decimal)product.Price, product.PriceCurrencyCode, null, result.purchase.signature);
               }
           }
           if (result.purchase.SKU == instance.CoinSKUS[3])
           {
               ItemManager.instance.AddAndSaveGems(200);
               if (product != null)
               {
                   AnaliticsEvents.PurchaseIAPFOUR(product.SKU, (decimal)product.Price, product.PriceCurrencyCode, null, result.purchase.signature);
               }
           }
            if (result.purchase.SKU == instance.SaleONESKU)
            {
                ItemManager.instance.AddAndSaveGems(20);
                ItemManager.instance.AddCoins(1000);
                if (product != null)
                {
                    AnaliticsEvents.PurchaseIAPFOUR(product.SKU, (decimal)product.Price, product.PriceCurrencyCode, null, null);
                }
            }
            // Shown for every successful consume, even for a SKU that matches none of the cases
            // above.
            instance.ThankYou.SetActive(true);
            AnaliticsEvents.PurchaseCompleted();
        }
        Debug.Log("Cousume Responce: " + result.response.ToString() + " " + result.message);
    }
    public GameObject ThankYou;
}
