/*
 * Drives the album, cat chooser, bio editor, boutique and bubble minigame through Play command
 * strings, then checks the sprites, texts, currencies and save keys that result. Tests start from
 * Play.Home or the local Home helper, which writes extra unlock keys into the save and restarts so
 * the game's start-up code reads them. Commands run in order through Play.Do, and "wait" steps
 * advance game time so animated transitions finish before an assert. Restarts keep the save
 * folder, so the restart-then-assert steps check what was saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AlbumAndShopTests
{
    /// <summary>
    /// Play.Home has already restarted once, so keys written here reach the game only through this
    /// second Restart. Each key is stored as 1; for example, Home(0, 0, "UNLOCKEDI_2") makes item 2
    /// unlocked by the time the scene's Starts run.
    /// </summary>
    static void Home(int coins = 0, int gems = 0, params string[] keys)
    {
        Play.Home(coins, gems);
        foreach (string k in keys) PlayerPrefs.SetInt(k, 1);
        Play.Restart();
    }

    /// <summary>
    /// Img reads the sprite name of a UI Image, and Spr reads the sprite name of a room
    /// SpriteRenderer; the tests compare names, not sprite objects.
    /// </summary>
    static string Img(string name) => Play.Get<Image>(name).sprite.name;
    static string Spr(string name) => Play.Get<SpriteRenderer>(name).sprite.name;

    [Fact]
    public void Album()
    {
        // Play.Home also unlocks skin 0, so with UNLOCKEDS_3 the cat album counts two skins,
        // "2/12". UNLOCKEDI_2 is the only item, so the item album shows "1/18".
        Home(0, 0, "UNLOCKEDI_2", "UNLOCKEDS_3");
        Play.Do("click InventoryManager EnableSelectorButtons");
        Assert.True(Play.Shown("AlbumSelector"));
        Play.Do("click InventoryManager OpenCollectorById 0");
        Assert.Equal("1/18", Play.Text("AlbumCount"));
        // In the item album, item 2 sits in slot 1 and the locked slot 0 shows the mystery
        // picture.
        Assert.Equal("item_2", Img("AlbumImage_1"));
        Assert.Equal("mystery_item", Img("AlbumImage_0"));
        Play.Do("click InventoryManager NextPage");
        Assert.Equal("item_2", Img("AlbumImage_10"));
        Play.Do("click InventoryManager PreviousPage");
        Assert.Equal("item_2", Img("AlbumImage_1"));
        // The selector is reopened before choosing collector 1, which switches the album to the
        // cats.
        Play.Do("click InventoryManager EnableSelectorButtons", "click InventoryManager OpenCollectorById 1");
        Assert.Equal("2/12", Play.Text("AlbumCount"));
        // The two unlocked skins, 0 and 3, fill slots 0 and 1 as skin_1 and skin_4, so sprite
        // numbers run one above the skin id; slot 2 is locked.
        Assert.Equal(new[] { "skin_1", "skin_4", "mystery_cat" }, new[] { 0, 1, 2 }.Select(i => Img("AlbumImage_" + i)));
        Assert.True(Play.Shown("AlbumMark_1"));
        Assert.False(Play.Shown("AlbumMark_2"));
        // Slot 12 lies past the twelve cats (slots 0 to 11) and shows the empty sprite.
        Assert.Equal("empty", Img("AlbumImage_12"));
        Assert.True(Play.Get<Image>("CatPageBubble_0").color == Color.white);
        // Dragging the strip 300 px left turns to the next page, and the white bubble moves from 0
        // to 1.
        Play.Do("drag AlbumStrip -300 0");
        Assert.True(Play.Get<Image>("CatPageBubble_1").color == Color.white);
        Assert.False(Play.Get<Image>("CatPageBubble_0").color == Color.white);
        // With 20 items the third page holds the last two.
        PlayerPrefs.SetInt("UNLOCKEDI_19", 1);
        // Each clone of item "18" gets its new ID before any Start runs, so the album is built
        // with 20 items; ID 19 was saved as unlocked just above.
        Play.Restart(() => { for (int id = 19; id <= 20; id++) Object.Instantiate(Play.Get("18")).GetComponent<SceneItem>().ID = id; });
        Play.Do("click InventoryManager EnableSelectorButtons", "click InventoryManager OpenCollectorById 0", "click InventoryManager NextPage");
        Assert.Equal("item_18", Img("AlbumImage_9"));
    }

    [Fact]
    public void ChooseCatFromAlbum()
    {
        Home(0, 0, "UNLOCKEDS_3");
        // SetSprite on album slot 1 picks skin_4 (skin id 3), and waiting 1.5 s lets the swap
        // finish. The new main cat's room copy, SceneCat_4, is hidden, and the previous main cat,
        // SceneCat_1, now shows in the room.
        Play.Do("click InventoryManager EnableSelectorButtons", "click InventoryManager OpenCollectorById 1", "click Cat SetSprite AlbumImage_1", "wait 1.5");
        Assert.Equal("skin_4", Spr("Cat"));
        Assert.Equal("Biscuit", Play.Text("CatName"));
        Assert.True(Play.Shown("SceneCat_1"));
        Assert.False(Play.Shown("SceneCat_4"));
        // Slot 2 is the mystery slot, so choosing it leaves skin_4 in place.
        Play.Do("click Cat SetSprite AlbumImage_2", "wait 1.5");
        Assert.Equal("skin_4", Spr("Cat"));
        // The choice is still there after the restart, so it was saved.
        Play.Restart();
        Assert.Equal("skin_4", Spr("Cat"));
    }

    [Fact]
    public void CatNameAndBio()
    {
        Home();
        // In Spanish, both the name field and the bio come from the Spanish texts.
        Play.Do("click InventoryManager SetLenguageSpanish", "click BioManager EnableBio Cat");
        Assert.Equal("Bigotes", Play.Get<InputField>("BioNameInput").text);
        Assert.Equal("Ama las cajas más que los juguetes.", Play.Text("BioText"));
        // Saving "Tom" renames the cat; the later save with an empty field leaves "Tom", so an
        // empty name is not stored.
        Play.Do("type BioNameInput Tom", "click BioManager SaveNameChange BioNameInput", "type BioNameInput", "click BioManager SaveNameChange BioNameInput");
        Assert.Equal("Tom", Play.Text("CatName"));
        Play.Restart();
        Assert.Equal("Tom", Play.Text("CatName"));
        // Opening the bio from album slot 0 (skin 0, the renamed cat) shows the saved name.
        Play.Do("click InventoryManager EnableSelectorButtons", "click InventoryManager OpenCollectorById 1", "click BioManager EnableBioNoDrag AlbumImage_0");
        Assert.Equal("Tom", Play.Get<InputField>("BioNameInput").text);
    }

    [Fact]
    public void Boutique()
    {
        // 50 coins is exactly Hat1's coin price, so buying it leaves 0 coins, and the bought hat
        // is equipped at once.
        Home(50);
        Play.Do("click InventoryManager EnableBoutique");
        StoreItem hat = Play.Get<StoreItem>("Hat1");
        Assert.Equal(("slot_normal", "50", "coin"), (hat.ImageBackground.sprite.name, hat.PriceLabel.text, hat.CurrencyIcon.sprite.name));
        Play.Do("click Hat1 OnTap", "click QuestionBox CallYesAction");
        Assert.Equal(0, Play.Coins);
        Assert.Equal(("slot_equipped", "Remove"), (hat.ImageBackground.sprite.name, hat.TextLabel.text));
        Assert.Equal("hat1", Spr("CatHat"));
        // Opening DressNode lists its items in child order: Dress1, then Dress2.
        Play.Do("click CatChanel SetActive true", "click CatChanel EnableNode DressNode");
        Assert.Equal(new[] { "Dress1", "Dress2" }, Play.Get("DressContent").GetComponentsInChildren<StoreItem>().Select(s => s.name));
        Play.Restart();
        Assert.Equal("hat1", Spr("CatHat"));
        // The worn hat is also saved under the wereable_cat_hat0 key.
        Assert.Equal(1, PlayerPrefs.GetInt("wereable_cat_hat0"));
    }

    // Purchasable / avaiable / equipped; gems pay the gem price; too little money opens no box.
    [Fact]
    public void BoutiqueStates()
    {
        // Hat1 costs 50 coins, so 10 coins open no question box. Hat2 is paid with both gems while
        // coins stay at 10.
        Home(10, 2);
        Play.Do("click InventoryManager EnableBoutique", "click Hat1 OnTap");
        Assert.False(Play.Shown("QuestionBox"));
        Play.Do("click Hat2 OnTap", "click QuestionBox CallYesAction");
        Assert.Equal((10, 0), (Play.Coins, Play.Gems));
        Assert.Equal("hat2", Spr("CatHat"));
        // Tapping an equipped item takes it off: the state becomes avaiable, the hat sprite
        // becomes empty, and the saved wereable_cat_hat key is deleted. Tapping again puts it back
        // on without charging.
        Play.Do("click Hat2 OnTap");
        StoreItem hat = Play.Get<StoreItem>("Hat2");
        Assert.Equal((eStoreItemState.avaiable, "slot_available", "Wear"), (hat.state, hat.ImageBackground.sprite.name, hat.TextLabel.text));
        Assert.Equal("empty", Spr("CatHat"));
        Assert.False(PlayerPrefs.HasKey("wereable_cat_hat"));
        Play.Do("click Hat2 OnTap");
        Assert.Equal(eStoreItemState.equipped, hat.state);
        Assert.Equal("hat2", Spr("CatHat"));
        // With 0 gems, tapping the gem-priced Glass2 opens no box and costs nothing.
        Play.Do("click CatMosquino OpenGlassTab", "click Glass2 OnTap");
        Assert.False(Play.Shown("QuestionBox"));
        Assert.Equal(0, Play.Gems);
        // A short tab after a long one keeps a positive content height.
        for (int i = 0; i < 10; i++) CatDressManager.instance.HatItems.Add(CatDressManager.instance.HatItems[0]);
        Play.Do("click CatMosquino OpenHatTab", "click CatMosquino OpenGlassTab");
        Assert.True(Play.Get<RectTransform>("BoutiqueContent").sizeDelta.y > 0);
    }

    [Fact]
    public void BubbleGame()
    {
        Home();
        // Waiting 2 s before the first tap leaves time for bubbles to spawn.
        Play.Do("click GamePoppeer StartGame", "wait 2");
        Assert.Equal("0", Play.Text("MiniGameScore"));
        // tap until a coin bubble and a plain one have popped; coins come in twos
        for (int i = 0; i < 400 && (Play.Coins == 0 || Play.Text("MiniGameScore") == "0"); i++)
        {
            int coins = Play.Coins;
            // A coin bubble adds coins in pairs, so each tap changes coins by an even amount. The
            // loop stops once coins and score are both above zero, or after 400 taps.
            Play.Do("tap Bubble(Clone)", "wait 1");
            Assert.Equal(0, (Play.Coins - coins) % 2);
        }
        Assert.True(Play.Coins > 0);
        int score = int.Parse(Play.Text("MiniGameScore"));
        Assert.True(score > 0);
        // Bubbles taken again from the pool can be tapped.
        Play.Do("wait 5");
        // Each bubble still on screen is either tapped, self-popping, or has its image raycast
        // target on; a bubble reused from the pool must have raycasts turned back on to be
        // tappable.
        Assert.All(Object.FindObjectsOfType<BubblePopper>(), b => Assert.True(b.Tapped || b.GetComponent<Animator>().GetBool("SelfPop") || b.GetComponent<Image>().raycastTarget));
        Play.Do("back", "wait 0.1");
        Assert.False(Play.Shown("MiniGame"));
        // Ending the game puts each bubble back in the pool once.
        var pool = (Stack<BubblePopper>)typeof(GamePoppeer).GetField("Poppers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GamePoppeer.instance);
        Assert.Equal(pool.Count, pool.Distinct().Count());
        // Ending the game logs the final score and reports it to both leaderboards.
        Assert.True(Play.Logged("ExitPopperGame bubbles=" + score));
        Assert.Equal(score, GooglePlayManager.Scores["YOUR_LEADERBOARD_ID"]);
        Assert.Equal(score, GameCenterManager.Scores.Values.Single());
        // Starting the game while the cat is away, then forcing the cat back, closes the minigame.
        Play.Do("tap Cat", "wait 0.3", "click Cat NormalTravel", "click GamePoppeer StartGame", "click Cat ForceCatReturn", "wait 1");
        Assert.False(Play.Shown("MiniGame"));
    }
}
