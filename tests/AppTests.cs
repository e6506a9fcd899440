/*
 * Covers app-wide behavior: the back-key order and quit dialog, camera dragging and its limits,
 * the settings link, unlocks gated by trip count, generated room contents, small UI pieces, and
 * whether a whole session's progress survives a restart. Tests drive the game with Play commands
 * and read state through Play, Engine and the game's singletons. Progress packs the saved values
 * into one string so ProgressKept can compare the state before and after a restart in a single
 * assert.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AppTests
{
    // One trip, called back by an ad, and the item taken.
    static void Trip() => Play.Do("tap Cat", "wait 0.3", "click Cat NormalTravel", "click adsmanager ShowAdReturnCat", "wait 1", "tap Cat", "wait 1.5");

    /// <summary>
    /// The camera position is in world units, which the drag tests convert from pixels.
    /// </summary>
    static Vector3 CameraAt => Camera.main.transform.position;

    [Fact]
    public void BackKey()
    {
        // Back closes the open panel first. With nothing open, it asks to leave; "no" keeps the
        // game running and "yes" sets QuitRequested.
        Play.Home();
        Play.Do("click InventoryManager EnableBoutique", "back");
        Assert.False(Play.Shown("CatMosquino"));
        Play.Do("click RewardedCalendar ShowCalendar", "back");
        Assert.False(Play.Shown("Calendar"));
        Play.Do("back");
        Assert.Equal("Do you want to leave?", AndroidDialog.Open.Message);
        Play.Do("answer no");
        Assert.False(Engine.QuitRequested);
        Play.Do("back", "answer yes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void BackKeyClosesOneThingInOrder()
    {
        // One gem lets TransformGemToCoins open the question box, which makes it the topmost of
        // seven panels.
        Play.Home(gems: 1);
        Play.Do("click InventoryManager EnableSelectorButtons", "click Settings SetActive true", "click TravelMenu SetActive true",
            "click GamePoppeer StartGame", "click CatMosquino SetActive true", "click InventoryManager EnableNewCatShare", "click ItemManager TransformGemToCoins");
        // Listed from the last opened to the first. Each back must close exactly the first panel
        // still open, leave every later panel shown, and open no quit dialog while any panel
        // remains.
        string[] open = { "QuestionBox", "NewCatShare", "CatMosquino", "MiniGame", "AlbumSelector", "TravelMenu", "Settings" };
        for (int i = 0; i < open.Length; i++)
        {
            Assert.All(open.Skip(i), n => Assert.True(Play.Shown(n), n));
            Play.Do("back");
            Assert.False(Play.Shown(open[i]), open[i]);
            Assert.Null(AndroidDialog.Open);
        }
        // Closing the question box with back does not carry out the exchange.
        Assert.Equal(1, Play.Gems);
    }

    [Fact]
    public void LookAroundRoom()
    {
        Play.Home();
        Play.Do("drag Room -200 100");
        // World units per screen pixel for an orthographic camera: the view is 2 *
        // orthographicSize tall across Screen.height pixels. For example, size 5 and height 1000
        // give 0.01, so a 200 px drag moves the camera 2 units, opposite to the drag.
        float unit = 2 * Camera.main.orthographicSize / Screen.height;
        Assert.Equal(200 * unit, CameraAt.x, 2);
        Assert.Equal(-100 * unit, CameraAt.y, 2);
    }

    [Fact]
    public void CameraStaysInsideRoom()
    {
        Play.Home();
        Bounds b = Play.Get<SpriteRenderer>("Room").bounds;
        // v is the half-height and h the half-width of the view in world units. A clamped camera
        // sits so the view's edge meets the room's bounds, which puts its centre at b.max minus
        // the half extent.
        float v = Camera.main.orthographicSize, h = v * Screen.width / Screen.height;
        Play.Do("drag Room -3000 -3000");
        Assert.Equal(b.max.x - h, CameraAt.x, 3);
        Assert.Equal(b.max.y - v, CameraAt.y, 3);
        // The drag is done twice so the camera surely reaches the opposite corner.
        Play.Do("drag Room 3000 3000", "drag Room 3000 3000");
        Assert.Equal(b.min.x + h, CameraAt.x, 3);
        Assert.Equal(b.min.y + v, CameraAt.y, 3);
    }

    [Fact]
    public void OpenWebLink()
    {
        Play.Home();
        Play.Do("click InventoryManager EnableSettings");
        // The link is checked through the text the command prints.
        Assert.Contains("[open url] https://example.com/", ServicesTests.Out("click OnClickSendToWeb SendToWeb https://example.com/"));
    }

    [Fact]
    public void TripCountUnlocks()
    {
        // At 3 trips the album button shows but the minigame button does not. The one Trip reaches
        // 4 trips and shows the new minigame button. With 4 gems, the price of a random cat, the
        // buy-cat tutorial also shows.
        Play.Home(gems: 4, trips: 3);
        Assert.True(Play.Shown("AlbumButton"));
        Assert.False(Play.Shown("MiniGameButton"));
        Trip();
        Assert.True(Play.Shown("MiniGameButton_New"));
        Assert.True(Play.Logged("Tutorial step=Tutorial8"));
        Assert.False(Play.Shown("BellButton"));
        Assert.True(Play.Shown("BuyCatTutorial"));
        // After the restart at 7 trips the bell button shows and the "New" marker is gone.
        PlayerPrefs.SetInt("moneyforcollege.txt?tag=TheftTimes", 7);
        Play.Restart();
        Assert.True(Play.Shown("BellButton"));
        Assert.False(Play.Shown("MiniGameButton_New"));
        // The Trip reaching 8 trips brings the boutique tutorial after a delay, and coins rise by
        // 100 during that wait.
        Trip();
        int coins = Play.Coins;
        Assert.False(Play.Shown("BoutiqueTutorial"));
        Play.Do("wait 2");
        Assert.True(Play.Shown("BoutiqueTutorial"));
        Assert.Equal(coins + 100, Play.Coins);
    }

    [Fact]
    public void EditorGenerators()
    {
        Play.Home();
        // The short wait lets the generators fill the room before its children are counted.
        Play.Do("wait 0.1");
        Transform items = Play.Get("RoomItems").transform, cats = Play.Get("RoomCats").transform;
        Assert.Equal(18, items.childCount);
        Assert.Equal(12, cats.childCount);
        for (int i = 0; i < 18; i++)
        {
            SceneItem s = items.GetChild(i).GetComponent<SceneItem>();
            // Item child i is named and numbered i + 1, with room_n and item_n sprites; cats get
            // matching SceneCat_n, skin_n, an and bn names.
            Assert.Equal((i + 1).ToString(), s.name);
            Assert.Equal(i + 1, s.ID);
            Assert.Equal("room_" + (i + 1), s.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("item_" + (i + 1), s.holdeableSprite.name);
        }
        for (int i = 0; i < 12; i++)
        {
            SceneCat c = cats.GetChild(i).GetComponent<SceneCat>();
            int n = i + 1;
            Assert.Equal(("SceneCat_" + n, "skin_" + n, "a" + n, "b" + n), (c.name, c.portraitSprite.name, c.Idle1.name, c.Idle2.name));
        }
        // Setting GenerateShopItems to true makes the generator fill the tail list in the next
        // frames. Names count up from 0 while this pair's shop sprites run from shop8 down to
        // shop7.
        Play.Do("set GenerateShopItems once true", "wait 0.02");
        List<DressPair> tails = CatDressManager.instance.TailItems;
        Assert.Equal(new[] { "0|shop8", "1|shop7" }, tails.Select(t => t.Name + "|" + t.ShopSprite.name));
    }

    [Fact]
    public void SmallParts()
    {
        Play.Home();
        // DisableSelfCall hides the ThankYou panel.
        Play.Do("click ThankYou SetActive true", "click ThankYou DisableSelfCall");
        Assert.False(Play.Shown("ThankYou"));
        Assert.Contains("[sound] purr", ServicesTests.Out("click Settings PlaySound purr"));
        Play.Do("click RewardedCalendar ShowCalendar");
        // Calendar day 7 pays 45 coins, and day 5 pays a gem.
        Assert.Equal(("Day 7", "45", "coin"), (Play.Text("Day_7_Label"), Play.Text("Day_7_Amount"), Play.Get<Image>("Day_7_Reward").sprite.name));
        Assert.Equal("gem", Play.Get<Image>("Day_5_Reward").sprite.name);
        Assert.False(Play.Get<Button>("GemExchangeButton").interactable);
        // Turning GameUI off and on makes it read lockgemui again without a restart, which enables
        // the exchange button.
        PlayerPrefs.SetInt("lockgemui", 1);
        Play.Do("click GameUI SetActive false", "click GameUI SetActive true");
        Assert.True(Play.Get<Button>("GemExchangeButton").interactable);
        // With UNLOCKEDS_1 saved, skin 2 has a room copy. Tapping the cat changes its scale for a
        // moment, and the scale is back to 1 after 0.5 s.
        PlayerPrefs.SetInt("UNLOCKEDS_1", 1);
        Play.Restart();
        Transform cat = Play.Get("Cat").transform;
        Play.Do("tap Cat");
        Assert.NotEqual(1f, cat.localScale.x);
        Play.Do("wait 0.5");
        Assert.Equal(1f, cat.localScale.x);
        // SceneCat: the room copy of skin 2 swaps its two sprites.
        SpriteRenderer room = Play.Get<SpriteRenderer>("SceneCat_2");
        var seen = new List<string>();
        // Steps single frames, up to 400, and records each change of the room copy's sprite until
        // three are seen.
        for (int f = 0; f < 400 && seen.Count < 3; f++)
        {
            Engine.Frame();
            if (seen.LastOrDefault() != room.sprite.name) seen.Add(room.sprite.name);
        }
        Assert.Equal(new[] { "a2", "b2", "a2" }, seen);
    }

    /// <summary>
    /// Opens the bio first so BioText holds the current cat's bio. Then joins coins, gems, luck,
    /// happiness, the sorted skin and item ids, the hat, the theft count, the name, the cat sprite,
    /// the state and the bio with "|"; sorting keeps set order out of the comparison.
    /// </summary>
    static string Progress()
    {
        ItemManager im = ItemManager.instance;
        Play.Do("click BioManager EnableBio Cat");
        return string.Join("|", Play.Coins, Play.Gems, im.CurrentLuck, im.HappyLevel, string.Join(",", im.UnlockedSkins.OrderBy(i => i)),
            string.Join(",", im.UnlockedItems.OrderBy(i => i)), Play.Get<SpriteRenderer>("CatHat").sprite.name, Cat.TheftCount,
            Play.Text("CatName"), Play.Get<SpriteRenderer>("Cat").sprite.name, Cat.maincat.currentState, Play.Text("BioText"));
    }

    [Fact]
    public void ProgressKept()
    {
        // One session touches every saved area: a trip, a random cat for 4 of the 5 gems, luck, a
        // hat, a rename, Spanish, feeding by holding the cat, and a final send that leaves the cat
        // away.
        Play.Home(coins: 300, gems: 5);
        Trip();
        Play.Do("click InventoryManager BuyRandomCatSkin", "wait 4", "back", "click InventoryManager BuyLuck",
            "click InventoryManager EnableBoutique", "click Hat1 OnTap", "click QuestionBox CallYesAction", "back",
            "click BioManager EnableBio Cat", "type BioNameInput Tom", "click BioManager SaveNameChange BioNameInput",
            "click InventoryManager SetLenguageSpanish", "click InventoryManager EnableCatFedding", "wait 0.3", "hold Cat 2.5", "wait 1",
            "tap Cat", "wait 0.3", "click Cat NormalTravel");
        string before = Progress();
        // Read left to right: luck 1, happiness above 0, two skins, one item, hat1 worn, two trips
        // (Trip plus the last send), the name Tom, and the cat Hidden.
        Assert.Matches(@"\|1\|[1-9]\d*\|\d+,\d+\|\d+\|hat1\|2\|Tom\|skin_\d+\|Hidden\|", before);
        Assert.Contains(Play.Text("BioText"), Google2u.Cats.Rows.Select(r => r._BIO_SP));
        Play.Restart();
        // One second after the restart lets start-up finish before the second snapshot is taken.
        Play.Do("wait 1");
        Assert.Equal(before, Progress());
    }
}
