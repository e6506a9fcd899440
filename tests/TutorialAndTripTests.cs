/*
 * Covers the cat's life cycle: the first-run tutorial, normal and lucky trips, the return with
 * coins and an item, the bell recall, trip delays, and coin and gem rules. Tests drive the game
 * with Play commands and restarts. They read PlayerPrefs keys, sprite names and shown objects to
 * check state both live and after reloading. Send and CallBack are the usual pair: a normal trip,
 * then a forced return. Save writes int prefs and restarts so that startup reads them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class TutorialAndTripTests
{
    /// <summary>
    /// PlayerPrefs key counting trips taken, checked after sends and restarts.
    /// </summary>
    const string Trips = "moneyforcollege.txt?tag=TheftTimes";

    static void Send() => Play.Do("tap Cat", "wait 0.3", "click Cat NormalTravel", "wait 0.5");
    static void CallBack() => Play.Do("click Cat ForceCatReturn", "wait 0.5");
    /// <summary>
    /// Name of the sprite a SpriteRenderer currently shows, such as skin_4 or an item_ sprite.
    /// </summary>
    static string Sprite(string name) => Play.Get<SpriteRenderer>(name).sprite.name;
    /// <summary>
    /// True while the cat is in the room rather than away on a trip.
    /// </summary>
    static bool CatShown => Cat.maincat.currentState == eCatState.Shown;

    static void Save(params (string key, int value)[] prefs)
    {
        // Prefs are written before Restart so the startup code picks them up.
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        Play.Restart();
    }

    [Fact]
    public void FirstRunTutorial()
    {
        // Play.Start without Home is a fresh install, so the tutorial begins at step Tutorial1.
        Play.Start();
        Play.Do("wait 1");
        Assert.True(Play.Logged("Tutorial step=Tutorial1") && Play.Shown("StopButton"));
        var seen = new HashSet<string>();
        // Ten samples 0.1 s apart; the rolling skin must change at least once.
        for (int i = 0; i < 10; i++) { seen.Add(Sprite("Cat")); Play.Do("wait 0.1"); }
        Assert.True(seen.Count > 1);
        // Locking stops the roll, so the sprite is unchanged half a second later.
        Play.Do("click TutorialManager LockCatSkin");
        string skin = Sprite("Cat");
        Play.Do("wait 0.5");
        Assert.Equal(skin, Sprite("Cat"));
        Assert.True(Play.Shown("ConfirmButton") && Play.Shown("RerollButton"));
        // A reroll leads to LastChance, and the second lock is final.
        Play.Do("click TutorialManager RollCatSkins", "wait 0.5");
        Assert.True(Play.Shown("LastChance"));
        Play.Do("click TutorialManager LockCatSkin");
        skin = Sprite("Cat");
        // The room is still faded right after the lock and reaches full alpha within 1.5 s.
        Assert.True(Play.Get<SpriteRenderer>("Room").color.a < 1);
        Play.Do("wait 1.5");
        Assert.Equal(1f, Play.Get<SpriteRenderer>("Room").color.a, 2);
        Assert.True(Play.Shown("RoomTutorial"));
        // Tapping the cat starts the tutorial trip of about 5 s. The notification prompt is
        // printed in the following 2.1 s.
        Play.Do("tap Cat", "wait 0.1");
        Assert.False(CatShown);
        Assert.True(Play.Shown("WaitCatTutorial") && !Play.Shown("RoomTutorial"));
        Assert.Equal(5, Math.Round(PlayerPrefs.GetFloat("OriginalTimeLength")));
        Assert.Contains("allow notifications", ServicesTests.Out("wait 2.1"));
        // Forcing the return shows the next tutorial step, and the cat carries an item sprite.
        CallBack();
        Assert.True(CatShown && Play.Shown("CatReturnedTutorial") && !Play.Shown("WaitCatTutorial"));
        Assert.StartsWith("item_", Sprite("CatItem"));
        Play.Do("tap Cat", "wait 1");
        Assert.True(Play.Shown("MoodTutorial") && Play.Shown("GameUI"));
        Play.Do("click TutorialManager CatItemTaken");
        Assert.True(Play.Shown("UnlockMoreCats"));
        Play.Do("click TutorialManager EndDialogue");
        Assert.True(Play.Shown("LastDialogue") && !Play.Shown("UnlockMoreCats"));
        // Ending the tutorial grants 3 gems.
        Play.Do("click TutorialManager EndTutorial");
        Assert.Equal("3", Play.Text("Gems"));
        // Skins are named skin_N, so Substring(5) yields N and the saved cat id is N - 1; for
        // example, skin_4 gives id 3.
        int id = int.Parse(skin.Substring(5)) - 1;
        int item = ItemManager.instance.lastItemID;
        // After restart the chosen cat, its unlock, the tutorial item's unlock and the gems are
        // all persisted.
        Play.Restart();
        Assert.True(PlayerPrefs.HasKey("LastTutorialPath"));
        Assert.Equal(id, PlayerPrefs.GetInt("moneyforcollege.txt?tag=WhoAmI"));
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKEDS_" + id));
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKEDI_" + item));
        Assert.Equal(3, Play.Gems);
        Assert.Equal(skin, Sprite("Cat"));
    }

    [Fact]
    public void NormalTrip()
    {
        Play.Home();
        Play.Do("tap Cat", "wait 0.3");
        Assert.True(Play.Shown("TravelMenu"));
        // A normal send hides the cat, sets the trip count to 1, and saves the return time and the
        // coin reward.
        Play.Do("click Cat NormalTravel", "wait 1");
        Assert.False(CatShown);
        Assert.True(Play.Get<Animator>("Cat").GetBool("isHidden") && Play.Logged("SendCatNormalTravel"));
        Assert.Equal(1, PlayerPrefs.GetInt(Trips));
        Assert.True(PlayerPrefs.HasKey("moneyforcollege.txt?tag=CatWantsFish"));
        Assert.True(PlayerPrefs.HasKey("CoinsToAdd"));
        // The first trip after Home lasts 5 s (see TutorialThenLongDelays), so about 4 s remain
        // after the 1 s wait; rounding allows 3 or 4.
        Assert.Contains(Play.Text("CatTimer"), new[] { "3 sec", "4 sec" });
        Play.Restart();
        Assert.False(CatShown);
        Assert.Equal(1, PlayerPrefs.GetInt(Trips));
    }

    // The return time saved in one culture is read back after the phone's culture changed.
    [Fact]
    public void TripSurvivesCultureChange()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // de-DE writes dates in day.month order, so the saved return time has to be read back
            // correctly under en-US.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Play.Home();
            Send();
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Play.Restart();
            // After the restart the cat is still away and the timer still counts down.
            Assert.True(Play.Get<Animator>("Cat").GetBool("isHidden"));
            Assert.EndsWith(" sec", Play.Text("CatTimer"));
        }
        finally
        {
            // Restored so other tests run in the original culture.
            CultureInfo.CurrentCulture = culture;
        }
    }

    // The cat waits for both managers, whichever starts last.
    [Fact]
    public void CatWaitsForLateManager()
    {
        Play.Home();
        // Saved cat id 3 should appear as skin_4.
        Save(("moneyforcollege.txt?tag=WhoAmI", 3));
        // ItemManager is inactive during startup and only activated afterwards, so the cat has to
        // wait for it.
        Play.Restart(() => Play.Get("ItemManager").SetActive(false));
        Play.Get("ItemManager").SetActive(true);
        Play.Do("wait 0.1");
        Assert.Equal("skin_4", Sprite("Cat"));
        Assert.True(CatShown);
    }

    [Fact]
    public void LuckyTrip()
    {
        Play.Home(coins: 5);
        // Three BuyLuck clicks raise luck to 60, which the lucky send logs and then uses up to 0,
        // also after restart.
        Play.Do("click InventoryManager BuyLuck", "click InventoryManager BuyLuck", "click InventoryManager BuyLuck", "tap Cat", "wait 0.3", "click Cat LuckyTravel", "wait 0.5");
        Assert.False(CatShown);
        Assert.True(Play.Logged("SendCatLuckyTravel luck=60"));
        Assert.Equal(0, ItemManager.instance.CurrentLuck);
        Play.Restart();
        Assert.False(CatShown);
        Assert.Equal(1, PlayerPrefs.GetInt(Trips));
        Assert.Equal(0, PlayerPrefs.GetInt("currentluck"));
    }

    [Fact]
    public void CatComesBackAndItemTaken()
    {
        Play.Home();
        Send();
        // The return time is moved one minute into the past so the cat is back at the next start,
        // with SmileValue 40 saved alongside.
        PlayerPrefs.SetString("moneyforcollege.txt?tag=CatWantsFish", DateTime.Now.AddMinutes(-1).ToString());
        Save(("SmileValue", 40));
        int coins = PlayerPrefs.GetInt("CoinsToAdd");
        Assert.True(CatShown);
        // The hand coin shows only when the trip earned coins.
        Assert.Equal(coins != 0, Play.Shown("HandCoin"));
        Assert.StartsWith("item_", Sprite("CatItem"));
        int item = ItemManager.instance.lastItemID;
        // Tapping collects the coins and the item. The mood resets to 0% and the carried sprite
        // becomes empty.
        Play.Do("tap Cat", "wait 2");
        Assert.Equal(coins, Play.Coins);
        Assert.True(Play.Shown(item.ToString()));
        // Viewport coordinates strictly between 0 and 1 mean the placed item is inside the camera
        // view.
        Vector3 seen = Camera.main.WorldToViewportPoint(Play.Get(item.ToString()).transform.position);
        Assert.True(seen.x > 0 && seen.x < 1 && seen.y > 0 && seen.y < 1);
        Assert.Equal("0%", Play.Text("MoodText"));
        Assert.Equal("empty", Sprite("CatItem"));
        Play.Restart();
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKEDI_" + item));
        Assert.Equal(0, PlayerPrefs.GetInt("SmileValue"));
        Assert.Equal(coins, Play.Coins);
        // The item of a trip is restored by its id, also when the room's ids have a gap.
        Send();
        // Disabling room object 1 before startup leaves a gap in the ids, yet LastId 18 must still
        // give the item with ID 18.
        PlayerPrefs.SetInt("LastId", 18);
        Play.Restart(() => Play.Get("1").SetActive(false));
        Assert.Equal(18, ItemManager.instance.lastItem.ID);
    }

    // A duplicate item pays 25 coins, also when the room is dragged right after the take.
    [Fact]
    public void DuplicateItemPaysDuringDrag()
    {
        Play.Home();
        // Unlocking items 1 to 18 makes whatever the cat brings a duplicate.
        for (int i = 1; i <= 18; i++) PlayerPrefs.SetInt("UNLOCKEDI_" + i, 1);
        Play.Restart();
        Send();
        CallBack();
        int coins = PlayerPrefs.GetInt("CoinsToAdd");
        // Dragging right after the tap must not skip the payout: coins equal the trip reward plus
        // 25, and the hand coin is gone.
        Play.Do("tap Cat", "drag Room -200 100", "wait 1");
        Assert.Equal(coins + 25, Play.Coins);
        Assert.False(Play.Shown("HandCoin"));
    }

    [Fact]
    public void Bell()
    {
        Play.Home(coins: 100, trips: 6);
        Send();
        // The first bell is free: the cat returns, coins stay at 100, and FREEBELL becomes 1.
        Play.Do("click BellButton BuyCatReturn", "wait 1.5");
        Assert.True(CatShown && Play.Logged("BuyBell"));
        Assert.Equal(100, Play.Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("FREEBELL"));
        Play.Do("tap Cat", "wait 1");
        int coins = Play.Coins;
        Send();
        // The second bell costs 100 coins, and the return survives a restart.
        Play.Do("click BellButton BuyCatReturn", "wait 1.5");
        Assert.True(CatShown);
        Assert.Equal(coins - 100, Play.Coins);
        Play.Restart();
        Assert.True(CatShown);
        // With 99 coins and the free bell used, the button is disabled, its price fades to alpha
        // 0.5 and the cat stays away.
        Play.Home(coins: 99, trips: 7);
        Save(("FREEBELL", 1));
        Send();
        Play.Do("click BellButton BuyCatReturn", "wait 1.5");
        Assert.False(CatShown);
        Assert.False(Play.Get<UnityEngine.UI.Button>("BellButton").interactable);
        Assert.Equal(0.5f, Play.Get<UnityEngine.UI.Text>("BellPrice").color.a);
        Assert.Equal(99, Play.Coins);
    }

    [Fact]
    public void CoinBandsAndHappinessBonus()
    {
        Play.Home();
        var bands = new HashSet<int>();
        // 1000 taps sample the reward. Each is at most 45 or exactly 50, and all six bands (0,
        // 1-5, 6-10, 11-20, 21-45, 50) must occur.
        for (int i = 0; i < 1000; i++)
        {
            Play.Do("tap Cat");
            int c = PlayerPrefs.GetInt("CoinsToAdd");
            Assert.True(c <= 45 || c == 50, c.ToString());
            bands.Add(c == 0 ? 0 : c <= 5 ? 1 : c <= 10 ? 2 : c <= 20 ? 3 : c <= 45 ? 4 : 5);
        }
        Assert.Equal(6, bands.Count);
        // At SmileValue 100 every sampled reward lies between 5 and 74.
        Save(("SmileValue", 100));
        for (int i = 0; i < 200; i++)
        {
            Play.Do("tap Cat");
            Assert.InRange(PlayerPrefs.GetInt("CoinsToAdd"), 5, 74);
        }
    }

    [Fact]
    public void TutorialThenLongDelays()
    {
        Play.Home();
        // The first three trips last 5, 8 and 10 s, and later ones 60, 120 or 180 s, compared
        // after rounding OriginalTimeLength.
        foreach (int delay in new[] { 5, 8, 10, 0, 0 })
        {
            Send();
            double s = Math.Round(PlayerPrefs.GetFloat("OriginalTimeLength"));
            Assert.Contains(s, delay > 0 ? new[] { (double)delay } : new[] { 60.0, 120, 180 });
            CallBack();
            Play.Do("tap Cat", "wait 1.5");
        }
        Assert.Equal(5, PlayerPrefs.GetInt(Trips));
    }

    [Fact]
    public void GemRules()
    {
        // Neither 3 trips with 0 gems nor 4 trips with 4 gems reaches the gem tutorial step.
        foreach (var (trips, gems) in new[] { (3, 0), (4, 4) })
        {
            Play.Home(gems: gems, trips: trips);
            Send();
            CallBack();
            Assert.False(Play.Logged("Tutorial step=Tutorial9"));
        }
        // 3 gems after 4 trips does: HandGem shows, enabledoge becomes 1, and the cat is not yet
        // the doge skin.
        Play.Home(gems: 3, trips: 4);
        Send();
        CallBack();
        Assert.True(Play.Logged("Tutorial step=Tutorial9") && Play.Shown("HandGem"));
        Assert.Equal(1, PlayerPrefs.GetInt("enabledoge"));
        Assert.NotEqual("doge", Sprite("Cat"));
        // Collecting pays one gem and hides the hand.
        Play.Do("tap Cat", "wait 1.5");
        Assert.Equal(4, Play.Gems);
        Assert.False(Play.Shown("HandGem"));
        Send();
        Cat.maincat.hasGem = true; // the 0.2% roll of NormalTravel
        // The forced gem return brings the doge. The log records thefts=6, and the doge skin stays
        // after restart. Collecting raises gems to 5, which persists.
        CallBack();
        Assert.True(Play.Shown("HandGem") && Play.Logged("DogVisited thefts=6"));
        Assert.Equal("doge", Sprite("Cat"));
        Play.Restart();
        Assert.Equal("doge", Sprite("Cat"));
        Play.Do("tap Cat", "wait 1.5");
        Assert.Equal(5, Play.Gems);
        Play.Restart();
        Assert.Equal(5, Play.Gems);
        Assert.Equal(0, PlayerPrefs.GetInt("moneyforcollege.txt?tag=CatIsGood"));
    }
}
