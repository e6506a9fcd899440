/*
 * Bridges the game to the iOS StoreKit and Game Center plugins. It loads the store, caches
 * localized prices by product Id, fills the coin price labels, starts purchases and grants gems or
 * coins when a purchase completes. Score reporting waits on the lockSend flag, which is cleared
 * when Game Center authentication finishes or when no new connection attempt is started. The score
 * is then reported only if Game Center is initialized. Store callbacks are static and reach the
 * scene object through instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IOSPurchaseManager : MonoBehaviour
{
	public static IOSPurchaseManager instance = null;

	/// <summary>
	/// Maps each product Id to its localized price string, and it is filled once store
	/// initialization succeeds.
	/// </summary>
	public Dictionary<string, string> Prices;

	/// <summary>
	/// Parallel to PriceLabels, so the price of CoinSKUS[i] goes to PriceLabels[i]. The first four
	/// entries also decide the gem amounts in OnTransactionComplete.
	/// </summary>
	public string[] CoinSKUS;

	public Text[] PriceLabels;

	public string SaleONESKU;

	private static bool _isInited = false;

	/// <summary>
	/// Blocks a second Init while an attempt is pending, and ShowLeaderBoards resets it to allow a
	/// retry.
	/// </summary>
	private bool tryConnection;

	/// <summary>
	/// While this is true, LockScoreSubmit holds the score back, frame by frame.
	/// </summary>
	private bool lockSend;

	public GameObject ThankYou;

	private void Start()
	{
		// Only the first Start claims instance, but every copy still subscribes to the static
		// store events.
		if (instance == null)
		{
			instance = this;
		}
		Prices = new Dictionary<string, string>();
		IOSInAppPurchaseManager.OnStoreKitInitComplete += OnStoreKitInitComplete;
		IOSInAppPurchaseManager.OnTransactionComplete += OnTransactionComplete;
		ISN_Singleton<IOSInAppPurchaseManager>.Instance.LoadStore();
	}

	public void InitGameCenter()
	{
		if (!GameCenterManager.IsInitialized && !tryConnection)
		{
			tryConnection = true;
			GameCenterManager.OnAuthFinished += OnAuthFinished;
			GameCenterManager.Init();
		}
		else
		{
			// Either Game Center is already initialized or a connection was already attempted, so
			// any waiting score submit is released.
			lockSend = false;
		}
	}

	public void ShowLeaderBoards()
	{
		if (!GameCenterManager.IsInitialized)
		{
			tryConnection = false;
			InitGameCenter();
		}
		else
		{
			GameCenterManager.ShowLeaderboard("com.daldanex.kleptocats1.minigamescores");
		}
	}

	public void ReportScore(int Score)
	{
		if (!GameCenterManager.IsInitialized)
		{
			lockSend = true;
		}
		StartCoroutine(LockScoreSubmit(Score));
		InitGameCenter();
	}

	private IEnumerator LockScoreSubmit(int Score)
	{
		while (lockSend)
		{
			yield return null;
		}
		// If authentication failed or never finished initializing, the score is dropped.
		if (GameCenterManager.IsInitialized)
		{
			GameCenterManager.ReportScore(Score, "com.daldanex.kleptocats1.minigamescores");
		}
	}

	private void OnAuthFinished(ISN_Result res)
	{
		lockSend = false;
	}

	public void TryPurchase(int ID)
	{
		// ID indexes CoinSKUS, so it must lie within 0..CoinSKUS.Length-1.
		ISN_Singleton<IOSInAppPurchaseManager>.Instance.BuyProduct(instance.CoinSKUS[ID]);
		AnaliticsEvents.ClickPurchaseButton();
	}

	public void TryPurchaseSKU(string iSKU)
	{
		ISN_Singleton<IOSInAppPurchaseManager>.Instance.BuyProduct(iSKU);
		AnaliticsEvents.ClickPurchaseButton();
	}

	private void DrawLabels()
	{
		for (int i = 0; i < CoinSKUS.Length; i++)
		{
			if (Prices.ContainsKey(CoinSKUS[i]))
			{
				PriceLabels[i].text = Prices[CoinSKUS[i]];
			}
			else
			{
				// Labels without a cached price keep their current text.
				Debug.Log("Could ont find " + CoinSKUS[i] + " price");
			}
		}
	}

	private static void OnStoreKitInitComplete(ISN_Result result)
	{
		// Unsubscribes itself, so the price table is built only once.
		IOSInAppPurchaseManager.OnStoreKitInitComplete -= OnStoreKitInitComplete;
		if (result.IsSucceeded)
		{
			Debug.Log("Inited successfully, Available products count: " + ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products.Count);
			_isInited = true;
			for (int i = 0; i < ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products.Count; i++)
			{
				instance.Prices.Add(ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products[i].Id, ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products[i].LocalizedPrice);
				Debug.Log("Prices: + " + ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products[i].Id + " , " + ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products[i].LocalizedPrice);
			}
			instance.DrawLabels();
		}
		else
		{
			Debug.Log("StoreKit Init Failed.  Error code: " + result.Error.Code + "\nError description:" + result.Error.Description);
		}
	}

	private static void OnTransactionComplete(IOSStoreKitResult response)
	{
		Debug.Log("OnTransactionComplete: " + response.ProductIdentifier);
		Debug.Log("OnTransactionComplete: state: " + response.State);
		switch (response.State)
		{
		case InAppPurchaseState.Purchased:
		{
			IOSProductTemplate productById = ISN_Singleton<IOSInAppPurchaseManager>.Instance.GetProductById(response.ProductIdentifier);
			// Gems are granted by SKU index: 0 gives 10, 1 gives 25, 2 gives 70 and 3 gives 200.
			if (response.ProductIdentifier == instance.CoinSKUS[0])
			{
				ItemManager.instance.AddAndSaveGems(10);
				if (productById != null)
				{
					AnaliticsEvents.PurchaseIAPONE(productById.Id, (decimal)productById.Price, productById.CurrencyCode, response.Receipt, null);
				}
			}
			if (response.ProductIdentifier == instance.CoinSKUS[1])
			{
				ItemManager.instance.AddAndSaveGems(25);
				if (productById != null)
				{
					AnaliticsEvents.PurchaseIAPTWO(productById.Id, (decimal)productById.Price, productById.CurrencyCode, response.Receipt, null);
				}
			}
			if (response.ProductIdentifier == instance.CoinSKUS[2])
			{
				ItemManager.instance.AddAndSaveGems(70);
				if (productById != null)
				{
					AnaliticsEvents.PurchaseIAPTHREE(productById.Id, (decimal)productById.Price, productById.CurrencyCode, response.Receipt, null);
				}
			}
			if (response.ProductIdentifier == instance.CoinSKUS[3])
			{
				ItemManager.instance.AddAndSaveGems(200);
				if (productById != null)
				{
					AnaliticsEvents.PurchaseIAPFOUR(productById.Id, (decimal)productById.Price, productById.CurrencyCode, response.Receipt, null);
				}
			}
			else if (response.ProductIdentifier == instance.SaleONESKU)
			{
				// This branch pairs only with the CoinSKUS[3] check. The sale SKU grants 20 gems
				// plus 1000 coins and is logged under the fourth-tier purchase event.
				ItemManager.instance.AddAndSaveGems(20);
				ItemManager.instance.AddCoins(1000);
				if (productById != null)
				{
					AnaliticsEvents.PurchaseIAPFOUR(productById.Id, (decimal)productById.Price, productById.CurrencyCode, response.Receipt, null);
				}
			}
			// Shown for every purchased transaction, even one whose Id matches none of the SKUs
			// above.
			instance.ThankYou.SetActive(true);
			AnaliticsEvents.PurchaseCompleted();
			break;
		}
		// Restored and deferred transactions grant nothing.
		case InAppPurchaseState.Restored:
			break;
		case InAppPurchaseState.Deferred:
			break;
		case InAppPurchaseState.Failed:
			Debug.Log("Transaction failed with error, code: " + response.Error.Code);
			break;
		}
	}
}
