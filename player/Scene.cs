// The scene: the game's components on GameObjects, fields wired as the scene file would, blank
// placeholder sprites and clips named as the code looks them up. The room generators run one frame
// first, as in the editor. Objects are built inactive and switched on together, so Awake and OnEnable
// see wired fields; Start and Update follow creation order, so the managers come first. Prefabs wait
// under the inactive "Prefabs" object.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Caches sprites by name, so repeated names share one Sprite instance. The size given on the
    /// first call is the one kept, which means every later Blank("coin") gets the same 100x100
    /// sprite.
    /// </summary>
    static Dictionary<string, Sprite> sprites;
    /// <summary>
    /// Root objects held inactive until Activate turns them on.
    /// </summary>
    static List<GameObject> roots;
    static Transform canvas, prefabs;

    /// <summary>
    /// An active object with the name wins over an inactive one, and the first inactive match is
    /// kept as the fallback. If no object has the name, the name is tried as a type in Cat's
    /// assembly. Find("TapperGoldenCat") then returns the first object carrying that component, one
    /// of the objects named "GoldenCat".
    /// </summary>
    public static GameObject Find(string name)
    {
        GameObject inactive = null;
        foreach (GameObject g in Engine.Objects)
            if (g.name == name)
            {
                if (g.activeInHierarchy) return g;
                inactive ??= g;
            }
        if (inactive != null) return inactive;
        System.Type type = typeof(Cat).Assembly.GetType(name);
        if (type == null || !typeof(Component).IsAssignableFrom(type)) return null;
        foreach (GameObject g in Engine.Objects)
            if (g.GetComponent(type) != null) return g;
        return null;
    }

    static Sprite Blank(string name, float w = 100, float h = 100)
    {
        if (!sprites.TryGetValue(name, out Sprite s)) sprites[name] = s = new Sprite(name, w, h);
        return s;
    }

    /// <summary>
    /// The range is inclusive: Blanks("skin_", 1, 12) gives skin_1 to skin_12, twelve sprites.
    /// </summary>
    static List<Sprite> Blanks(string prefix, int from, int to, float w = 100, float h = 100)
    {
        var list = new List<Sprite>();
        for (int i = from; i <= to; i++) list.Add(Blank(prefix + i, w, h));
        return list;
    }

    /// <summary>
    /// With a parent, the local transform is kept. A root object is made inactive, and it goes into
    /// roots only when it is meant to be active, so a root built inactive stays off after Activate.
    /// A child stays active unless asked otherwise, so it comes on with its root.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        if (!active || parent == null) g.SetActive(false);
        if (active && parent == null) roots.Add(g);
        return g;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        => Go(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Position is set after parenting, so x and y are world coordinates.
    /// </summary>
    static SpriteRenderer Spr(string name, Transform parent, float x, float y, Sprite s, bool active = true)
    {
        SpriteRenderer r = Add<SpriteRenderer>(name, parent, active);
        r.sprite = s;
        r.transform.position = new Vector3(x, y, 0);
        return r;
    }

    /// <summary>
    /// Unlike Go, this never adds to roots or deactivates a parentless object. Positions here are
    /// canvas coordinates.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float w = 120, float h = 60, bool active = true)
    {
        var g = new GameObject(name);
        RectTransform rt = g.AddComponent<RectTransform>();
        if (parent != null) rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(w, h);
        rt.position = new Vector3(x, y, 0);
        if (!active) g.SetActive(false);
        return g;
    }

    static Image Img(string name, Transform parent, float x, float y, float w = 120, float h = 60, string sprite = null, bool active = true)
    {
        Image i = Ui(name, parent, x, y, w, h, active).AddComponent<Image>();
        if (sprite != null) i.sprite = Blank(sprite);
        return i;
    }

    static Text Txt(string name, Transform parent, float x, float y, string text = "", bool active = true)
    {
        Text t = Ui(name, parent, x, y, 200, 40, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Panels are 600x900, centred on the canvas and built inactive unless asked otherwise.
    /// </summary>
    static GameObject Panel(string name, bool active = false) => Img(name, canvas, 360, 640, 600, 900, "panel", active).gameObject;

    static GameObject Tutorial(string name) => Img(name, canvas, 360, 900, 400, 100, "tutorial", false).gameObject;

    static AudioClip Clip(string name, float length) => new AudioClip(name, length);

    public static void Build()
    {
        // Both lists start empty on each Build.
        sprites = new Dictionary<string, Sprite>();
        roots = new List<GameObject>();

        // The twelve skins are shared by the SpriteManager and Cat.RandomSkins, and skins[0] is
        // also the starting sprite of Cat and FakeCat.
        List<Sprite> skins = Blanks("skin_", 1, 12, 200, 200);
        List<Sprite> hang = Blanks("item_", 1, 18, 80, 80);
        SpriteManager sm = Add<SpriteManager>("SpriteManager");
        sm.CatSkins = skins;
        sm.CatFaces = new List<Sprite>();
        foreach (string f in new[] { "a1", "a2", "b1", "b2", "c1", "c2", "d1", "d2", "smile", "happy", "eata1", "eata2", "eatb1", "eatb2", "peta", "peta1", "petb1", "petb2", "petc1", "petc2" })
            sm.CatFaces.Add(Blank(f));
        sm.Items = hang;
        sm.PopReward = new List<Sprite> { Blank("coin"), Blank("gem"), Blank("bubble") };
        sm.Empty = Blank("empty");
        sm.MysteryItem = Blank("mystery_item");
        sm.MysteryCat = Blank("mystery_cat");
        // These roots are built inactive and so never enter roots; they stay off after both
        // Activate calls.
        sm.CoinParticle = Spr("CoinParticle", null, 0, 0, Blank("coin"), false).gameObject;
        sm.GemParticle = Spr("GemParticle", null, 0, 0, Blank("gem"), false).gameObject;
        prefabs = Go("Prefabs", null, false).transform;
        // The heart keeps its own active flag on, but it is inactive in hierarchy while Prefabs is
        // off.
        sm.HeartParticlePrefab = Spr("Heart", prefabs, 0, 0, Blank("heart")).gameObject;
        sm.FullFood = Blank("food_full");
        sm.HalfFood = Blank("food_half");
        sm.PoorFood = Blank("food_poor");
        sm.NormalSlot = Blank("slot_normal");
        sm.AviableSlot = Blank("slot_available");
        sm.SelectedSlot = Blank("slot_equipped");
        sm.CoinSprite = Blank("coin");
        sm.GemSprite = Blank("gem");
        // Five mood sprites, mood_0 to mood_4.
        sm.MoodSprites = Blanks("mood_", 0, 4).ToArray();

        GenerateRoomItems gi = Add<GenerateRoomItems>("RoomItems");
        gi.StartID = 1;
        gi.RoomSprites = Blanks("room_", 1, 18, 80, 80);
        gi.HangSprites = hang;
        gi.once = true;
        GenerateRoomCats gc = Add<GenerateRoomCats>("RoomCats");
        gc.onRoomSprite2 = Blanks("a", 1, 12, 150, 150);
        gc.onRoomSprite = Blanks("b", 1, 12, 150, 150);
        // This first pass turns on only the roots made so far: SpriteManager and the two
        // generators. The single frame lets the generators run before any other manager exists.
        Activate();
        Engine.Frame();
        // The generated items are laid out six per row, 2.6 units apart and 3.5 units between rows
        // from y 5. Child 7, for example, goes to (-3.9, 1.5).
        for (int i = 0; i < gi.transform.childCount; i++)
            gi.transform.GetChild(i).position = new Vector3(-6.5f + 2.6f * (i % 6), 5f - 3.5f * (i / 6), 0);
        // Cats use the same grid from y -1.5, so child 6 starts a second row at (-6.5, -5).
        for (int i = 0; i < gc.transform.childCount; i++)
            gc.transform.GetChild(i).position = new Vector3(-6.5f + 2.6f * (i % 6), -1.5f - 3.5f * (i / 6), 0);
        // Activate has already cleared roots, so the generators are switched off and queued again.
        // They come back on first in the final pass.
        foreach (GameObject made in new[] { gi.gameObject, gc.gameObject })
        {
            made.SetActive(false);
            roots.Add(made);
        }

        InventoryManager im = Add<InventoryManager>("InventoryManager");
        Add<ItemManager>("ItemManager");
        SoundManager sound = Add<SoundManager>("SoundManager");
        CatDressManager dress = Add<CatDressManager>("CatDressManager");

        GameObject camGo = Go("MainCamera");
        // The tag lets Camera.main find this camera, and ScreenPoint in Program uses it.
        // RoomCamera is untagged, so it does not compete.
        camGo.tag = "MainCamera";
        camGo.transform.position = new Vector3(0, 0, -10);
        Camera cam = camGo.AddComponent<Camera>();
        cam.orthographicSize = 5;
        CameraDrag drag = camGo.AddComponent<CameraDrag>();
        GameObject world = Go("World");
        SpriteRenderer room = Spr("Room", world.transform, 0, 0, Blank("room", 1600, 1400));
        // z 1 places the room behind the sprites at z 0 as seen from the cameras at z -10.
        room.transform.position = new Vector3(0, 0, 1);
        room.gameObject.AddComponent<GameManager>();
        // The pivot parents Cat and FakeCat and is handed to CameraDrag and HiResCreenShots.
        Transform pivot = Go("CatPivot", world.transform).transform;
        SpriteRenderer catR = Spr("Cat", pivot, 0, -2.5f, skins[0]);
        GameObject catGo = catR.gameObject;
        catGo.AddComponent<Animator>();
        ScaleOnEnable catScale = catGo.AddComponent<ScaleOnEnable>();
        Cat cat = catGo.AddComponent<Cat>();
        drag.RoomBG = room;
        drag.CatPivot = pivot;
        drag.DustParticle = Spr("Dust", world.transform, 0, 0, Blank("dust"), false).gameObject;

        cat.DogeSprite = Blank("doge", 200, 200);
        cat.RandomSkins = skins.ToArray();
        // The cat's parts are placed in world coordinates around the cat at y -2.5.
        cat.CatFace = Spr("CatFace", catGo.transform, 0, -2.2f, Blank("a1"));
        cat.HandCoin = Spr("HandCoin", catGo.transform, 0.6f, -3f, Blank("coin"), false);
        cat.HandGem = Spr("HandGem", catGo.transform, -0.6f, -3f, Blank("gem"), false);
        cat.itemRenderer = Spr("CatItem", catGo.transform, 0, -3.2f, Blank("empty"));
        dress.HatRender = Spr("CatHat", catGo.transform, 0, -1.6f, Blank("empty"));
        dress.GlassRender = Spr("CatGlasses", catGo.transform, 0, -2.2f, Blank("empty"));
        dress.DressRender = Spr("CatDress", catGo.transform, 0, -2.8f, Blank("empty"));
        dress.TailRender = Spr("CatTail", catGo.transform, 0.9f, -2.8f, Blank("empty"));
        cat.FakeCat = Spr("FakeCat", pivot, 1.6f, -2.5f, skins[0], false);
        cat.FakeCat.gameObject.AddComponent<Animator>();
        cat.scaler = catScale;
        // Six delays: three Tutorial ones of 5, 8 and 10 seconds and three Long ones of 1, 2 and 3
        // minutes.
        cat.Delays = new[]
        {
            Delay(5, DelayType.Seconds, DelayGroup.Tutorial), Delay(8, DelayType.Seconds, DelayGroup.Tutorial), Delay(10, DelayType.Seconds, DelayGroup.Tutorial),
            Delay(1, DelayType.Minutes, DelayGroup.Long), Delay(2, DelayType.Minutes, DelayGroup.Long), Delay(3, DelayType.Minutes, DelayGroup.Long)
        };
        SpriteRenderer food = Spr("Food", world.transform, 0, 0, Blank("food_full"), false);
        GameObject hand = Spr("Hand", world.transform, 0, 0, Blank("hand"), false).gameObject;

        TutorialManager tut = Add<TutorialManager>("TutorialManager");

        // Ui does not register roots, so the canvas is switched off and queued by hand. At
        // 720x1280 centred on (360, 640), its children are placed over x 0..720 and y 0..1280.
        GameObject canvasGo = Ui("Canvas", null, 360, 640, 720, 1280);
        canvasGo.SetActive(false);
        roots.Add(canvasGo);
        canvas = canvasGo.transform;

        GameObject gameUI = Ui("GameUI", canvas, 360, 640, 720, 1280);
        Transform g = gameUI.transform;
        im.CoinText = Txt("Coins", g, 110, 1240, "0");
        im.GemText = Txt("Gems", g, 300, 1240, "0");
        im.MoodSlider = Img("MoodBar", g, 560, 1240, 200, 30, "mood_bar");
        im.MoodScale = im.MoodSlider.gameObject.AddComponent<ScaleOnEnable>();
        im.MoodSprite = Img("MoodFace", g, 440, 1240, 40, 40, "mood_0");
        im.MoodText = Txt("MoodText", g, 660, 1240, "0%");
        im.CatNameText = Txt("CatName", g, 360, 1180);
        im.Book = Img("Book", g, 640, 1100, 100, 100, "book_closed");
        im.BookClosedSprite = Blank("book_closed");
        im.BookOpenSprite = Blank("book_open");
        Image adsButton = Img("AdsButton", g, 80, 1100, 100, 100, "ad");
        GameObject gemPrefButton = Img("GemExchangeButton", g, 200, 1100, 100, 100, "exchange").gameObject;
        gemPrefButton.AddComponent<Button>();
        OnEnableDisablePref pref = gemPrefButton.AddComponent<OnEnableDisablePref>();
        pref.keyname = "lockgemui";
        InitPlayServicesButton play = Img("InitPlayServicesButton", g, 80, 980, 100, 100).gameObject.AddComponent<InitPlayServicesButton>();
        play.PlaySprite = Blank("play_games");
        // The tutorial counts wired here are 1, 4 and 7 for the album, mini game and bell buttons.
        Trigger(tut, "AlbumButton", g, 640, 980, 1);
        Trigger(tut, "MiniGameButton", g, 640, 860, 4);
        GameObject bell = Trigger(tut, "BellButton", g, 640, 740, 7);
        OnCoinEnable bellC = bell.AddComponent<OnCoinEnable>();
        bellC.mButton = bell.AddComponent<Button>();
        bellC.PriceLabel = Txt("BellPrice", bell.transform, 640, 700, "100");

        GameObject away = Img("CatAwayUI", canvas, 360, 300, 300, 80, "cat_away", false).gameObject;
        cat.CatBackUI = away;
        cat.BackAnimator = away.AddComponent<Animator>();
        cat.Timer = Txt("CatTimer", away.transform, 360, 300);
        cat.CameraUI = Img("CameraUI", canvas, 80, 200, 100, 100, "camera", false).gameObject;
        GameObject travel = Img("TravelMenu", canvas, 360, 520, 400, 200, "panel", false).gameObject;
        cat.TravelMenuUI = travel;
        Img("NormalTravelButton", travel.transform, 260, 520, 160, 80, "travel");
        GameObject lucky = Img("LuckyTravelButton", travel.transform, 460, 520, 160, 80, "lucky_travel").gameObject;
        lucky.AddComponent<Button>();
        lucky.AddComponent<SetEnabledOnLuck>().LuckText = Txt("LuckText", lucky.transform, 460, 480);

        tut.GameUI = gameUI;
        tut.Room = room;
        tut.StopButton = Img("StopButton", canvas, 360, 200, 200, 80, "stop", false).gameObject;
        tut.ConfirmButton = Img("ConfirmButton", canvas, 250, 200, 200, 80, "confirm", false).gameObject;
        tut.RerrollCatSkins = Img("RerollButton", canvas, 470, 200, 200, 80, "reroll", false).gameObject;
        tut.LastChance = Tutorial("LastChance");
        tut.RoomTutorialUI = Tutorial("RoomTutorial");
        tut.WaitCatTutorial = Tutorial("WaitCatTutorial");
        tut.CatReturnedUI = Tutorial("CatReturnedTutorial");
        tut.UnlockMoreCatsUI = Tutorial("UnlockMoreCats");
        tut.MoodTutorialWindow = Tutorial("MoodTutorial");
        tut.BoutiqueTutorialWindow = Tutorial("BoutiqueTutorial");
        tut.LastDialogueUI = Tutorial("LastDialogue");
        tut.BuyCatTutorial = Tutorial("BuyCatTutorial");

        im.GameUI = gameUI;
        im.Hand = hand;
        im.Food = food;
        im.Selector = Panel("AlbumSelector");
        Img("ItemsAlbumButton", im.Selector.transform, 250, 640, 180, 180, "album_items");
        Img("CatsAlbumButton", im.Selector.transform, 470, 640, 180, 180, "album_cats");
        im.Shop = Panel("Shop");
        im.BuyRandomButton = Img("BuyCatButton", im.Shop.transform, 360, 1000, 200, 80, "buy_cat");
        // Four gem packs in rows 120 apart, from gems_10 at y 860 down to gems_200 at 500. Each
        // price text sits inside its Buy_ button, and the prices array goes to both purchase
        // managers.
        Text[] prices = new Text[4];
        string[] skus = { "gems_10", "gems_25", "gems_70", "gems_200" };
        for (int i = 0; i < 4; i++) prices[i] = Txt("Price_" + skus[i], Img("Buy_" + skus[i], im.Shop.transform, 360, 860 - 120 * i, 300, 100, "gem_pack").transform, 360, 860 - 120 * i);
        im.Settings = Panel("Settings");
        im.Settings.AddComponent<PlayFX>();
        GameObject web = Img("OnClickSendToWeb", im.Settings.transform, 360, 500, 200, 80, "web").gameObject;
        web.AddComponent<Button>();
        web.AddComponent<OnClickSendToWeb>();
        im.HandTutorialText = Txt("PetTutorial", canvas, 360, 1000, "", false).gameObject;
        im.FoodTutorialText = Txt("FoodTutorial", canvas, 360, 1000, "", false).gameObject;
        im.GameOverBanner = Img("GameOverBanner", canvas, 360, 900, 500, 200, "banner_complete", false).gameObject;
        im.LuckyParticles = Img("LuckyParticles", canvas, 460, 560, 100, 100, "stars", false).gameObject;
        im.BlackBG = Img("BlackBG", canvas, 360, 640, 720, 1280, "black", false).gameObject;
        im.ShareUI = Img("ShareUI", canvas, 360, 200, 300, 100, "share", false).gameObject;
        im.Flash = Img("Flash", canvas, 360, 640, 720, 1280, "white", false);
        im.ItemBubbleColor = new Color(0.6f, 0.6f, 0.6f, 1);
        im.CatBubbleColor = new Color(0.6f, 0.6f, 0.6f, 1);
        im.ItemGridBG = new Color(0.9f, 0.85f, 0.7f, 1);
        im.CatGridBG = new Color(0.75f, 0.85f, 0.95f, 1);
        im.ItemBgColor = new Color(1, 0.95f, 0.85f, 1);
        im.CatalogueBgColor = new Color(0.85f, 0.95f, 1, 1);

        GameObject inv = Panel("Album");
        im.Inventory = inv;
        // The album panel's own Image doubles as the background renderer.
        im.bgInventoryRenderer = inv.GetComponent<Image>();
        im.TopPageText = Txt("AlbumCount", inv.transform, 360, 1040);
        RectTransform strip = Ui("AlbumStrip", inv.transform, 360, 690, 600, 400).GetComponent<RectTransform>();
        strip.gameObject.AddComponent<OnSwipe>();
        Transform pages = Ui("AlbumPages", inv.transform, 360, 640, 600, 400).transform;
        var chunks = new InventoryScrollChunk[2];
        // Two album pages with a 3x3 grid each give image numbers 0 to 17. Each page's chunk
        // shares the swipe strip as its Node.
        for (int p = 0; p < 2; p++)
        {
            GameObject page = Img("AlbumPage_" + p, pages, 360 + 255 * p, 640, 240, 240, "album_page").gameObject;
            InventoryScrollChunk c = chunks[p] = page.AddComponent<InventoryScrollChunk>();
            c.Node = strip;
            c.OriginalPage = p;
            c.OriginalPositon = new Vector3(255 * p, 0, 0);
            c.Mirrors = new Image[9];
            for (int m = 0; m < 9; m++)
            {
                int n = 9 * p + m;
                // Cells are 80 apart around the page centre. For p 1 and m 4, n is 13 and the cell
                // sits at (615, 640); m 0 goes to the top-left at (535, 720).
                float x = 360 + 255 * p + 80 * (m % 3 - 1), y = 640 - 80 * (m / 3 - 1);
                c.Mirrors[m] = Img("AlbumImage_" + n, page.transform, x, y, 70, 70);
                // A small heart mark sits at the cell's lower-right corner.
                Img("AlbumMark_" + n, c.Mirrors[m].transform, x + 25, y - 25, 20, 20, "heart");
            }
        }
        // The two chunks point at each other.
        chunks[0].linkedChunk = chunks[1];
        chunks[1].linkedChunk = chunks[0];
        im.InventoryDragManager = chunks;
        im.ItemBubblesNode = Ui("ItemPageBubbles", inv.transform, 360, 420, 100, 30);
        im.CatBubblesNode = Ui("CatPageBubbles", inv.transform, 360, 420, 100, 30);
        im.PositionItemBubbles = new[] { Img("ItemPageBubble_0", im.ItemBubblesNode.transform, 340, 420, 16, 16, "dot"), Img("ItemPageBubble_1", im.ItemBubblesNode.transform, 380, 420, 16, 16, "dot") };
        im.PositionCatBubbles = new[] { Img("CatPageBubble_0", im.CatBubblesNode.transform, 340, 420, 16, 16, "dot"), Img("CatPageBubble_1", im.CatBubblesNode.transform, 380, 420, 16, 16, "dot") };

        QuestionBox qb = Img("QuestionBox", canvas, 360, 640, 500, 300, "panel", false).gameObject.AddComponent<QuestionBox>();
        qb.gameObject.AddComponent<Button>();
        qb.TextBox = Txt("QuestionText", qb.transform, 360, 700);
        im.questionBox = qb;
        BioManager bio = Panel("BioManager").AddComponent<BioManager>();
        bio.ProfileImage = Img("BioPortrait", bio.transform, 360, 900, 200, 200);
        // This InputField is the one the "type" command writes into.
        bio.TextArea = Ui("BioNameInput", bio.transform, 360, 760, 300, 60).AddComponent<InputField>();
        bio.BioArea = Txt("BioText", bio.transform, 360, 640);
        NewCatShare share = Panel("NewCatShare").AddComponent<NewCatShare>();
        share.BgImage = share.GetComponent<Image>();
        share.CatImage = Img("NewCatImage", share.transform, 360, 700, 300, 300);
        share.ShareButton = Img("NewCatShareButton", share.transform, 360, 400, 200, 80, "share").gameObject;
        share.ExitImage = Img("NewCatExit", share.transform, 620, 1050, 60, 60, "close").gameObject;
        share.CatName = Txt("NewCatName", share.transform, 360, 500, "", false);
        im.NewCatShare = share.gameObject;
        im.newCatShare = share;
        GameObject thanks = Img("ThankYou", canvas, 360, 640, 400, 200, "thank_you", false).gameObject;
        // A single ThankYou object is shared by both purchase managers.
        thanks.AddComponent<DisableSelf>();

        // A single slot prefab is shared by the boutique and CatChanel.
        StoreItem slot = StoreSlot();
        // Each pair list takes two shop sprites starting at the given number: hats get shop1 and
        // shop2, glasses 3 and 4, dresses 5 and 6, tails 7 and 8. The cache makes
        // gen.OnItemClothes reuse the tail pairs' shop7 and shop8.
        dress.HatItems = Pairs("Hat", "hat", eSlotDressType.hat, 1);
        dress.GlassItems = Pairs("Glass", "glass", eSlotDressType.glass, 3);
        dress.DressItems = Pairs("Dress", "dress", eSlotDressType.dress, 5);
        dress.TailItems = Pairs("Tail", "tail", eSlotDressType.tail, 7);
        // Built active, unlike the other panels.
        CatMosquino boutique = Panel("CatMosquino", true).AddComponent<CatMosquino>();
        boutique.slotPrefab = slot;
        boutique.StoreItemsQuantity = 2;
        boutique.StoreContent = Ui("BoutiqueContent", boutique.transform, 360, 600, 500, 600).GetComponent<RectTransform>();
        boutique.Tab = Img("BoutiqueTab", boutique.transform, 100, 900, 80, 80, "tab").GetComponent<RectTransform>();
        im.Boutique = boutique.gameObject;
        CatChanel chanel = Panel("CatChanel", true).AddComponent<CatChanel>();
        chanel.slotPrefab = slot;
        // The four category nodes start inactive, each holding its own content rect.
        chanel.HatNode = Ui("HatNode", chanel.transform, 360, 600, 500, 600, false);
        chanel.GlassNode = Ui("GlassNode", chanel.transform, 360, 600, 500, 600, false);
        chanel.DressNode = Ui("DressNode", chanel.transform, 360, 600, 500, 600, false);
        chanel.TailNode = Ui("TailNode", chanel.transform, 360, 600, 500, 600, false);
        chanel.HatContent = Ui("HatContent", chanel.HatNode.transform, 360, 600, 500, 600).GetComponent<RectTransform>();
        chanel.GlassContent = Ui("GlassContent", chanel.GlassNode.transform, 360, 600, 500, 600).GetComponent<RectTransform>();
        chanel.DressContent = Ui("DressContent", chanel.DressNode.transform, 360, 600, 500, 600).GetComponent<RectTransform>();
        chanel.TailContent = Ui("TailContent", chanel.TailNode.transform, 360, 600, 500, 600).GetComponent<RectTransform>();
        GenerateShopItems gen = Add<GenerateShopItems>("GenerateShopItems");
        gen._manager = dress;
        gen.OnCatClothes = new List<Sprite> { Blank("tail1"), Blank("tail2") };
        gen.OnItemClothes = new List<Sprite> { Blank("shop7"), Blank("shop8") };

        BannerManagger banners = Add<BannerManagger>("BannerManagger");
        banners.AdBanner = Img("AdBanner", canvas, 360, 1050, 500, 120, "banner_ad", false).gameObject;
        banners.AdBellBanner = Img("AdBellBanner", canvas, 360, 1050, 500, 120, "banner_ad_bell", false).gameObject;
        banners.BuyCatBanner = Img("BuyCatBanner", canvas, 360, 1050, 500, 120, "banner_buy_cat", false).gameObject;
        banners.BFDNewCat = Img("NewCatBanner", canvas, 360, 1050, 500, 120, "banner_new_cat", false).gameObject;
        banners.RateUs = Img("RateUs", canvas, 360, 640, 500, 300, "banner_rate", false).gameObject;
        banners.SaleBanner = Img("SaleBanner", canvas, 360, 640, 500, 300, "banner_sale", false).gameObject;
        banners.SaleCross = Img("SaleClose", banners.SaleBanner.transform, 590, 770, 50, 50, "close").gameObject;
        banners.SaleText = Txt("SalePrice", banners.SaleBanner.transform, 360, 600);
        banners.AndroidSaleSKU = banners.iOSSaleSKU = "sale_pack";
        AndroidPurchaseManager android = Add<AndroidPurchaseManager>("AndroidPurchaseManager");
        IOSPurchaseManager ios = Add<IOSPurchaseManager>("IOSPurchaseManager");
        android.CoinSKUS = ios.CoinSKUS = skus;
        android.SaleONESKU = ios.SaleONESKU = "sale_pack";
        android.PriceLabels = ios.PriceLabels = prices;
        android.ThankYou = ios.ThankYou = thanks;
        Add<adsmanager>("adsmanager").AdsButton = adsButton;

        GamePoppeer popper = Add<GamePoppeer>("GamePoppeer");
        popper.GameArea = Img("MiniGame", canvas, 360, 640, 720, 1280, "minigame_bg", false).GetComponent<RectTransform>();
        popper.RectArea = Ui("BubbleArea", popper.GameArea, 360, 640, 560, 900).GetComponent<RectTransform>();
        popper.ScoreText = Txt("MiniGameScore", popper.GameArea, 360, 1180, "0");
        popper.startCount = 10;
        // The bubble template is active itself but stays off in hierarchy under Prefabs.
        GameObject bubble = Ui("Bubble", prefabs, 0, 0, 120, 120);
        bubble.AddComponent<Image>().sprite = Blank("bubble");
        bubble.AddComponent<Animator>();
        BubblePopper bp = bubble.AddComponent<BubblePopper>();
        bp.RewardSprite = Img("BubbleReward", bubble.transform, 0, 0, 60, 60);
        popper.prefab = bp;
        im.gamePopper = popper;

        RewardedCalendar cal = Add<RewardedCalendar>("RewardedCalendar");
        cal.DailyRewardNode = Panel("Calendar");
        cal.DailyRewardNode.AddComponent<ScaleOnEnable>();
        cal.GridOne = Ui("CalendarGrid1", cal.DailyRewardNode.transform, 360, 640, 600, 900, false);
        cal.GridTwo = Ui("CalendarGrid2", cal.DailyRewardNode.transform, 360, 640, 600, 900, false);
        // There are 30 cells: i 0..15 give days 1..16 in grid one, and i 16..29 give days 16..29
        // in grid two. Day 16 therefore appears twice, and its second cell is named Day_16b.
        for (int i = 0; i < 30; i++)
        {
            int day = i < 16 ? i + 1 : i;
            Transform grid = (i < 16 ? cal.GridOne : cal.GridTwo).transform;
            // Four columns 120 apart and rows 160 apart, counted within each grid. For i 21, the
            // cell in grid two sits at (240, 840).
            float x = 120 + 120 * (i % 16 % 4), y = 1000 - 160 * (i % 16 / 4);
            GameObject cell = Img(i == 16 ? "Day_16b" : "Day_" + day, grid, x, y, 110, 150, "day").gameObject;
            GridObject d = cell.AddComponent<GridObject>();
            d.Day = day;
            d.rewardType = day % 5 == 0 ? eRewardType.gem : eRewardType.coin;
            // Every fifth day gives 1 gem, and other days give 10 + 5 * day coins, so day 21 gives
            // 115 coins and day 20 one gem.
            d.RewardAmmount = day % 5 == 0 ? 1 : 10 + 5 * day;
            d.spriteToDraw = Blank(day % 5 == 0 ? "gem" : "coin");
            d.RewardImage = Img(cell.name + "_Reward", cell.transform, x, y, 60, 60);
            d.StampImage = Img(cell.name + "_Stamp", cell.transform, x, y, 100, 100, "stamp");
            // Only the stamp Image component is disabled, while its object stays active.
            d.StampImage.enabled = false;
            d.RewardText = Txt(cell.name + "_Amount", cell.transform, x, y - 50);
            d.DayText = Txt(cell.name + "_Label", cell.transform, x, y + 55);
        }
        cal.Border = Img("CalendarBorder", cal.DailyRewardNode.transform, 0, 0, 120, 160, "border", false).gameObject;

        GoldenCatManager gold = Add<GoldenCatManager>("GoldenCatManager");
        gold.GoldCatTutorial = Tutorial("GoldCatTutorial");
        gold.GoldenCats = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Both golden cats are named "GoldenCat", at x -1.2 and 1.2, and are built inactive.
            SpriteRenderer gcat = Spr("GoldenCat", world.transform, i == 0 ? -1.2f : 1.2f, 2f, Blank("golden_cat", 150, 150), false);
            gcat.gameObject.AddComponent<TapperGoldenCat>().scaleScript = gcat.gameObject.AddComponent<ScaleOnEnable>();
            gold.GoldenCats[i] = gcat.gameObject;
        }

        GameObject roomCam = Go("RoomCamera");
        roomCam.transform.position = new Vector3(0, 0, -10);
        Camera rc = roomCam.AddComponent<Camera>();
        rc.orthographicSize = 7;
        HiResCreenShots hires = roomCam.AddComponent<HiResCreenShots>();
        // The render target has the same size as the room sprite.
        rc.targetTexture = new RenderTexture(1600, 1400, 24);
        hires.CatPivot = pivot.gameObject;
        hires.Flash = im.Flash;
        im.CompleteScreenShotCamera = hires;

        // Each sound clip is 0.5 s long and added in this order, the last one named by a
        // SoundManager constant.
        foreach (string c in new[] { "Bell", "Coin get", "Eat Treat", "Poof", "TAP", "long meow", "pop2", "purr", "tap2", "meow1", "meow2", "幸运星\0\0", SoundManager.SoundTypes.CAT_NEW })
            sound.Clips.Add(Clip(c, 0.5f));
        // The music source is an active child of the SoundManager object, looping a 120 s clip.
        sound.MusicSource = Add<AudioSource>("Music", sound.transform);
        sound.MusicSource.clip = Clip("music", 120);
        sound.MusicSource.loop = true;

        Activate();
    }

    /// <summary>
    /// Turns roots on in the order they were added, then clears the list so the next pass turns on
    /// only what was queued after it.
    /// </summary>
    static void Activate()
    {
        foreach (GameObject g in roots) g.SetActive(true);
        roots.Clear();
    }

    static DelayPair Delay(int value, DelayType type, DelayGroup group) => new DelayPair { Value = value, delay = type, group = group };

    /// <summary>
    /// The button's sprite is its lowercased name, so "BellButton" uses "bellbutton". An inactive
    /// "_New" badge is added 40 up and to the right, and the button is registered with its count.
    /// </summary>
    static GameObject Trigger(TutorialManager tut, string name, Transform parent, float x, float y, int count)
    {
        GameObject b = Img(name, parent, x, y, 100, 100, name.ToLower()).gameObject;
        Img(name + "_New", b.transform, x + 40, y + 40, 30, 30, "new", false);
        tut.CountTriggerPairs.Add(new CountTriggerPair { lObject = b, TriggerCount = count });
        return b;
    }

    /// <summary>
    /// Builds two entries per category: entry 1 costs 50 coins and entry 2 costs 2 gems, named, for
    /// example, Hat1 and Hat2 with sprite names hat1 and hat2.
    /// </summary>
    static List<DressPair> Pairs(string name, string sprite, eSlotDressType type, int shop)
    {
        var list = new List<DressPair>();
        for (int i = 1; i <= 2; i++)
            list.Add(new DressPair
            {
                Name = name + i, spritename = sprite + i, dressType = type, ShopSprite = Blank("shop" + (shop + i - 1)),
                currencyType = i == 1 ? eCurrency.coins : eCurrency.gems, Price = i == 1 ? 50 : 2
            });
        return list;
    }

    static StoreItem StoreSlot()
    {
        // The template lives under Prefabs, and its root Image serves as the slot background.
        GameObject s = Ui("StoreItem", prefabs, 0, 0, 150, 150);
        s.AddComponent<Button>();
        StoreItem item = s.AddComponent<StoreItem>();
        item.ImageBackground = s.AddComponent<Image>();
        item.StoreImage = Img("StoreImage", s.transform, 0, 10, 100, 100);
        item.CurrencyIcon = Img("CurrencyIcon", s.transform, -30, -55, 30, 30);
        item.PriceLabel = Txt("StorePrice", s.transform, 20, -55);
        item.TextLabel = Txt("StoreLabel", s.transform, 0, -55);
        return item;
    }
}
