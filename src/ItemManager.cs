/*
 * Holds the room's items, cats, unlock sets and currencies in one instance, set up in Start. Scene
 * SceneItems and SceneCats are gathered by ID, and balances, luck, happiness and unlocks are read
 * from PlayerPrefs. Each scene object is then shown or hidden by whether it is unlocked. Coin and
 * gem changes are written back and announced through CoinsChanged and GemsChanged, while happiness
 * goes out through UpdateHappyData as a 0 to 1 fraction. StartRandomItem picks and persists the
 * next item; UnlockLastItem unlocks it, fires GameOverEvent once the room is complete and rescales
 * luck to the new cap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Google2u;

public class ItemManager : MonoBehaviour {
    public delegate void ItemEvent(int Value);

    public const int MaxHappyLevel =  100;
    /// <summary>
    /// One gem costs 250 coins when buying gems, while one gem sold back yields 125 coins.
    /// </summary>
    const int COINSTOGEM = 250;
    const int GEMTOCOINS = 125;

    /// <summary>
    /// Solo Instancia Instancia de Gameobjects, No Es proceso Logistico
    /// </summary>
    public static ItemManager instance;

    /// <summary>
    /// Scene items keyed by their ID; the first object with a given ID is kept, and later
    /// duplicates are logged and deactivated.
    /// </summary>
    public Dictionary<int, SceneItem> RoomItems;
    /// <summary>
    /// Every item ID found in the scene, sorted ascending after loading; used for uniform random
    /// picks and for item page order.
    /// </summary>
    public List<int> IDSAtGame = new List<int>();
    public Dictionary<int, SceneCat> RoomCats;
    public HashSet<int> UnlockedItems;
    public List<int> LockedItems;
    public HashSet<int> UnlockedSkins;
    public List<int> LockedSkins;
    public List<GameObject> CatAreas;
    [SerializeField]
    int Coins;
    [SerializeField]
    int Gems;

    /// <summary>
    /// Se  registran Eventos
    /// </summary>
    public ItemEvent CoinsChanged, GemsChanged, ItemDuplicated, GameOverEvent;
    public int MaxLuckLevel = 5;
    public int CurrentLuck;
    public int HappyLevel;
    public System.Action<float> UpdateHappyData;
    public SceneItem lastItem;
    public int lastItemID;

    public void AddHappiness(int HappyValue) {
        // Adds while the total stays within 100 and reports level / 100. A gain that would pass
        // 100 sets the level to 100 and reports 100 / 100, an integer division equal to 1.
        if(HappyValue > 0 && HappyLevel + HappyValue <= MaxHappyLevel) {
            HappyLevel += HappyValue;
            if(UpdateHappyData != null) {
                UpdateHappyData(HappyLevel / 100.0f);
            }
        }
        else {
            HappyLevel = MaxHappyLevel;
            if(UpdateHappyData != null) {
                UpdateHappyData(HappyLevel / MaxHappyLevel);
            }
        }

        SaveHappiness();
    }

    public void LoadHappiness() {
        if(PlayerPrefs.HasKey("SmileValue")) {
            HappyLevel = PlayerPrefs.GetInt("SmileValue");
        }
        else {
            HappyLevel = 0;
        }

        // The happiness listener may not be registered yet, so WaitToUpdate polls each frame until
        // it is and then reports the level.
        StartCoroutine(WaitToUpdate());

    }

    IEnumerator WaitToUpdate() {
        while(UpdateHappyData == null) {
            yield return null;
        }
        UpdateHappyData(HappyLevel / 100.0f);
    }

    public void UseHappiness() {
        HappyLevel = 0;
        SaveHappiness();
        if(UpdateHappyData != null) {
            UpdateHappyData(HappyLevel / 100.0f);
        }
    }

    public void SaveHappiness() {
        PlayerPrefs.SetInt("SmileValue", HappyLevel);
    }

    public int GetGems() {
        return Gems;
    }
    public bool CanTransformGemToCoins() {
        return CanBuyWGems(1);
    }
    public void TransformGemToCoins() {
        if(CanTransformGemToCoins()) {
            // Nothing changes until the player confirms in the question box, which then calls
            // ConfirmTransformGemsToCoins; with no gems a banner ad is tried instead.
            InventoryManager.instance.questionBox.EnableBox(LocalizeText.GetTextOnRow(Sheet1.rowIds.confirm_GemToCoins), ConfirmTransformGemsToCoins, null);
        }
        else {
            if(BannerManagger.instance != null) {
                BannerManagger.instance.TryShowAdBanner();
            }
        }
    }

    private void ConfirmTransformGemsToCoins() {
        SoundManager.instance.PlaySound("Coin get");
        // Spends one gem and adds 125 coins; AddCoins already saves, and SaveCoins writes coins
        // and happiness again.
        UseAndSaveGems(1);
        AddCoins(GEMTOCOINS);
        SaveCoins();
        AnaliticsEvents.ExchangedGemsEvent();
    }

    public void TriggerDuplicatedItem() {
        if(ItemDuplicated != null) {
            ItemDuplicated(0);
        }
    }

    public bool CanTransformCoinsToGems() {
        // True when 250 coins can be spent without going negative: 250 coins is enough, 249 is
        // not.
        return Coins - COINSTOGEM >= 0;
    }
    public void TransformCoinsToGems() {
        if(CanTransformCoinsToGems()) {
            InventoryManager.instance.questionBox.EnableBox(LocalizeText.GetTextOnRow(Sheet1.rowIds.confirm_CoinsToGem), ConfirmTransformCoinsToGems, null);
        }
        else {
            if(BannerManagger.instance != null) {
                BannerManagger.instance.TryShowAdBanner();
            }
        }
    }

    private void ConfirmTransformCoinsToGems() {
        SoundManager.instance.PlaySound("Coin get");
        // Takes 250 coins, clamped at 0 by UseCoins, then adds and saves one gem.
        UseCoins(COINSTOGEM);
        AnaliticsEvents.ExchangedCoinsEvent();
        SaveCoins();
        AddAndSaveGems(1);
    }

    void Start() {
        // Only the first instance initialises. Order matters: items are gathered before
        // LoadUnlockedItems walks RoomItems, skins are loaded before GetRoomCats checks them, and
        // LockedItems is built from the loaded unlock set.
        if(instance == null) {
            instance = this;
            GetRoomItems();
            LoadUnlockedItems();
            LoadUnlockedSkins();
            GetRoomCats();

            if(CoinsChanged != null) {
                CoinsChanged(Coins);
            }
            if(GemsChanged != null) {
                GemsChanged(Gems);
            }
            StartCoroutine(SetLockedSkins());

            LockedItems = new List<int>();


            foreach(var a in RoomItems) {
                if(!UnlockedItems.Contains(a.Value.ID)) {
                    LockedItems.Add(a.Value.ID);
                }
            }
        }
    }

    /// <summary>
    /// Sets the luck cap in tiers from the number of unlocked items: 25 unlocked falls under 31 and
    /// gives 20, and 96 or more gives 1000. Current luck is then clamped to the cap.
    /// </summary>
    public void FixMaxLuck() {
        int Count = UnlockedItems.Count;
        if(Count < 11) {
            MaxLuckLevel = 5;
        }
        else if(Count < 21) {
            MaxLuckLevel = 10;
        }
        else if(Count < 31) {
            MaxLuckLevel = 20;
        }
        else if(Count < 41) {
            MaxLuckLevel = 50;
        }
        else if(Count < 51) {
            MaxLuckLevel = 75;
        }
        else if(Count < 61) {
            MaxLuckLevel = 100;
        }
        else if(Count < 71) {
            MaxLuckLevel = 150;
        }
        else if(Count < 91) {
            MaxLuckLevel = 250;
        }
        else if(Count < 96) {
            MaxLuckLevel = 500;
        }
        else {
            MaxLuckLevel = 1000;
        }
        if(CurrentLuck > MaxLuckLevel) {
            CurrentLuck = MaxLuckLevel;
        }
    }

    public KeyValuePair<float, float> GetItemRatio() {
        return new KeyValuePair<float, float>(UnlockedItems.Count, RoomItems.Count);
    }

    public KeyValuePair<float, float> GetSkinRatio() {
        return new KeyValuePair<float, float>(UnlockedSkins.Count, SpriteManager.instance.CatSkins.Count);
    }

    public void UseLuck() {
        if(CurrentLuck > MaxLuckLevel) {
            CurrentLuck = MaxLuckLevel;
        }

        CurrentLuck = 0;

        if(CurrentLuck < 0) {
            CurrentLuck = 0;
        }

        if(CoinsChanged != null) {
            CoinsChanged(Coins);
        }
    }

    public bool CanUseLuck() {
        if(CurrentLuck > MaxLuckLevel) {
            CurrentLuck = MaxLuckLevel;
        }

        // Clamps stored luck to the cap first, then reports whether any remains.
        return CurrentLuck > 0;
    }

    public void AddLuck(int Ammount) {
        if(CurrentLuck > MaxLuckLevel) {
            CurrentLuck = MaxLuckLevel;
        }

        AnaliticsEvents.TipLuckEvent();
        CurrentLuck += Ammount;
    }

    /// <summary>
    /// Fill fraction of luck against its cap, limited to 1: luck 15 with cap 10 returns 1.
    /// </summary>
    public float GetFixedLuck() {
        if(((float)CurrentLuck / MaxLuckLevel) > 1) {
            return 1;
        }
        return (float)CurrentLuck / MaxLuckLevel;
    }
    public void SetLuckPorcentage(float Value) {
        // Inverse of GetFixedLuck, rounded to the nearest whole point: 0.5 with cap 20 gives 10.
        CurrentLuck = Mathf.RoundToInt(Value * MaxLuckLevel);
    }


    public int GetCoins() {
        return Coins;
    }
    public void AddCoins(int iCoins) {
        Coins += iCoins;

        if(CoinsChanged != null) {
            CoinsChanged(Coins);
        }

        SaveCoins();
    }

    public void UseCoins(int Ammount) {
        Coins -= Ammount;

        // Spending more than the balance leaves 0 rather than a negative count; listeners are told
        // and the balance is saved.
        if(Coins < 0) {
            Coins = 0;
        }

        if(CoinsChanged != null) {
            CoinsChanged(Coins);
        }

        SaveCoins();
    }

    public bool CanBuyWGems(int Price) {
        // An exact balance is enough: 1 gem covers a price of 1.
        if(Gems - Price >= 0) {
            return true;
        }
        return false;
    }

    public void AddAndSaveGems(int Ammount) {
        Gems += Ammount;

        PlayerPrefs.SetInt("deepintothewheel.txt?tag=Treasure", Gems);

        GemsChanged(Gems);

        PlayerPrefs.Save();
    }

    public void UseAndSaveGems(int Ammount) {
        // Spending down to or past zero stores 0; either way the new balance is saved, announced
        // and flushed.
        if(Gems - Ammount > 0) {

            Gems -= Ammount;

            PlayerPrefs.SetInt("deepintothewheel.txt?tag=Treasure", Gems);

            GemsChanged(Gems);
        }
        else {
            Gems = 0;

            PlayerPrefs.SetInt("deepintothewheel.txt?tag=Treasure", Gems);

            GemsChanged(Gems);
        }

        PlayerPrefs.Save();
    }

    public void SaveCoins() {

        PlayerPrefs.SetInt("deepintothewheel.txt?tag=littlecatz", Coins);

        // Each coin save also writes happiness under its own key.
        SaveHappiness();

        PlayerPrefs.Save();
    }



    IEnumerator SetLockedSkins() {

        while(SpriteManager.instance == null && UnlockedSkins == null) {
            yield return null;
        }

        LockedSkins = new List<int>();

        for(int i = 0; i < SpriteManager.instance.CatSkins.Count; i++) {
            if(!UnlockedSkins.Contains(i)) {
                LockedSkins.Add(i);
            }
        }
    }
    

    void LoadUnlockedSkins() {
        UnlockedSkins = new HashSet<int>();


        for(int i = 0; i < SpriteManager.instance.CatSkins.Count; i++) {
            // A skin counts as unlocked when a PlayerPrefs key of this prefix plus its index
            // exists; the stored value is never read.
            if(PlayerPrefs.HasKey("UNLOCKEDS_" + i)) {
                UnlockedSkins.Add(i);
            }
        }
    }

    /// <summary>
    /// Updates only the in-memory skin sets; nothing is written to PlayerPrefs here. A null set is
    /// loaded first so the new ID joins the saved ones.
    /// </summary>
    public void AddUnlockedSkins(int SkinId) {

        if(UnlockedSkins == null) {
            LoadUnlockedSkins();

            UnlockedSkins.Add(SkinId);

            if(LockedSkins.Contains(SkinId)) {
                LockedSkins.Remove(SkinId);
            }
        }
        else if(!UnlockedSkins.Contains(SkinId)) {
            UnlockedSkins.Add(SkinId);

            if(LockedSkins.Contains(SkinId)) {
                LockedSkins.Remove(SkinId);
            }
        }
    }


    void GetRoomItems() {
        SceneItem[] roomItems = FindObjectsOfType<SceneItem>();
        RoomItems = new Dictionary<int, SceneItem>();
        for(int i = 0; i < roomItems.Length; i++) {
            if(!RoomItems.ContainsKey(roomItems[i].ID)) {
                RoomItems.Add(roomItems[i].ID, roomItems[i]);
                IDSAtGame.Add(roomItems[i].ID);
            }
            else {
                Debug.LogError("Duplicated Id on items at scene. Name: " + roomItems[i].ID);
                roomItems[i].gameObject.SetActive(false);
            }
        }

        IDSAtGame.Sort();
        // The saved last item is restored only when its key exists; the lookup requires that ID to
        // still be in the scene.
        if(PlayerPrefs.HasKey("LastId")) {
            lastItemID = PlayerPrefs.GetInt("IDPOP");
            lastItem = RoomItems[PlayerPrefs.GetInt("LastId")];
        }
        else {
            Debug.Log("WTF");
        }

    }

    void GetRoomCats() {
        SceneCat[] RoomSceneCats = FindObjectsOfType<SceneCat>();
        RoomCats = new Dictionary<int, SceneCat>();
        for(int i = 0; i < RoomSceneCats.Length; i++) {
            if(!RoomCats.ContainsKey(RoomSceneCats[i].ID)) {
                RoomCats.Add(RoomSceneCats[i].ID, RoomSceneCats[i]);
                // Each cat object is shown only if its ID is an unlocked skin index, so cat IDs
                // and skin indexes share one numbering.
                if(UnlockedSkins.Contains(RoomSceneCats[i].ID)) {
                    RoomSceneCats[i].gameObject.SetActive(true);
                }
                else {
                    RoomSceneCats[i].gameObject.SetActive(false);
                }
            }
            else {
                Debug.LogError("Duplicated Cat on items at scene. Name: " + RoomSceneCats[i].ID);
                RoomSceneCats[i].gameObject.SetActive(false);
            }
        }
    }

    void OnDestroy() {
        // Luck is flushed when the manager is destroyed and when the app is paused.
        SaveUnlockedItems();
    }

    private void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus) {
            SaveUnlockedItems();
        }
    }

    public Sprite GetLastItem() {
        if(lastItem != null) {
            return lastItem.holdeableSprite;
        }
        else {
            return null;
        }

    }

    public void SetRandomLockedItem() {
        // Picks uniformly from LockedItems, which must hold at least one ID.
        lastItem = RoomItems[LockedItems[Random.Range(0, LockedItems.Count)]];
        lastItemID = lastItem.ID;
    }

    public void UnlockLastItem() {
        if(lastItem != null) {
            if(!UnlockedItems.Contains(lastItem.ID)) {
                if(LockedItems.Contains(lastItem.ID)) {
                    LockedItems.Remove(lastItem.ID);
                }
                UnlockedItems.Add(lastItem.ID);
                AnaliticsEvents.CallNewItemEvent(UnlockedItems.Count);
                PlayerPrefs.SetInt("UNLOCKEDI_" + lastItem.ID, 1);
                PlayerPrefs.Save();
            }

            // Luck is kept as a fraction across the cap change: at luck 5 of cap 10 (0.5),
            // reaching a cap of 20 sets luck to 10.
            float Current = GetFixedLuck();

            // Once every scene item is unlocked, the full-inventory analytics and GameOverEvent
            // fire a single time, guarded by a saved flag.
            if(UnlockedItems.Count == RoomItems.Count) {
                if(!PlayerPrefs.HasKey("GAMEOVER_1.0f")) {
                    AnaliticsEvents.FullInventory();
                    PlayerPrefs.SetInt("GAMEOVER_1.0f", 1);
                    if(GameOverEvent != null) {
                        GameOverEvent(UnlockedItems.Count);
                    }
                }
                
            }

            FixMaxLuck();
            SetLuckPorcentage(Current);
        }

    }

    IEnumerator SpawnTravelHearts() {
        // Two heart bursts 2.5 units above the main cat, 0.05 seconds apart, each at the cat's
        // position at that moment.
        Vector3 ParticleNode = new Vector3(Cat.maincat.transform.position.x, Cat.maincat.transform.position.y + 2.5f, Cat.maincat.transform.position.z);
        SpriteManager.instance.RunHearthParticle(ParticleNode);
        yield return new WaitForSeconds(0.05f);
        ParticleNode = new Vector3(Cat.maincat.transform.position.x, Cat.maincat.transform.position.y + 2.5f, Cat.maincat.transform.position.z);
        SpriteManager.instance.RunHearthParticle(ParticleNode);
    }

    public void StartRandomItem(bool useLuck = false) {
        SceneItem newItem = RoomItems[IDSAtGame[Random.Range(0, IDSAtGame.Count)]];

        if(HappyLevel > 1) {
            // Chance grows with happiness because the threshold is HappyLevel / 5. At level 100, a
            // float draw from 1 to 100 must fall below 20, about a 19 in 99 chance.
            if(Random.Range(1f, 100f) < ((HappyLevel * 20f) / 100f)) {
                StartCoroutine(SpawnTravelHearts());
                if(LockedItems.Count > 0) {
                    int checking = 0;
                    // Takes the first locked ID not yet unlocked; if every entry is unlocked, the
                    // last one in the list is used.
                    foreach(int key in LockedItems) {
                        checking = key;
                        if(!UnlockedItems.Contains(checking)) {
                            break;
                        }
                    }
                    newItem = RoomItems[checking];
                }
            }
        }
        else {
            if(UnlockedItems != null) {
                if(UnlockedItems.Count > 0) {
                    // At happiness 1 or below with some items unlocked, an integer draw of 1 to 99
                    // below 15 (14 of 99 values) swaps in a random locked item. That item is found
                    // by walking the list to the drawn index.
                    if(Random.Range(1, MaxHappyLevel) < 15) {
                        int lockedIndex = Random.Range(0, LockedItems.Count);
                        int oi = 0;
                        foreach(int key in LockedItems) {
                            if(lockedIndex == oi) {
                                lockedIndex = key;
                                if(RoomItems.ContainsKey(lockedIndex)) {
                                    newItem = RoomItems[lockedIndex];
                                }
                                break;
                            }
                            oi++;
                        }
                    }
                }
            }
        }
        lastItem = newItem;
        if(lastItem != null) {
            // Saved under two keys, LastId and IDPOP, which GetRoomItems reads back on the next
            // start.
            PlayerPrefs.SetInt("LastId", lastItem.ID);
            lastItemID = lastItem.ID;
            PlayerPrefs.SetInt("IDPOP", lastItemID);
            Debug.Log("Last id saved: " + lastItem.ID);
        }
    }

    /// <summary>
    /// Polls each frame until a coin listener exists and sends the balance, then does the same for
    /// gems.
    /// </summary>
    IEnumerator UpdateCoinsWhenReady() {
        while(true) {
            if(CoinsChanged != null) {
                CoinsChanged(Coins);
                break;
            }
            yield return null;
        }

        while(true) {
            if(GemsChanged != null) {
                GemsChanged(Gems);
                break;
            }
            yield return null;
        }

        yield return null;
    }

    public void LoadUnlockedItemsM() {
        UnlockedItems = new HashSet<int>();

        foreach(var a in RoomItems) {
            if(PlayerPrefs.HasKey("UNLOCKEDI_" + a.Key)) {
                UnlockedItems.Add(a.Value.ID);
            }
        }
    }

    public void LoadUnlockedItems() {

        // Balances and luck are read with GetInt, so missing keys give 0.
        Coins = PlayerPrefs.GetInt("deepintothewheel.txt?tag=littlecatz");
        Gems = PlayerPrefs.GetInt("deepintothewheel.txt?tag=Treasure");
        CurrentLuck = PlayerPrefs.GetInt("currentluck");

        LoadHappiness();

        // Saved unlocks are loaded only once the tutorial key exists; before that the set starts
        // empty, which hides every scene item below.
        if(PlayerPrefs.HasKey("LastTutorialPath")) {
            LoadUnlockedItemsM();

            if(CoinsChanged != null) {
                CoinsChanged(Coins);
            }

            StartCoroutine(UpdateCoinsWhenReady());
        }
        else {
            UnlockedItems = new HashSet<int>();
        }

        foreach(var a in RoomItems) {
            if(UnlockedItems.Contains(a.Value.ID)) {
                a.Value.gameObject.SetActive(true);
            }
            else {
                a.Value.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Writes only the current luck, under two keys, and flushes PlayerPrefs; unlock state is saved
    /// as each item is unlocked.
    /// </summary>
    public void SaveUnlockedItems() {
        PlayerPrefs.SetInt("deepintothewheel.txt?tag=blessedbythegods", CurrentLuck);
        PlayerPrefs.SetInt("currentluck", CurrentLuck);
        PlayerPrefs.Save();
    }
}
