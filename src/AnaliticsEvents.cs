/*
 * Turns each player action into one Unity Analytics call: the methods down to PurchaseCompleted
 * send a named custom event through Send with at most one parameter, while the four PurchaseIAP
 * methods report a store transaction instead. Nothing is kept between calls, because each event
 * gets its own fresh dictionary.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

// The game's analytics: one Unity Analytics event for each thing the player does.
public static class AnaliticsEvents
{
    /// <summary>
    /// Builds the parameter dictionary for a custom event. With a null key, the event goes out with
    /// an empty dictionary and value is ignored; otherwise the single pair is attached. For
    /// example, Send("DailyReward", "day", 3) sends DailyReward with {day: 3}.
    /// </summary>
    static void Send(string eventName, string key = null, object value = null)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // Dictionary.Add throws on a null key, so events without a parameter must skip it.
        if (key != null)
        {
            data.Add(key, value);
        }
        // The AnalyticsResult returned is discarded, so callers never learn whether the event was
        // accepted.
        Analytics.CustomEvent(eventName, data);
    }

    /// <summary>
    /// The tutorial step is sent as a string, whereas the other events with a parameter send ints.
    /// </summary>
    public static void TutorrialEvent(string step) { Send("Tutorial", "step", step); }
    public static void SendCatNormalTravel() { Send("SendCatNormalTravel"); }
    public static void SendCatLuckyTravel(int luckPercent) { Send("SendCatLuckyTravel", "luck", luckPercent); }
    public static void ChangedCatEvent(int skin) { Send("ChangedCat", "skin", skin); }
    public static void CallNewCatEvent(int skinCount) { Send("NewCat", "skins", skinCount); }
    public static void CallNewItemEvent(int itemCount) { Send("NewItem", "items", itemCount); }
    public static void FullInventory() { Send("FullInventory"); }
    public static void DogVisitedEvent(int thefts) { Send("DogVisited", "thefts", thefts); }
    public static void CallDailyReward(int day) { Send("DailyReward", "day", day); }
    public static void FirstGoldenCat() { Send("FirstGoldenCat"); }
    public static void GoldenCatScore(int taps) { Send("GoldenCatScore", "taps", taps); }
    public static void ExitPopperGame(int bubbles) { Send("ExitPopperGame", "bubbles", bubbles); }
    /// <summary>
    /// The slot name itself becomes the parameter key and the accessory id its value, so (7, "hat")
    /// sends {hat: 7}. A null slot sends the event with no parameter.
    /// </summary>
    public static void WearAccesory(int id, string slot) { Send("WearAccesory", slot, id); }
    public static void BuyAccesory(int id, string slot) { Send("BuyAccesory", slot, id); }
    public static void BuyBellEvent() { Send("BuyBell"); }
    public static void WatchAdBell() { Send("WatchAdBell"); }
    public static void ExchangedGemsEvent() { Send("ExchangedGems"); }
    public static void ExchangedCoinsEvent() { Send("ExchangedCoins"); }
    public static void TipLuckEvent() { Send("TipLuck"); }
    public static void FeedCatEvent() { Send("FeedCat"); }
    public static void PetCatEvent() { Send("PetCat"); }
    public static void InventoryEvent() { Send("Inventory"); }
    public static void CatalogEvent() { Send("Catalog"); }
    public static void OpenShop() { Send("OpenShop"); }
    public static void OpenBoutiqueEvent() { Send("OpenBoutique"); }
    public static void ShareEvent() { Send("Share"); }
    public static void ShareNewCatEvent() { Send("ShareNewCat"); }
    public static void ShareRoomEvent() { Send("ShareRoom"); }
    public static void RateUsGood() { Send("RateUsGood"); }
    public static void RateUsBad() { Send("RateUsBad"); }
    public static void RateUsLater() { Send("RateUsLater"); }
    public static void WatchAdOnAlbumEvent() { Send("WatchAdOnAlbum"); }
    public static void PurchaseCatOnAlbumEvent() { Send("PurchaseCatOnAlbum"); }
    public static void PurchaseIAPAlbum() { Send("PurchaseIAPAlbum"); }
    public static void WatchAdOnBanner() { Send("WatchAdOnBanner"); }
    public static void PurchaseCatOnBanner() { Send("PurchaseCatOnBanner"); }
    public static void PurchaseIAPBanner() { Send("PurchaseIAPBanner"); }
    public static void ClickPurchaseButton() { Send("ClickPurchaseButton"); }
    public static void PurchaseCompleted() { Send("PurchaseCompleted"); }
    /// <summary>
    /// Passes the purchase straight to Analytics.Transaction. The four PurchaseIAP methods have
    /// identical bodies and differ only in name.
    /// </summary>
    public static void PurchaseIAPONE(string productId, decimal amount, string currency, string receipt, string signature) { Analytics.Transaction(productId, amount, currency, receipt, signature); }
    public static void PurchaseIAPTWO(string productId, decimal amount, string currency, string receipt, string signature) { Analytics.Transaction(productId, amount, currency, receipt, signature); }
    public static void PurchaseIAPTHREE(string productId, decimal amount, string currency, string receipt, string signature) { Analytics.Transaction(productId, amount, currency, receipt, signature); }
    public static void PurchaseIAPFOUR(string productId, decimal amount, string currency, string receipt, string signature) { Analytics.Transaction(productId, amount, currency, receipt, signature); }
}
