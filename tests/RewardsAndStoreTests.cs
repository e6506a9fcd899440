/*
 * Tests daily calendar rewards, golden cat appearances, ads, the rate-us, buy-cat and sale
 * banners, and the Android and iOS store flows. Helpers write dates and counters into PlayerPrefs
 * and restart, so the game's start-up checks see them. Store tests hook the plugins' static events
 * before the first frame to turn setup answers into failures, or raise purchase events directly.
 * Dates are written with DateTime.ToString and read back with DateTime.Parse in the current
 * culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class RewardsAndStoreTests
{
    const string Send = "click Cat NormalTravel";
    static readonly List<string> Events = UnityEngine.Analytics.Analytics.Events;
    /// <summary>
    /// The calendar day reached so far; 0 means no chain.
    /// </summary>
    static int ChainDay => PlayerPrefs.GetInt("ChainDay");
    /// <summary>
    /// An enabled stamp marks a collected day.
    /// </summary>
    static bool Stamped(int day) => Play.Get<Image>("Day_" + day + "_Stamp").enabled;
    static bool AdBanner => Play.Shown("AdBanner") || Play.Shown("AdBellBanner");

    /// <summary>
    /// Zeroing coins and gems before the restart makes the balance read afterwards equal to the
    /// reward alone. The 5-second wait lets the reward be paid and the calendar appear.
    /// </summary>
    static void LastLogin(int chainDay, int daysAgo)
    {
        PlayerPrefs.SetInt("ChainDay", chainDay);
        PlayerPrefs.SetString("LastRewardLogin", DateTime.Today.AddDays(-daysAgo).ToString());
        PlayerPrefs.SetInt("deepintothewheel.txt?tag=littlecatz", 0);
        PlayerPrefs.SetInt("deepintothewheel.txt?tag=Treasure", 0);
        Play.Restart();
        Play.Do("wait 5");
    }

    /// <summary>
    /// A save at the given trip count whose last golden cat was the given number of hours ago; the
    /// restart makes start-up decide whether it appears.
    /// </summary>
    static void Gold(int trips, double hoursAgo)
    {
        Play.Home(0, 0, trips);
        PlayerPrefs.SetString("LastGoldDate", DateTime.Now.AddHours(-hoursAgo).ToString());
        Play.Restart();
    }

    static void SendCat(int trips, int coins = 0)
    {
        Play.Home(coins, 0, trips);
        // The 1.5-second wait lets the departure and any banners it triggers appear.
        Play.Do("tap Cat", "wait 0.3", Send, "wait 1.5");
    }

    /// <summary>
    /// The price label of each gem pack, in pack order.
    /// </summary>
    static void Prices() => Assert.Equal(new[] { "$0.99", "$1.99", "$4.99", "$9.99" }, new[] { 10, 25, 70, 200 }.Select(n => Play.Text("Price_gems_" + n)));

    /// <summary>
    /// Both purchase attempts were logged, yet no gems were credited and no thank-you shown.
    /// </summary>
    static void Bought()
    {
        Assert.Equal(0, Play.Gems);
        Assert.False(Play.Shown("ThankYou"));
        Assert.Equal(2, Events.Count(e => e == "ClickPurchaseButton"));
    }

    [Fact]
    public void DailyRewardCalendar()
    {
        // The first start records today as the last login and pays nothing.
        Play.Home();
        Assert.Equal(0, ChainDay);
        Assert.Equal(DateTime.Today, DateTime.Parse(PlayerPrefs.GetString("LastRewardLogin")));
        // A login yesterday with chain 0 pays day 1: 15 coins.
        LastLogin(0, 1);
        Assert.True(Play.Logged("DailyReward day=1"));
        Assert.Equal((15, 1), (Play.Coins, ChainDay));
        Assert.True(Stamped(1));
        Play.Do("click RewardedCalendar ExitCalendar");
        Assert.False(Play.Shown("Calendar"));
        Play.Do("click RewardedCalendar ShowCalendar");
        Assert.True(Play.Shown("Calendar"));
        Assert.False(Stamped(2));
    }

    [Fact]
    public void CalendarDayRules()
    {
        Play.Home();
        // Each tuple gives the chain day saved, the day paid, and its coins and gems: day 5 pays 1
        // gem, day 17 pays 95 coins, and after day 29 the chain wraps to day 1 for 15 coins.
        foreach (var (chain, day, coins, gems) in new[] { (4, 5, 0, 1), (16, 17, 95, 0), (29, 1, 15, 0) })
        {
            LastLogin(chain, 1);
            Assert.Equal((coins, gems, day), (Play.Coins, Play.Gems, ChainDay));
            Assert.True(Stamped(day));
        }
        // The same day pays nothing; a missed day starts the chain again from today.
        foreach (var (daysAgo, chain) in new[] { (0, 3), (2, 0) })
        {
            LastLogin(3, daysAgo);
            Assert.Equal((0, chain), (Play.Coins, ChainDay));
            Assert.False(Play.Shown("Calendar"));
        }
        // Even a missed day records today as the last login.
        Assert.Equal(DateTime.Today, DateTime.Parse(PlayerPrefs.GetString("LastRewardLogin")));
        PlayerPrefs.SetString("LastRewardLogin", DateTime.Today.AddDays(-1).ToString());
        // "resume" runs the daily check again without a restart, so a login set back to yesterday
        // pays day 1.
        Play.Do("resume", "wait 5");
        Assert.Equal((15, 1), (Play.Coins, ChainDay));
        // A second login on the same day does not pop up the calendar, but opening it shows that
        // day's stamp.
        LastLogin(20, 0);
        Play.Do("click RewardedCalendar ShowCalendar");
        Assert.True(Stamped(20));
    }

    [Fact]
    public void CalendarDaysInAnotherTimeZone()
    {
        string zone = Environment.GetEnvironmentVariable("TZ");
        // Kiritimati is UTC+14. Clearing the cache makes TimeZoneInfo.Local read TZ again, and the
        // finally block restores the zone even when an assert fails.
        Environment.SetEnvironmentVariable("TZ", "Pacific/Kiritimati");
        TimeZoneInfo.ClearCachedData();
        try
        {
            Play.Home();
            LastLogin(0, 1);
            Assert.Equal(1, ChainDay);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void GoldenCat()
    {
        // With 19 trips and 24 hours since the last one, any roll is below the hours, so the
        // golden cat appears.
        Gold(19, 24);
        Assert.True(Play.Shown("GoldenCat"));
        Assert.True(Play.Shown("GoldCatTutorial"));
        Assert.True(Play.Logged("FirstGoldenCat"));
        Play.Do("tap GoldenCat", "tap GoldenCat", "tap GoldenCat");
        // Each tap pays one coin, and the golden cat's date is written as now.
        Assert.Equal(3, Play.Coins);
        Assert.True(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("LastGoldDate")) < TimeSpan.FromMinutes(1));
        // The golden cat leaves within 10 seconds, and its taps are logged.
        Play.Do("wait 10");
        Assert.False(Play.Shown("GoldenCat"));
        Assert.True(Play.Logged("GoldenCatScore taps=3"));
    }

    // A roll of 0..10 below the whole hours since LastGoldDate, from 19 trips on.
    [Fact]
    public void GoldenCatOdds()
    {
        // The first start at 19 trips creates LastGoldDate without showing the cat.
        Play.Home(0, 0, 19);
        Assert.False(Play.Shown("GoldenCat"));
        Assert.True(PlayerPrefs.HasKey("LastGoldDate"));
        // 18 trips is below the threshold; 0 hours can never beat the roll, while 11 hours beats
        // every roll from 0 to 10.
        foreach (var (trips, hours, shown) in new[] { (18, 24, false), (19, 0, false), (19, 11, true) })
        {
            Gold(trips, hours);
            Assert.Equal(shown, Play.Shown("GoldenCat"));
        }
        Gold(19, 0);
        PlayerPrefs.SetString("LastGoldDate", DateTime.Now.AddHours(-11).ToString());
        // "resume" runs the check again on the changed date without a restart.
        Play.Do("resume");
        Assert.True(Play.Shown("GoldenCat"));
        var seen = new HashSet<bool>();
        // At 5 hours the roll can fall on either side, so up to 100 restarts should show both
        // outcomes.
        for (int i = 0; i < 100 && seen.Count < 2; i++)
        {
            Gold(19, 5);
            seen.Add(Play.Shown("GoldenCat"));
        }
        Assert.Equal(2, seen.Count);
    }

    [Fact]
    public void Ads()
    {
        // At 7 trips a send shows an ad banner. The return ad brings the cat back to Shown.
        SendCat(7);
        Assert.True(AdBanner);
        Play.Do("click adsmanager ShowAdReturnCat", "wait 1");
        Assert.Equal(eCatState.Shown, Cat.maincat.currentState);
        Assert.True(Play.Logged("WatchAdBell"));
        // Each money ad pays 50 coins; with the return ad, three placements were shown in all.
        Play.Do("wait 0.2", "click adsmanager ShowAdGainMoney", "wait 0.2", "click adsmanager ShowAdGainMoney");
        Assert.Equal(100, Play.Coins);
        Assert.Equal(3, Advertisement.Shown.Count);
    }

    [Fact]
    public void Banners()
    {
        // At 12 trips the send shows the rate-us banner, and RemindLater still lets EnableRate
        // show it again.
        SendCat(12);
        Assert.True(Play.Shown("RateUs"));
        Play.Do("click BannerManagger RemindLater", "click BannerManagger EnableRate");
        Assert.True(Play.Shown("RateUs"));
        Assert.Contains("[rating] opens https://play.google.com/", ServicesTests.Out("click BannerManagger Rate"));
        Assert.True(Play.Logged("RateUsGood"));
        // Once the player has rated, EnableRate no longer shows the banner.
        Play.Do("click BannerManagger EnableRate");
        Assert.False(Play.Shown("RateUs"));
    }

    [Fact]
    public void BannerTripCounts()
    {
        // Each tuple gives the trips, coins, and whether the buy-cat and sale banners show. The
        // buy-cat banner needs 8 trips and at least 1000 coins; the sale banner shows at 19. The
        // cat is forced back and tapped, and the 4-second wait lets banners appear.
        foreach (var (trips, coins, buyCat, sale) in new[] { (8, 1000, true, false), (8, 999, false, false), (2, 1000, false, false), (9, 1000, false, false), (19, 0, false, true), (20, 0, false, false) })
        {
            SendCat(trips, coins);
            Play.Do("click Cat ForceCatReturn", "wait 1", "tap Cat", "wait 4");
            Assert.Equal((buyCat, sale), (Play.Shown("BuyCatBanner"), Play.Shown("SaleBanner")));
            if (sale) Assert.Equal("$2.99", Play.Text("SalePrice"));
        }
        // Of these counts only 12 brings rate-us, and the ad banner needs more than 6 trips.
        foreach (var (trips, rate) in new[] { (6, false), (15, false), (12, true) })
        {
            SendCat(trips);
            Assert.Equal((rate, trips > 6), (Play.Shown("RateUs"), AdBanner));
        }
        // After DontRate, a later send no longer shows the rate-us banner.
        Play.Do("click BannerManagger DontRate");
        Assert.True(Play.Logged("RateUsBad"));
        PlayerPrefs.SetInt("moneyforcollege.txt?tag=TheftTimes", 18);
        Play.Restart();
        Play.Do("tap Cat", "wait 0.3", Send);
        Assert.False(Play.Shown("RateUs"));
    }

    [Fact]
    public void InAppPurchasesAndroid()
    {
        // Only iOS setup fails, so the Android store shows prices but its two attempts pay
        // nothing.
        Boot(false, true);
        Play.Do("click InventoryManager EnableShop");
        Prices();
        Play.Do("click AndroidPurchaseManager TryPurchase 0", "click AndroidPurchaseManager TryPurchaseSKU sale_pack");
        Bought();
    }

    [Fact]
    public void InAppPurchasesAndGameCenterIOS()
    {
        Boot(true, false);
        Prices();
        var answered = new List<string>();
        // Records each answer the iOS store gives; both requests come back Failed.
        IOSInAppPurchaseManager.OnTransactionComplete += r => answered.Add(r.ProductIdentifier + " " + r.State);
        Play.Do("click IOSPurchaseManager TryPurchase 3", "click IOSPurchaseManager TryPurchaseSKU sale_pack");
        Assert.Equal(new[] { "gems_200 Failed", "sale_pack Failed" }, answered);
        Bought();
        // Opening the leaderboards starts Game Center, and the reported score is then stored.
        Play.Do("click IOSPurchaseManager ShowLeaderBoards");
        Assert.True(GameCenterManager.IsInitialized);
        Play.Do("click IOSPurchaseManager ReportScore 12", "wait 0.1");
        Assert.Equal(12, GameCenterManager.Scores.Values.Single());
    }

    [Fact]
    public void FailedStoreConnection()
    {
        // With both stores failing, prices stay empty, the purchase is not logged, and the sale
        // banner does not appear.
        Boot(true, true);
        Assert.All(new[] { 10, 25, 70, 200 }, n => Assert.Equal("", Play.Text("Price_gems_" + n)));
        Play.Do("click AndroidPurchaseManager TryPurchase 0", "click BannerManagger EnableSaleBanner", "wait 4");
        Assert.False(Play.Logged("ClickPurchaseButton"));
        Assert.False(Play.Shown("SaleBanner"));
    }

    // Play.Home, with a store's setup answer turned to a failure before the game hears it (a phone has one store).
    static void Boot(bool androidFails, bool iosFails)
    {
        Play.Home();
        Play.Restart(() =>
        {
            // Added in beforeFirstFrame, this handler is attached before the first frame delivers
            // the setup answer; the connection flag is cleared along with the response code.
            if (androidFails) AndroidInAppPurchaseManager.ActionBillingSetupFinished += r =>
            {
                r.response = BillingResult.BILLING_UNAVAILABLE;
                SA_Singleton<AndroidInAppPurchaseManager>.Instance.IsConnected = false;
            };
            // iOS setup fails by carrying an error.
            if (iosFails) IOSInAppPurchaseManager.OnStoreKitInitComplete += r => r.Error = new ISN_Error(2, "no store");
        });
    }

    [Fact]
    public void PaidPurchases()
    {
        Play.Home();
        foreach (bool ios in new[] { false, true })
            foreach (var (sku, gems, coins, price) in new[] { ("gems_10", 10, 0, "0.99"), ("gems_25", 25, 0, "1.99"), ("gems_70", 70, 0, "4.99"), ("gems_200", 200, 0, "9.99"), ("sale_pack", 20, 1000, "2.99") })
            {
                int g = Play.Gems, c = Play.Coins;
                // Hiding ThankYou and clearing events first lets each round check only its own
                // purchase.
                Play.Get("ThankYou").SetActive(false);
                Events.Clear();
                // Raising the store's success event directly credits the pack. On Android the
                // purchase is also added to the inventory before the event.
                if (ios) IOSInAppPurchaseManager.OnTransactionComplete(new IOSStoreKitResult(sku, InAppPurchaseState.Purchased, "r"));
                else
                {
                    var paid = new GooglePurchaseTemplate { SKU = sku, signature = "s" };
                    SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.Purchases.Add(paid);
                    AndroidInAppPurchaseManager.ActionProductPurchased(new BillingResult(BillingResult.OK, "paid", paid));
                }
                Assert.Equal((g + gems, c + coins), (Play.Gems, Play.Coins));
                Assert.True(Play.Shown("ThankYou"));
                // Each purchase logs exactly two events: the transaction in USD, then
                // PurchaseCompleted. The sale pack gives 20 gems and 1000 coins.
                Assert.Equal(new[] { $"Transaction {sku} {price} USD", "PurchaseCompleted" }, Events);
            }
    }
}
