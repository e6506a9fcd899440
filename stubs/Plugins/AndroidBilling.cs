// Stand-in for the Android native plugin: Google Play billing.
// The store connects and lists the products of products.txt; every purchase is answered unpaid.
// The actions are public static delegates: a test may raise a paid answer itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

static class ProductFile
{
    // Each line: SKU, price, currency code, localized price.
    public static List<string[]> Read()
    {
        var products = new List<string[]>();
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "products.txt")))
        {
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            products.Add(line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries));
        }
        return products;
    }

    public static float Price(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}

public class BillingResult
{
    public const int OK = 0, USER_CANCELED = 1, BILLING_UNAVAILABLE = 3, ITEM_UNAVAILABLE = 4, ERROR = 6, ITEM_NOT_OWNED = 8;

    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        this.response = response;
        this.message = message;
        this.purchase = purchase;
    }

    public bool isSuccess => response == OK;
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string signature;
}

public class GoogleProductTemplate
{
    public string SKU;
    public float Price;
    public string PriceCurrencyCode;
    public string LocalizedPrice;
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

    public GoogleProductTemplate GetProductDetails(string sku) => Products.Find(p => p.SKU == sku);
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public static Action<BillingResult> ActionBillingSetupFinished;
    public static Action<BillingResult> ActionRetrieveProducsFinished;
    public static Action<BillingResult> ActionProductPurchased;
    public static Action<BillingResult> ActionProductConsumed;

    public bool IsConnected;
    public AndroidInventory Inventory = new AndroidInventory();

    public void loadStore()
    {
        // Connects at once and never fails, whereas Google Play billing connects asynchronously
        // and can report setup errors.
        IsConnected = true;
        Console.WriteLine("[billing] store connected");
        ActionBillingSetupFinished?.Invoke(new BillingResult(BillingResult.OK, "Billing setup finished"));
    }

    public void retrieveProducDetails()
    {
        Inventory.Products.Clear();
        foreach (string[] p in ProductFile.Read())
            Inventory.Products.Add(new GoogleProductTemplate { SKU = p[0], Price = ProductFile.Price(p[1]), PriceCurrencyCode = p[2], LocalizedPrice = p[3] });
        Console.WriteLine("[billing] products: " + string.Join(", ", Inventory.Products.ConvertAll(p => p.SKU + " " + p.LocalizedPrice)));
        ActionRetrieveProducsFinished?.Invoke(new BillingResult(BillingResult.OK, Inventory.Products.Count + " products"));
    }

    public void Purchase(string sku)
    {
        BillingResult result;
        if (!IsConnected) result = new BillingResult(BillingResult.BILLING_UNAVAILABLE, "Store not connected");
        else if (Inventory.GetProductDetails(sku) == null) result = new BillingResult(BillingResult.ITEM_UNAVAILABLE, "Unknown product " + sku);
        else result = new BillingResult(BillingResult.ERROR, "Purchase of " + sku + " not paid: this store takes no payment");
        Console.WriteLine("[billing] purchase " + sku + ": " + result.message);
        ActionProductPurchased?.Invoke(result);
    }

    public void consume(string sku)
    {
        // Purchase never adds to Purchases here, so consume answers ITEM_NOT_OWNED unless a test
        // fills the list. On Google Play, a paid item stays owned until it is consumed.
        GooglePurchaseTemplate bought = Inventory.Purchases.Find(p => p.SKU == sku);
        BillingResult result;
        if (bought == null) result = new BillingResult(BillingResult.ITEM_NOT_OWNED, sku + " was not bought");
        else
        {
            Inventory.Purchases.Remove(bought);
            result = new BillingResult(BillingResult.OK, sku + " consumed", bought);
        }
        Console.WriteLine("[billing] consume " + sku + ": " + result.message);
        ActionProductConsumed?.Invoke(result);
    }
}
