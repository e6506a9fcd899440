/*
 * Checks petting, feeding, buying luck and its cap, the gem and coin exchange, and buying random
 * cat skins. Tests drive Play commands or raw finger input through Engine, then read ItemManager,
 * sprites and texts. Happiness is ItemManager.instance.HappyLevel, and the mood text shows it as a
 * percent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CatCareAndEconomyTests
{
    static string Sprite(string name) => Play.Get<SpriteRenderer>(name).sprite.name;
    static int Happy => ItemManager.instance.HappyLevel;
    static bool Asked => Play.Shown("QuestionBox");

    [Fact]
    public void PetCat()
    {
        Play.Home();
        Play.Do("click InventoryManager EnableCatPetting", "wait 0.3");
        Assert.True(Play.Logged("PetCat") && Play.Shown("PetTutorial"));
        // The finger goes down on the cat's screen point with onUI false, so the press reaches the
        // cat and not the UI. Engine.Run then holds it down for game time.
        Engine.FingerDown(Camera.main.WorldToScreenPoint(Cat.maincat.transform.position), false);
        Engine.Run(1);
        Assert.True(Play.Shown("Hand"));
        Assert.Equal("peta1", Sprite("CatFace"));
        Assert.Equal(2, Happy);
        Engine.Run(5.5f);
        // +2 a second, +2 every 0.7 s from 2 s, +5 every 0.7 s from 5 s
        Assert.Equal("petc2", Sprite("CatFace"));
        // 7 two-point steps plus 2 five-point steps add up to 24.
        Assert.Equal(7 * 2 + 2 * 5, Happy);
        Engine.FingerUp();
        Engine.Frame();
        Assert.Equal("happy", Sprite("CatFace"));
        // After the finger lifts, the mood text shows happiness as a percent: 24 becomes "24%".
        Assert.Equal("24%", Play.Text("MoodText"));
        Assert.Equal("mood_1", Play.Get<Image>("MoodFace").sprite.name);
    }

    [Fact]
    public void FeedCat()
    {
        Play.Home();
        Play.Do("click InventoryManager EnableCatFedding", "wait 0.3");
        Assert.Equal("food_full", Sprite("Food"));
        // Holding the cat eats from the bowl in stages: half after 0.8 s (+2), poor after 0.6 s
        // more, then empty and hidden after another second, with happiness at 6.
        Play.Do("hold Cat 0.8");
        Assert.Equal("food_half", Sprite("Food"));
        Assert.Equal(2, Happy);
        Play.Do("hold Cat 0.6");
        Assert.Equal("food_poor", Sprite("Food"));
        Play.Do("hold Cat 1");
        Assert.Equal(6, Happy);
        Assert.False(Play.Shown("Food"));
        Assert.Equal("6%", Play.Text("MoodText"));
    }

    [Fact]
    public void BuyLuck()
    {
        Play.Home(coins: 5);
        Play.Do("tap Cat", "wait 0.3", "click InventoryManager BuyLuck");
        // Each buy costs one coin and adds one luck level worth 20%, so five buys from 5 coins
        // reach "100% YES".
        Assert.Equal(4, Play.Coins);
        Assert.Equal("Use 20% Luck", Play.Text("LuckText"));
        Assert.True(Play.Shown("LuckyParticles") && Play.Logged("TipLuck"));
        Play.Do("click InventoryManager BuyLuck");
        Assert.Equal("Use 40% Luck", Play.Text("LuckText"));
        Play.Do("click InventoryManager BuyLuck", "click InventoryManager BuyLuck", "click InventoryManager BuyLuck");
        Assert.Equal("100% YES", Play.Text("LuckText"));
        // A sixth buy with 0 coins changes nothing, and luck stays at 5.
        Play.Do("click InventoryManager BuyLuck");
        Assert.Equal(0, Play.Coins);
        Assert.Equal(5, ItemManager.instance.CurrentLuck);
    }

    [Fact]
    public void LuckCapsByItemCount()
    {
        Play.Home();
        ItemManager im = ItemManager.instance;
        // Pairs of unlocked-item count and expected luck cap; the cap rises just past each
        // boundary, so 10 items give 5 and 11 give 10. FixMaxLuck also lowers a CurrentLuck of
        // 5000 to the cap.
        var caps = new[] { (10, 5), (11, 10), (20, 10), (21, 20), (30, 20), (31, 50), (40, 50), (41, 75), (50, 75),
            (51, 100), (60, 100), (61, 150), (70, 150), (71, 250), (90, 250), (91, 500), (95, 500), (96, 1000) };
        foreach (var (count, cap) in caps)
        {
            im.UnlockedItems = new HashSet<int>(Enumerable.Range(0, count));
            im.CurrentLuck = 5000;
            im.FixMaxLuck();
            Assert.Equal((count, cap, cap), (count, im.MaxLuckLevel, im.CurrentLuck));
        }
        // Luck below the cap (still 1000 for 96 items) is left as it is.
        im.CurrentLuck = 3;
        im.FixMaxLuck();
        Assert.Equal(3, im.CurrentLuck);
    }

    [Fact]
    public void ExchangeGemsAndCoins()
    {
        Play.Home(coins: 250, gems: 1);
        Play.Do("click ItemManager TransformGemToCoins");
        Assert.True(Asked);
        // The rate is 1 gem for 125 coins. Saying no changes nothing.
        Assert.Equal("Exchange 1 gem for 125 coins?", Play.Text("QuestionText"));
        Play.Do("click QuestionBox CallNoAction");
        Assert.False(Asked);
        Assert.Equal((250, 1), (Play.Coins, Play.Gems));
        Play.Do("click ItemManager TransformGemToCoins", "click QuestionBox CallYesAction");
        // 250 + 125 = 375. The reverse trade costs 250 coins: 375 - 250 = 125, and gems go back to
        // 1.
        Assert.Equal((375, 0), (Play.Coins, Play.Gems));
        Assert.True(Play.Logged("ExchangedGems"));
        Play.Do("click ItemManager TransformCoinsToGems", "click QuestionBox CallYesAction");
        Assert.Equal((125, 1), (Play.Coins, Play.Gems));
        Assert.True(Play.Logged("ExchangedCoins"));
        Play.Restart();
        Assert.Equal((125, 1), (Play.Coins, Play.Gems));
    }

    [Fact]
    public void ExchangeRefusedWithTooLittle()
    {
        // 249 coins is one short of the 250 needed for a gem, and with no gems neither exchange
        // opens a box.
        Play.Home(coins: 249);
        Play.Do("click ItemManager TransformGemToCoins");
        Assert.False(Asked);
        Play.Do("click ItemManager TransformCoinsToGems");
        Assert.False(Asked);
        Assert.Equal((249, 0), (Play.Coins, Play.Gems));
    }

    [Fact]
    public void BuyRandomCat()
    {
        Play.Home(gems: 8);
        Play.Do("click InventoryManager BuyRandomCatSkin", "wait 0.5");
        // A random cat costs 4 gems: 8 leaves 4, and the cat hides while the new skin arrives.
        Assert.Equal("4", Play.Text("Gems"));
        Assert.True(Play.Get<Animator>("Cat").GetBool("isHidden"));
        Play.Do("wait 1.5");
        Assert.True(Play.Shown("NewCatBanner") && Play.Logged("NewCat skins=2"));
        Play.Do("wait 1.5");
        string skin = Sprite("Cat");
        // The sprite is named skin_N with N one above the skin id, so Substring(5) drops "skin_";
        // for example, "skin_7" gives id 6.
        int id = int.Parse(skin.Substring(5)) - 1;
        Assert.NotEqual(0, id);
        // The old main cat (skin 0) now shows in the room as SceneCat_1.
        Assert.True(Play.Shown("NewCatShare") && Play.Shown("SceneCat_1"));
        Assert.Equal(skin, Play.Get<Image>("NewCatImage").sprite.name);
        // Buying while the cat is away uses the last 4 gems. FakeCat shows a different new skin,
        // and that skin's room copy appears.
        Play.Do("back", "tap Cat", "wait 0.3", "click Cat NormalTravel", "click InventoryManager BuyRandomCatSkin", "wait 0.5");
        Assert.Equal(0, Play.Gems);
        string fake = Sprite("FakeCat");
        Assert.True(Play.Shown("FakeCat") && fake != skin && Play.Shown("SceneCat_" + fake.Substring(5)));
        Play.Do("wait 2");
        Assert.True(Play.Shown("NewCatBanner"));
        Assert.Equal(fake, Play.Get<Image>("NewCatImage").sprite.name);
        // With 0 gems, BuyRandomCatSkin opens the shop instead.
        Play.Do("back", "click InventoryManager BuyRandomCatSkin");
        Assert.True(Play.Shown("Shop") && Play.Logged("OpenShop"));
        Play.Restart();
        // The saved WhoAmI still holds the first new cat, so the second purchase did not replace
        // the main cat. All three skins, including the one bought while the cat was away, are
        // saved.
        Assert.Equal(id, PlayerPrefs.GetInt("moneyforcollege.txt?tag=WhoAmI"));
        Assert.Equal(3, ItemManager.instance.UnlockedSkins.Count);
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKEDS_" + (int.Parse(fake.Substring(5)) - 1)));
        Assert.Equal(0, Play.Gems);
    }
}
