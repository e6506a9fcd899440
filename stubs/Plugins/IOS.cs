// Stand-in for the iOS native plugin: StoreKit purchases, Game Center and notification permission.
// The store lists the products of products.txt and answers every purchase with a Failed transaction;
// Game Center sign-in succeeds and keeps the best score of each board in GameCenterManager.Scores.
// The actions are public static delegates: a test may raise a paid transaction itself.
using System;
using System.Collections.Generic;

public class ISN_Error
{
    public int Code;
    public string Description;

    public ISN_Error(int code, string description)
    {
        Code = code;
        Description = description;
    }
}

public class ISN_Result
{
    public ISN_Error Error;

    public ISN_Result(ISN_Error error = null) { Error = error; }

    public virtual bool IsSucceeded => Error == null;
}

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class IOSStoreKitResult : ISN_Result
{
    public string ProductIdentifier;
    public InAppPurchaseState State;
    public string Receipt;

    public IOSStoreKitResult(string productIdentifier, InAppPurchaseState state, string receipt = null, ISN_Error error = null) : base(error)
    {
        ProductIdentifier = productIdentifier;
        State = state;
        Receipt = receipt;
    }

    public override bool IsSucceeded => State == InAppPurchaseState.Purchased || State == InAppPurchaseState.Restored;
}

public class IOSProductTemplate
{
    public string Id;
    public float Price;
    public string CurrencyCode;
    public string LocalizedPrice;
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
    public const int PAYMENT_INVALID = 3, PAYMENT_NOT_ALLOWED = 4;

    public static Action<ISN_Result> OnStoreKitInitComplete;
    public static Action<IOSStoreKitResult> OnTransactionComplete;

    public List<IOSProductTemplate> Products = new List<IOSProductTemplate>();

    public void LoadStore()
    {
        Products.Clear();
        foreach (string[] p in ProductFile.Read())
            Products.Add(new IOSProductTemplate { Id = p[0], Price = ProductFile.Price(p[1]), CurrencyCode = p[2], LocalizedPrice = p[3] });
        Console.WriteLine("[billing] StoreKit products: " + string.Join(", ", Products.ConvertAll(p => p.Id + " " + p.LocalizedPrice)));
        // The callback runs before LoadStore returns, whereas StoreKit answers product requests
        // asynchronously.
        OnStoreKitInitComplete?.Invoke(new ISN_Result());
    }

    public IOSProductTemplate GetProductById(string id) => Products.Find(p => p.Id == id);

    public void BuyProduct(string id)
    {
        ISN_Error error = GetProductById(id) == null
            ? new ISN_Error(PAYMENT_INVALID, "Unknown product " + id)
            : new ISN_Error(PAYMENT_NOT_ALLOWED, "Purchase of " + id + " not paid: this store takes no payment");
        Console.WriteLine("[billing] buy " + id + ": " + error.Description);
        OnTransactionComplete?.Invoke(new IOSStoreKitResult(id, InAppPurchaseState.Failed, null, error));
    }
}

public class GameCenterManager : ISN_Singleton<GameCenterManager>
{
    public static Action<ISN_Result> OnAuthFinished;
    public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

    bool signedIn;

    public static bool IsInitialized => Instance.signedIn;
    public static bool IsPlayerAuthenticated => Instance.signedIn;

    public static void Init()
    {
        // Signs in at once, raising OnAuthFinished before Init returns, whereas Game Center
        // authenticates asynchronously and may fail.
        Instance.signedIn = true;
        Console.WriteLine("[leaderboard] signed in to Game Center");
        OnAuthFinished?.Invoke(new ISN_Result());
    }

    public static void ReportScore(long score, string leaderboardId)
    {
        if (!IsPlayerAuthenticated)
        {
            Console.WriteLine("[leaderboard] not signed in: score " + score + " not sent");
            return;
        }
        if (!Scores.TryGetValue(leaderboardId, out long best) || score > best) Scores[leaderboardId] = score;
        Console.WriteLine("[leaderboard] " + leaderboardId + ": score " + score + ", best " + Scores[leaderboardId]);
    }

    /// <summary>
    /// Prints the kept best score of that board where Game Center would show its leaderboard.
    /// </summary>
    public static void ShowLeaderboard(string leaderboardId) => Leaderboards.Print(Scores, leaderboardId);
}

public class IOSNotificationController : ISN_Singleton<IOSNotificationController>
{
    /// <summary>
    /// Only prints, whereas on iOS the system shows the player a prompt to allow notifications.
    /// </summary>
    public void RequestNotificationPermissions() => Console.WriteLine("[notification] asks the player to allow notifications");
}
