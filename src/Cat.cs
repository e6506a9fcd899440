/*
 * Drives the single on-screen cat through a shown/hidden cycle: a tap rolls a coin reward and
 * opens travel options, a trip picks a return time and hides the cat, and a polling coroutine
 * shows it again with a stolen item once that time passes. Progress is kept in PlayerPrefs and
 * CatDataManager: return time, trip count, skin, gem and klepto flags. Start restores this state,
 * waits for the SpriteManager and ItemManager singletons, then calls UpdateCatState to pick
 * ShowCat or HideCat. Skin changes keep SkinID, the renderer sprite and the room copies in
 * ItemManager.RoomCats in step. Petting and feeding run as coroutines driven by mouse events.
 * Local notifications are scheduled when the app pauses or the object is destroyed, and cancelled
 * on resume.
 */
using Google2u;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Cat : MonoBehaviour
{

    public Sprite DogeSprite;

    /// <summary>
    /// Set in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static Cat maincat = null;
    /// <summary>
    /// Filled lazily by the mRenderer getter on first use.
    /// </summary>
    private SpriteRenderer _renderer;
    public SpriteRenderer mRenderer
    {
        get
        {
            if (_renderer == null)
            {
                _renderer = GetComponent<SpriteRenderer>();

            }
            return _renderer;
        }
        set
        {
            _renderer = value;
        }
    }

    private Animator mAnimator;
    public SpriteRenderer itemRenderer;
    public static Action<string> CatChangedName;
    /// <summary>
    /// Index of the current skin, used as a key for SpriteManager sprites, RoomCats and persisted
    /// save data; Start treats -1 as no saved skin.
    /// </summary>
    private int SkinID;

    /// <summary>
    /// True while the returned cat holds an item, so OnMouseUp collects it instead of OnMouseDown
    /// opening the travel menu.
    /// </summary>
    public bool hasItem;
    public bool hasGem;
    public bool isKleptoing;

    public Sprite[] RandomSkins;
    public SpriteRenderer CatFace;
    public SpriteRenderer HandCoin;
    public SpriteRenderer HandGem;
    public GameObject CatBackUI;
    public SpriteRenderer AnimatedItem;
    public Text Timer;
    public bool tutorialtravel;


    public delegate void CatEvents();
    public delegate void CatEventsValue(int Value);

    public CatEvents CatReturnedEvent;
    public CatEvents CatSendedEvent;
    public CatEvents CatSkinBought;
    public CatEvents CatSkinBoughtHidden;
    public CatEvents CatItemTaken;
    public CatEventsValue CatTripsUpdate;

    public static int TheftCount = 0;
    /// <summary>
    /// Inspector list that InitTimeDelays splits by group into TutorialDelays and LongDelays;
    /// entries of any other group are ignored.
    /// </summary>
    public DelayPair[] Delays;
    /// <summary>
    /// Non-null while a HideAndChangeSetSprite swap is running; SetSprite uses it to refuse
    /// overlapping swaps.
    /// </summary>
    private IEnumerator ChangeSetCatRoutine;
    public SpriteRenderer FakeCat;

    public bool catOnTrip = true;

    public GameObject CameraUI;

    /// <summary>
    /// DateTime.MinValue marks no pending trip; SaveOriginalLenght and CheckReturnTime both test
    /// for it.
    /// </summary>
    DateTime ReturnTime = DateTime.MinValue;
    /// <summary>
    /// Index into CatOpenFaces chosen in ShowCat and used later by DelayCatFace after the item is
    /// taken.
    /// </summary>
    int LastFaceID = 0;

    public bool FORCESHORTTIMES = false;

    public eCatState currentState = eCatState.Hidden;

    List<DelayPair> LongDelays = new List<DelayPair>();
    List<DelayPair> TutorialDelays = new List<DelayPair>();

    public Sheet1.rowIds[] NotificationsMessages = new Sheet1.rowIds[5]
    {
        Sheet1.rowIds.Notifications_1,
        Sheet1.rowIds.Notifications_2,
        Sheet1.rowIds.Notifications_3,
        Sheet1.rowIds.Notifications_4,
        Sheet1.rowIds.Notifications_5
    };

    void UpdateTutorialFromOldFile(string oldpath, string newpath)
    {
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // Saved flags are read before anything else so ShowCat can tell whether a trip ended with
        // loot.
        isKleptoing = CatDataManager.WasKleptoing();
        hasGem = CatDataManager.HadGem();

        // Pending reminders are dropped while the app is open; they are rescheduled on pause or
        // destroy.
        SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();

        // Both renderers stay off until UpdateCatState decides whether the cat is shown.
        mRenderer.enabled = false;
        CatFace.enabled = false;
        InitTimeDelays();
        maincat = this;
        ReturnTime = CatDataManager.LoadReturnDate();

        if (PlayerPrefs.HasKey("OriginalTimeLength"))
        {
            OriginalLength = PlayerPrefs.GetFloat("OriginalTimeLength");
        }

        TheftCount = CatDataManager.GetSavedTheftCount();

        mAnimator = GetComponent<Animator>();

        StartCoroutine(NotifyCountWhenread());

        // Polls once per frame until both singletons exist, since the skin lookups below depend on
        // them.
        while (SpriteManager.instance == null || ItemManager.instance == null)
            yield return null;

        SkinID = CatDataManager.GetSavedSkinId();

        // The room copy of the active skin is hidden so the same cat is not drawn twice.
        if (ItemManager.instance.RoomCats != null && ItemManager.instance.RoomCats.ContainsKey(SkinID))
            ItemManager.instance.RoomCats[SkinID].gameObject.SetActive(false);

        if (SkinID != -1)
        {
            mRenderer.sprite = SpriteManager.instance.GetCatSpriteByID(SkinID);
            StartCoroutine(NotifyNameWhenReady());
        }
        UpdateCatState();
        mAnimator.SetBool("DataLoaded", true);

    }

    /// <summary>
    /// Waits for a listener on the static CatChangedName before sending the name, so a UI that
    /// subscribes late still receives it.
    /// </summary>
    private IEnumerator NotifyNameWhenReady()
    {
        while (CatChangedName == null)
            yield return null;

        UpdateCatName();
    }

    /// <summary>
    /// Same wait as NotifyNameWhenReady, but for the trip counter listener.
    /// </summary>
    private IEnumerator NotifyCountWhenread()
    {
        while (CatTripsUpdate == null)
            yield return null;

        CatTripsUpdate(TheftCount);
    }
    /// <summary>
    /// Picks one of the localized message rows at random; the fixed fallback is returned only if
    /// the array is empty.
    /// </summary>
    public string GetRandomNotificationMessage()
    {
        if (NotificationsMessages.Length > 0)
        {
            int random = UnityEngine.Random.Range(0, NotificationsMessages.Length);
            return LocalizeText.GetTextOnRow(NotificationsMessages[random]);
        }
        return "Kleptocat is back!";
    }

    /// <summary>
    /// Does nothing while the NOTIFLOCK preference equals 1. Otherwise it clears all notifications
    /// and, only if the return time is still ahead, schedules four: one at the return moment and
    /// three reminders 6 hours, 24 hours and 7 days after it. Example: 120 s left gives delays of
    /// 120, 21720, 86520 and 604920 seconds.
    /// </summary>
    void NotifyCatReturnTime()
    {
        if (PlayerPrefs.HasKey("NOTIFLOCK") && PlayerPrefs.GetInt("NOTIFLOCK") == 1)
            return;

        SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.HideAllNotifications();
        SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();

        TimeSpan timeleft = ReturnTime - DateTime.Now;
        if (DateTime.Now < ReturnTime)
        {
            string tMessage = GetRandomNotificationMessage();
            SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
            // The return notification takes a new id from SA_IdFactory, while the three reminders
            // use fixed ids.
            AndroidNotificationBuilder notificationBuilder = new AndroidNotificationBuilder(SA_IdFactory.NextId, "KleptoCats", tMessage, (int)timeleft.TotalSeconds);
            SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(notificationBuilder);

            notificationBuilder = new AndroidNotificationBuilder(666, "KleptoCats", LocalizeText.GetTextOnRow(Sheet1.rowIds.Notifications_6), (int)timeleft.TotalSeconds + 60 * 60 * 6);
            SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(notificationBuilder);

            notificationBuilder = new AndroidNotificationBuilder(667, "KleptoCats", LocalizeText.GetTextOnRow(Sheet1.rowIds.Notifications_7), (int)timeleft.TotalSeconds + 60 * 60 * 24);
            SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(notificationBuilder);

            notificationBuilder = new AndroidNotificationBuilder(668, "KleptoCats", LocalizeText.GetTextOnRow(Sheet1.rowIds.Notifications_8), (int)timeleft.TotalSeconds + 60 * 60 * 24 * 7);
            SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(notificationBuilder);

        }
    }

    //DELAY CLASS

    void InitTimeDelays()
    {
        // Keeps inspector order within each group, which matters because GetNewRandomReturnTime
        // indexes TutorialDelays by trip number.
        for (int i = 0; i < Delays.Length; i++)
        {
            switch (Delays[i].group)
            {
                case DelayGroup.Tutorial:
                    {
                        TutorialDelays.Add(Delays[i]);
                        break;

                    }
                case DelayGroup.Long:
                    {
                        LongDelays.Add(Delays[i]);
                        break;
                    }
            }
        }
    }
    //CAT STATUS

    private string[] CatFeedFaces = new string[] { "eata1","eata2", "eatb1" , "eatb2" };

    private string[] CatPetFaces = new string[] {"peta1","petb1","petb2","petc1","petc2"};

    private string[] CatNormalFaces = new string[] { "a1", "b1", "c1", "d1", "peta1" , "petb1"};
    private string[] CatOpenFaces = new string[] { "a2", "b2", "c2", "d2", "peta", "petb2" };

    /// <summary>
    /// Empty method; calls to it change nothing.
    /// </summary>
    public void SetCatFace(string name)
    {
    }

    /// <summary>
    /// Swaps in a random entry of RandomSkins every 0.1 s until the coroutine is stopped.
    /// </summary>
    IEnumerator RandomizeCatSkinOverTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            mRenderer.sprite = RandomSkins[UnityEngine.Random.Range(0, RandomSkins.Length)];
        }
    }
    public void TriggerCatSkinBought()
    {
        if (CatSkinBought != null)
        {
            CatSkinBought();
        }
    }
    /// <summary>
    /// Sets the return time to the earliest possible value and deletes one stored preference key.
    /// </summary>
    public void ForceCatReturn()
    {
        ReturnTime = DateTime.MinValue;
        PlayerPrefs.DeleteKey("moneyforcollege.txt?tag=CatWantsFish");
    }

    public void SetSprite(Image CatUiImage)
    {
        SoundManager.instance.PlaySound("tap2");
        // Accepts the tap only for a non-black image, while the cat is shown and no swap is in
        // progress.
        if (CatUiImage.color != Color.black && currentState == eCatState.Shown && ChangeSetCatRoutine == null)
        {
            ChangeSetCatRoutine = HideAndChangeSetSprite(CatUiImage);
            StartCoroutine(ChangeSetCatRoutine);
        }
    }

    public void UpdateCatName()
    {
        if (CatChangedName != null)
        {
            CatChangedName(BioManager.GetCatName(SpriteManager.instance.GetCatSpriteByID(SkinID)));
        }
    }

    /// <summary>
    /// Waits 1 s for the hide animation before swapping. The old skin's room copy is shown again
    /// before SkinID changes, then the new skin's copy is hidden, so the same skin never
    /// appears twice.
    /// </summary>
    IEnumerator HideAndChangeSetSprite(Image CatUiImage)
    {

        currentState = eCatState.Hidden;
        mAnimator.SetBool("isHidden", true);
        mAnimator.SetTrigger("ResetLogic");

        yield return new WaitForSeconds(1f);

        // Restoring the old skin's room copy must happen before SkinID is overwritten, or the old
        // key is lost.
        if (ItemManager.instance.RoomCats != null && ItemManager.instance.RoomCats.ContainsKey(SkinID))
            ItemManager.instance.RoomCats[SkinID].gameObject.SetActive(true);

        // The new skin is found from the sprite name on the tapped UI image.
        SkinID = SpriteManager.instance.GetSkinIDBySprite(CatUiImage.sprite.name);

        if (ItemManager.instance.RoomCats != null && ItemManager.instance.RoomCats.ContainsKey(SkinID))
            ItemManager.instance.RoomCats[SkinID].gameObject.SetActive(false);

        mRenderer.sprite = CatUiImage.sprite;
        UpdateCatName();
        AnaliticsEvents.ChangedCatEvent(SkinID);

        SoundManager.instance.PlaySound("long meow");

        currentState = eCatState.Shown;
        mAnimator.SetBool("isHidden", false);
        mAnimator.SetTrigger("ResetLogic");
        CatDataManager.SaveSpriteData(SkinID);
        // Cleared last so SetSprite accepts the next swap only after the save.
        ChangeSetCatRoutine = null;
    }

    /// <summary>
    /// Hides the cat, waits 1.7 s for the hide animation, unlocks a random locked skin onto the
    /// real cat, then shows it again.
    /// </summary>
    IEnumerator HideAndChangeRoutine()
    {
        currentState = eCatState.Hidden;
        mAnimator.SetBool("isHidden", true);
        mAnimator.SetTrigger("ResetLogic");

        yield return new WaitForSeconds(1.7f);
        SetRandomSkin();

        if (CatSkinBoughtHidden != null)
        {
            CatSkinBoughtHidden();
        }
        SoundManager.instance.PlaySound(SoundManager.SoundTypes.CAT_NEW);

        currentState = eCatState.Shown;
        mAnimator.SetBool("isHidden", false);
        mAnimator.SetTrigger("ResetLogic");
    }

    /// <summary>
    /// Plays a reveal on the separate FakeCat while the real cat stays away. It hides the back UI,
    /// unlocks a skin onto the fake cat, shows it for 1.7 s, hides it, waits 0.6 s more, then
    /// deactivates it.
    /// </summary>
    IEnumerator HideChangeHideFakeCat()
    {
        CatBackUI.SetActive(false);
        if (CatSkinBoughtHidden != null)
        {
            CatSkinBoughtHidden();
        }
        UnlockRandomSkin(FakeCat);

        FakeCat.GetComponent<Animator>().SetBool("isHidden", false);
        FakeCat.GetComponent<Animator>().SetTrigger("ResetLogic");
        yield return new WaitForSeconds(1.7f);

        FakeCat.GetComponent<Animator>().SetBool("isHidden", true);
        FakeCat.GetComponent<Animator>().SetTrigger("ResetLogic");
        yield return new WaitForSeconds(0.6f);
        // The back UI is restored only if the real cat is still hidden, since it may have returned
        // during the two waits.
        if(currentState==eCatState.Hidden)
            CatBackUI.SetActive(true);

        FakeCat.gameObject.SetActive(false);

    }

    /// <summary>
    /// The fake cat is activated and told its data is loaded before the coroutine drives its
    /// animator.
    /// </summary>
    public void HideChangeHide()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundTypes.CAT_NEW);
        FakeCat.gameObject.SetActive(true);
        FakeCat.GetComponent<Animator>().SetBool("DataLoaded", true);
        StartCoroutine(HideChangeHideFakeCat());
    }

    /// <summary>
    /// Closes the travel menu first so it is not left open while the cat hides.
    /// </summary>
    public void HideAndChange()
    {
        DisableTravelMenu();
        StartCoroutine(HideAndChangeRoutine());
    }

    public void SaveCurrentColorSkin()
    {
        CatDataManager.SaveSpriteData(SkinID);
    }

    /// <summary>
    /// Persists the unlocked flag for SkinID; UnlockCurrentSkin changes only the in-memory lists,
    /// so this call is what writes the flag to storage.
    /// </summary>
    public void SaveCurrentSkin()
    {
        PlayerPrefs.SetInt("UNLOCKEDS_" + SkinID, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Does nothing when no skins are locked. Otherwise it shows the old skin's room copy, picks a
    /// random locked skin as the new SkinID, records it as unlocked in memory and in PlayerPrefs,
    /// removes it from the locked list, and displays and saves it.
    /// </summary>
    public void SetRandomSkin()
    {
        if (ItemManager.instance.LockedSkins.Count > 0)
        {
            if (ItemManager.instance.RoomCats != null && ItemManager.instance.RoomCats.ContainsKey(SkinID))
                ItemManager.instance.RoomCats[SkinID].gameObject.SetActive(true);


            SkinID = ItemManager.instance.LockedSkins[UnityEngine.Random.Range(0, ItemManager.instance.LockedSkins.Count)];
            ItemManager.instance.UnlockedSkins.Add(SkinID);
            // Sent after the Add, so the count includes the new skin.
            AnaliticsEvents.CallNewCatEvent(ItemManager.instance.UnlockedSkins.Count);
            PlayerPrefs.SetInt("UNLOCKEDS_" + SkinID, 1);
            PlayerPrefs.Save();


            if (ItemManager.instance.LockedSkins != null && ItemManager.instance.LockedSkins.Contains(SkinID))
            {
                ItemManager.instance.LockedSkins.Remove(SkinID);
            }

            mRenderer.sprite = SpriteManager.instance.GetCatSpriteByID(SkinID);
            UpdateCatName();
            CatDataManager.SaveSpriteData(SkinID);
        }
    }

    /// <summary>
    /// Unlocks onto the fake cat only; SkinID and the main cat keep their current skin, so the
    /// new skin's room copy is shown.
    /// </summary>
    public void UnlockRandomSkin(SpriteRenderer fakeCat)
    {
        if (ItemManager.instance.LockedSkins.Count > 0)
        {
            // Works on a local id, leaving SkinID and the main cat's sprite untouched.
            int tSkinID = ItemManager.instance.LockedSkins[UnityEngine.Random.Range(0, ItemManager.instance.LockedSkins.Count)];
            ItemManager.instance.UnlockedSkins.Add(tSkinID);
            PlayerPrefs.SetInt("UNLOCKEDS_" + tSkinID, 1);
            PlayerPrefs.Save();

            if (ItemManager.instance.RoomCats != null && ItemManager.instance.RoomCats.ContainsKey(tSkinID))
                ItemManager.instance.RoomCats[tSkinID].gameObject.SetActive(true);


            if (ItemManager.instance.LockedSkins != null && ItemManager.instance.LockedSkins.Contains(tSkinID))
            {
                ItemManager.instance.LockedSkins.Remove(tSkinID);
            }

            fakeCat.sprite = SpriteManager.instance.GetCatSpriteByID(tSkinID);
        }
    }

    /// <summary>
    /// Shows a random locked skin on the real cat without unlocking or saving it; UnlockCurrentSkin
    /// and SaveCurrentSkin do those later steps.
    /// </summary>
    public void SetLockedRandomSkin()
    {
        if (ItemManager.instance.LockedSkins.Count > 0)
        {
            SkinID = ItemManager.instance.LockedSkins[UnityEngine.Random.Range(0, ItemManager.instance.LockedSkins.Count)];
            mRenderer.sprite = SpriteManager.instance.GetCatSpriteByID(SkinID);
            UpdateCatName();
        }
    }
    public void UnlockCurrentSkin()
    {
        ItemManager.instance.UnlockedSkins.Add(SkinID);
        if (ItemManager.instance.LockedSkins != null && ItemManager.instance.LockedSkins.Contains(SkinID))
        {
            ItemManager.instance.LockedSkins.Remove(SkinID);
        }
    }

    /// <summary>
    /// Makes the cat visible with the skin from CatSkinsPairs[SkinID]. If a trip was in progress it
    /// also sets up the loot: the coin in hand, a random face, the stolen item sprite and a
    /// possible gem.
    /// </summary>
    void ShowCat(bool returnFromWalk = false)
    {
        mRenderer.enabled = true;
        CatFace.enabled = true;
        currentState = eCatState.Shown;
        mAnimator.SetBool("isHidden", false);
        CatBackUI.SetActive(false);
        // The camera UI appears 0.2 s later, and only if the cat is still shown by then.
        StartCoroutine(ShowShareDelay());
        mRenderer.sprite = SpriteManager.instance.CatSkinsPairs[SkinID];
        UpdateCatName();
        CatFace.sprite = SpriteManager.instance.GetCatFaceByName("a2");

        if (isKleptoing)
        {
            // PlayerPrefs.GetInt returns 0 when the key is missing, so the coin stays hidden when
            // no reward was rolled.
            HandCoin.gameObject.SetActive(PlayerPrefs.GetInt("CoinsToAdd") == 0 ? false : true);
            CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatNormalFaces[UnityEngine.Random.Range(0, CatNormalFaces.Length)]);
            LastFaceID = UnityEngine.Random.Range(0, CatOpenFaces.Length);
            // The next mouse release in OnMouseUp hands the loot to the player.
            hasItem = true;
            CatDataManager.SaveHadGem(hasGem);

            if (ItemManager.instance.GetLastItem() != null)
            {
                itemRenderer.sprite = ItemManager.instance.GetLastItem();
            }
            TryShowGem();
            SoundManager.instance.PlaySound("long meow");
        }
    }

    IEnumerator ShowShareDelay()
    {
        yield return new WaitForSeconds(0.2f);
        if(currentState == eCatState.Shown)
            CameraUI.SetActive(true);
    }

    /// <summary>
    /// From the fifth trip on, a gem is forced while the enabledoge key is unset and the player
    /// holds fewer than 4 gems. The first gem visit sets a random locked item and that key. Later
    /// gem visits replace the cat's sprite with DogeSprite.
    /// </summary>
    void TryShowGem()
    {
        if(TheftCount >= 5 && !PlayerPrefs.HasKey("enabledoge") && ItemManager.instance.GetGems()<4)
        {
            hasGem = true;
            CatDataManager.SaveHadGem(true);
            AnaliticsEvents.TutorrialEvent("Tutorial9");
        }


        if (hasGem)
        {
            if (!PlayerPrefs.HasKey("lockgemui"))
            {
                PlayerPrefs.SetInt("lockgemui", 1);
            }

            if (!PlayerPrefs.HasKey("enabledoge"))
            {
                ItemManager.instance.SetRandomLockedItem();
                PlayerPrefs.SetInt("enabledoge", 1);
            }
            else
            {
                AnaliticsEvents.DogVisitedEvent(TheftCount);
                mRenderer.sprite = DogeSprite;
            }

            if (HandGem != null)
            {
                HandGem.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Adds exactly one gem and clears the saved flag, so a gem is never collected twice.
    /// </summary>
    private void TryTakeGem()
    {
        if (hasGem)
        {
            hasGem = false;
            ItemManager.instance.AddAndSaveGems(1);
            CatDataManager.SaveHadGem(hasGem);
        }
    }

    /// <summary>
    /// Each call counts one trip. While TheftCount is below the number of tutorial delays, the
    /// delay at that index is used in order; after that, a random long delay is used. Example: with
    /// 3 tutorial delays, trips 0 to 2 use entries 0 to 2 and the fourth trip draws from
    /// LongDelays.
    /// </summary>
    DateTime GetNewRandomReturnTime()
    {
        DelayPair picked =null;
        if(TheftCount < TutorialDelays.Count)
        {
            picked = TutorialDelays[TheftCount];
        }else
            picked = LongDelays[UnityEngine.Random.Range(0, LongDelays.Count)];


        // The count is saved and broadcast here, so the trip is recorded before the caller stores
        // the return time.
        TheftCount++;
        CatDataManager.SaveTheftTime(TheftCount);
        if (CatTripsUpdate != null)
            CatTripsUpdate(TheftCount);

        switch(picked.delay)
        {
            case DelayType.Seconds: return DateTime.Now.AddSeconds(picked.Value);
            case DelayType.Minutes: return DateTime.Now.AddMinutes(picked.Value);
            case DelayType.Hours: return DateTime.Now.AddHours(picked.Value);
        }

        // Reached only for a delay type other than seconds, minutes or hours.
        return DateTime.MinValue;
    }

    /// <summary>
    /// Starts the CheckReturnTime polling coroutine and switches the scene to the hidden state with
    /// the back UI.
    /// </summary>
    void HideCat(bool wentToWalk = false)
    {
        StartCoroutine(CheckReturnTime());
        currentState = eCatState.Hidden;
        mAnimator.SetBool("isHidden", true);
        CatBackUI.SetActive(true);
        CameraUI.SetActive(false);
    }


    void UpdateCatState()
    {
        // ReturnTime is passed by ref, so CatDataManager can update the stored field.
        if (CatDataManager.isReturnTime(ref ReturnTime))
            ShowCat();
        else
            HideCat();
    }

    void OnDestroy()
    {
        NotifyCatReturnTime();
    }

    /// <summary>
    /// Reminders are scheduled when the app goes to the background and cancelled when it resumes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            NotifyCatReturnTime();
        }else
        {
            SA.Common.Pattern.SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
        }

    }

    /// <summary>
    /// Key is true when MinLuck &lt;= luckynumber &lt;= MaxLuck. Value is a random amount from Min
    /// to Max inclusive, because the int overload of Random.Range excludes its upper bound.
    /// </summary>
    KeyValuePair<bool,int> isOnRange(int Min, int Max, int MinLuck, int MaxLuck, int luckynumber)
    {
        return new KeyValuePair<bool, int>((MinLuck <= luckynumber) && !(MaxLuck < luckynumber), UnityEngine.Random.Range(Min, Max + 1));
    }
	
    /// <summary>
    /// If the roll falls in the band, stores the band's amount in CoinsToAdd and returns true. With
    /// happiness h &gt;= 1, a roll from 1 to 99 at or below h adds a bonus of 5 to 24. Example: h =
    /// 30 gives the bonus on rolls 1 to 30.
    /// </summary>
    bool TryGetCoins(KeyValuePair<bool,int> iPair)
    {
        if (iPair.Key)
        {
            int hapiness = ItemManager.instance.HappyLevel;
            if (hapiness >= 1 && UnityEngine.Random.Range(1, 100) <= hapiness)
            {
                int bonus = UnityEngine.Random.Range(5, 25);
                PlayerPrefs.SetInt("CoinsToAdd", iPair.Value + bonus);
            }else
            {
                PlayerPrefs.SetInt("CoinsToAdd", iPair.Value);
            }
           
            return true;
        }

        return false;
    }

    /// <summary>
    /// One roll from 1 to 100 is tested against bands in order, and the first match wins, so shared
    /// edges go to the lower band. Rolls 1 to 35 give 1 to 5 coins, 36 to 60 give 6 to 10, 61 to 80
    /// give 11 to 20, 81 to 90 give 21 to 45, 91 to 95 give exactly 50, and 96 to 100 give 0.
    /// </summary>
    void SetCatCoins()
    {
        int luckynumber = UnityEngine.Random.Range(1, 101);
        if(TryGetCoins(isOnRange(1, 5,0,35, luckynumber)))
        {
            return;
        }

        if (TryGetCoins(isOnRange(6, 10, 35, 60, luckynumber)))
        {
            return;
        }

        if (TryGetCoins(isOnRange(11, 20, 60, 80, luckynumber)))
        {
            return;
        }

        if (TryGetCoins(isOnRange(21, 45, 80, 90, luckynumber)))
        {
            return;
        }

        if (TryGetCoins(isOnRange(50, 50, 90, 95, luckynumber)))
        {
            return;
        }

        if (TryGetCoins(isOnRange(0,0,95, 100, luckynumber)))
        {
            return;
        }
    }
    /// <summary>
    /// The activeInHierarchy check makes repeat calls do nothing, so the particle plays once per
    /// coin.
    /// </summary>
    public void DisableHandCoin()
    {
        if(HandCoin.gameObject.activeInHierarchy)
        {
            HandCoin.gameObject.SetActive(false);

            SpriteManager.instance.EnableCoinParticle(HandCoin.transform.position);
        }
    }

    public void DisableHandGem()
    {
        if (HandGem.gameObject.activeInHierarchy)
        {
            SpriteManager.instance.EnableGemParticle(HandGem.transform.position);
            HandGem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the pending reward into the player's coins, then deletes the key so it is paid only
    /// once.
    /// </summary>
    private void GetCatCoins()
    {
        if (PlayerPrefs.HasKey("CoinsToAdd"))
        {
            ItemManager.instance.AddCoins(PlayerPrefs.GetInt("CoinsToAdd"));
            PlayerPrefs.DeleteKey("CoinsToAdd");
        }
    }
    public bool locked;

    public bool onPurr;
    public bool onFeed;

    public bool feeding;

    public bool onHand;

    IEnumerator PetCatRef;
    IEnumerator FeedCatRef;
    int CatFeedIndex;
    /// <summary>
    /// Shows a smile, waits 0.55 s, then cycles CatFeedFaces every 0.25 s while feeding continues.
    /// The index wraps from 3 back to 0. When the loop ends it shows the happy face and clears
    /// FeedCatRef so a new feed can start.
    /// </summary>
    IEnumerator FeedCatRoutine()
    {
        CatFace.sprite = SpriteManager.instance.GetCatFaceByName("smile");
        yield return new WaitForSeconds(0.55f);
        while (feeding && onFeed)
        {
            CatFeedIndex = CatFeedIndex + 1 < CatFeedFaces.Length ? CatFeedIndex + 1 : 0;
            CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatFeedFaces[CatFeedIndex]);
            yield return new WaitForSeconds(0.25f);
        }

        CatFace.sprite = SpriteManager.instance.GetCatFaceByName("happy");
        FeedCatRef = null;
    }
    float pleasure = 0;
    /// <summary>
    /// Pleasure grows by 0.2 per second while the cat is held in petting mode, so the face tiers
    /// change after about 2, 3, 4 and 5 seconds. Each tier adds happiness and plays hearts at most
    /// once per cooldown: 2 points every 1.0 s below 0.4, 2 points every 0.7 s up to 1.0, and 5
    /// points every 0.7 s above 1.0.
    /// </summary>
    IEnumerator PetCatRoutine()
    {

        float nextTimeSound = Time.timeSinceLevelLoad;
        pleasure = 0;
        // Hearts spawn 1.5 units above the cat's position at the time petting starts.
        Vector3 ParticleNode = new Vector3(this.transform.position.x, this.transform.position.y + 1.5f, this.transform.position.z);
        float HappyTime = -1;
        while (onHand && onPurr)
        {
            pleasure += 0.2f * Time.deltaTime;

            if (Time.timeSinceLevelLoad > nextTimeSound)
            {
                SoundManager.instance.PlaySound("purr");
                nextTimeSound = Time.timeSinceLevelLoad + 0.8f;
            }

            if (pleasure > 1.0f)
            {
                CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatPetFaces[4]);
                if (HappyTime < Time.timeSinceLevelLoad)
                {
                    HappyTime = Time.timeSinceLevelLoad + 0.7f;
                    ItemManager.instance.AddHappiness(5);
                    SpriteManager.instance.RunHearthParticle(ParticleNode);
                }
            }
            else
            if (pleasure > 0.8f)
            {
                CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatPetFaces[3]);
                if (HappyTime < Time.timeSinceLevelLoad)
                {
                    HappyTime = Time.timeSinceLevelLoad + 0.7f;
                    ItemManager.instance.AddHappiness(2);
                    SpriteManager.instance.RunHearthParticle(ParticleNode);
                }
            }
            else
            if (pleasure > 0.6f)
            {
                CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatPetFaces[2]);
                if (HappyTime < Time.timeSinceLevelLoad)
                {
                    HappyTime = Time.timeSinceLevelLoad + 0.7f;
                    ItemManager.instance.AddHappiness(2);
                    SpriteManager.instance.RunHearthParticle(ParticleNode);
                }
            }
            else
            if (pleasure > 0.4f)
            {
                CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatPetFaces[1]);
                if (HappyTime < Time.timeSinceLevelLoad)
                {
                    HappyTime = Time.timeSinceLevelLoad + 0.7f;
                    ItemManager.instance.AddHappiness(2);
                    SpriteManager.instance.RunHearthParticle(ParticleNode);
                }
            }
            else
            if (pleasure > 0.0f)
            {
                CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatPetFaces[1]);
                if (HappyTime < Time.timeSinceLevelLoad)
                {
                    HappyTime = Time.timeSinceLevelLoad + 1.0f;
                    ItemManager.instance.AddHappiness(2);
                    SpriteManager.instance.RunHearthParticle(ParticleNode);
                }
                // Set last, so CatPetFaces[0] is the face shown in this first tier.
                CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatPetFaces[0]);
            }

            yield return null;
        }
        CatFace.sprite = SpriteManager.instance.GetCatFaceByName("happy");
        PetCatRef = null;
    }
    /// <summary>
    /// Stops petting at once instead of waiting for the loop to notice the flags, then restores the
    /// happy face.
    /// </summary>
    public void ResetPetting()
    {
        if (PetCatRef != null)
        {
            StopCoroutine(PetCatRef);
            PetCatRef = null;
        }
        CatFace.sprite = SpriteManager.instance.GetCatFaceByName("happy");
    }
    /// <summary>
    /// While the button is held over the cat, starts one petting or feeding coroutine depending on
    /// the mode; the null reference check prevents duplicates.
    /// </summary>
    void OnMouseOver()
    {
        if (onPurr)
        {
            if (Input.GetMouseButton(0))
            {
                onHand = true;
                if (PetCatRef == null)
                {
                    PetCatRef = PetCatRoutine();
                    StartCoroutine(PetCatRef);
                }
            }
        }
        else if (onFeed)
        {
            if (Input.GetMouseButton(0))
            {
                feeding = true;
                if (FeedCatRef == null)
                {
                    FeedCatRef = FeedCatRoutine();
                    StartCoroutine(FeedCatRef);
                }
            }
        }
    }

    /// <summary>
    /// Clearing onHand or feeding ends the running loop on its next pass; the reference is cleared
    /// so the next hover can start a new one.
    /// </summary>
    void OnMouseExit()
    {
        if (onPurr)
        {
            onHand = false;
            CatFace.sprite = SpriteManager.instance.GetCatFaceByName("happy");
            PetCatRef = null;
        }
        else if (onFeed)
        {
            feeding = false;
            CatFace.sprite = SpriteManager.instance.GetCatFaceByName("happy");
            FeedCatRef = null;
        }
    }

    void OnMouseDown()
    {
        // Taps in petting or feeding mode, or while locked, are left to those handlers.
        if (locked || onPurr || onFeed)
            return;

        // Ignores clicks over UI, checking the mouse pointer and then each active touch.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        foreach (Touch touch in Input.touches)
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return;
            }
        }
        if (currentState == eCatState.Shown && !hasItem)
        {
            // Values 6 to 9 of 0 to 9 play meow1, so it plays 4 times in 10.
            SoundManager.instance.PlaySound(UnityEngine.Random.Range(0, 10) > 5 ? "meow1" : "meow2");
            scaler.RunScaleAnimation();
            // The coin reward for the coming trip is rolled on this tap and stored until the item
            // is collected.
            SetCatCoins();
            // A tutorial trip skips the menu and sends the cat straight away, once only.
            if (tutorialtravel)
            {
                NormalTravel();
                tutorialtravel = false;
            }
            else
            {
                ToggleTravelMenuUI();
            }
        }
    }

    void OnMouseUp()
    {
        if (locked || onPurr || onFeed)
            return;

        if (currentState == eCatState.Shown && hasItem)
        {
            isKleptoing = false;
            // During a tutorial trip the klepto flag is left unsaved here, matching NormalTravel
            // and LuckyTravel.
            if (!tutorialtravel)
            {
                CatDataManager.SaveIsKleptoing(isKleptoing);
            }
            hasItem = false;
            ItemManager.instance.UseHappiness();
            TryTakeGem();
            StartCoroutine(DelayCatFace());
            if (CatItemTaken != null)
                CatItemTaken();

            GetCatCoins();
            // Pans the camera to the item just placed, if a camera and an item exist.
            if (Camera.main != null && ItemManager.instance != null && ItemManager.instance.lastItem != null)
                Camera.main.GetComponent<CameraDrag>().FollowTarget(ItemManager.instance.lastItem.transform.position, ItemManager.instance.lastItem);
            itemRenderer.sprite = SpriteManager.instance.Empty;
        }
    }

    /// <summary>
    /// After 0.1 s shows the open-mouth face chosen in ShowCat, then the default face 1 s later.
    /// </summary>
    IEnumerator DelayCatFace()
    {
        yield return new WaitForSeconds(0.1f);
        CatFace.sprite = SpriteManager.instance.GetCatFaceByName(CatOpenFaces[LastFaceID]);
        yield return new WaitForSeconds(1f);
        CatFace.sprite = SpriteManager.instance.GetCatFaceByName("a1");
    }

    public ScaleOnEnable scaler;

    private bool lockCloseUI;
    /// <summary>
    /// lockCloseUI blocks DisableTravelMenu for 0.2 s so the same tap that opened the menu cannot
    /// close it.
    /// </summary>
    private void ToggleTravelMenuUI()
    {
        lockCloseUI = true;
        InventoryManager.instance.ForceClose();
        TravelMenuUI.SetActive(true);
        StartCoroutine(LockUIDelay());
    }

    IEnumerator LockUIDelay()
    {
        yield return new WaitForSeconds(0.2f);
        lockCloseUI = false;
    }
    /// <summary>
    /// The return time is computed, stored, and its full length saved before HideCat starts
    /// polling, so the half-time test in CheckReturnTime has its reference. A gem comes with 2
    /// chances in 1000.
    /// </summary>
    public void NormalTravel()
    {
        SoundManager.instance.PlaySound("TAP");

        if (CatSendedEvent != null)
        {
            CatSendedEvent();
        }
        AnaliticsEvents.SendCatNormalTravel();
        TravelMenuUI.SetActive(false);
        ReturnTime = GetNewRandomReturnTime();
        CatDataManager.SaveReturnTime(ref ReturnTime);
        SaveOriginalLenght();
        HideCat();
        ItemManager.instance.StartRandomItem(false);
        isKleptoing = true;
        if (!tutorialtravel)
        {

            CatDataManager.SaveIsKleptoing(isKleptoing);
        }
        hasGem = UnityEngine.Random.Range(0, 1000) < 2 ? true : false;
        CatDataManager.SaveHadGem(hasGem);
        mAnimator.SetTrigger("ResetLogic");
    }

    /// <summary>
    /// Stores the full trip length in seconds, which Start reloads, so CheckReturnTime's halfway
    /// test survives a restart.
    /// </summary>
    private void SaveOriginalLenght()
    {
        if (ReturnTime != DateTime.MinValue)
        {
            TimeSpan timeleft = ReturnTime - DateTime.Now;
            OriginalLength = (float)timeleft.TotalSeconds;
            PlayerPrefs.SetFloat("OriginalTimeLength", OriginalLength);
        }
    }

    /// <summary>
    /// Same sequence as NormalTravel, but it consumes luck, asks ItemManager for a lucky item, and
    /// raises the gem chance to 3 in 1000.
    /// </summary>
    public void LuckyTravel()
    {
        SoundManager.instance.PlaySound("tap2");
        TravelMenuUI.SetActive(false);
        ReturnTime = GetNewRandomReturnTime();
        CatDataManager.SaveReturnTime(ref ReturnTime);
        SaveOriginalLenght();
        AnaliticsEvents.SendCatLuckyTravel(Mathf.RoundToInt(ItemManager.instance.GetFixedLuck() * 100));
        ItemManager.instance.UseLuck();
        HideCat();
        hasGem = UnityEngine.Random.Range(0, 1000) < 3 ? true : false;
        CatDataManager.SaveHadGem(hasGem);

        ItemManager.instance.StartRandomItem(true);
        isKleptoing = true;
        if (!tutorialtravel)
        {
            CatDataManager.SaveIsKleptoing(isKleptoing);
        }
        mAnimator.SetTrigger("ResetLogic");
    }

    public void DisableTravelMenu()
    {
        if (TravelMenuUI.activeInHierarchy && !lockCloseUI)
            TravelMenuUI.SetActive(false);
    }
    public GameObject TravelMenuUI;

    /// <summary>
    /// Every 0.4 s it updates the countdown text and sets the back animator's "out" flag. "out" is
    /// false once less than half the original trip remains. Example: a 600 s trip with 250 s left
    /// gives 300 &gt; 250, so "out" is false. The loop ends by showing the cat when the return time
    /// arrives, or when isKleptoing has been cleared.
    /// </summary>
    IEnumerator CheckReturnTime()
    {
        while (true)
        {
            TimeSpan timeleft = ReturnTime - DateTime.Now;
            Timer.text = (int)timeleft.TotalSeconds + " sec";
            // A zero length or a MinValue return time keeps "out" true.
            if(OriginalLength!=0 && ReturnTime!= DateTime.MinValue && OriginalLength/2 > (int)timeleft.TotalSeconds)
            {
                BackAnimator.SetBool("out", false);

            }else
            {
                BackAnimator.SetBool("out", true);
            }
            if (CatDataManager.isReturnTime(ref ReturnTime))
            {
                if (CatReturnedEvent != null)
                {
                    CatReturnedEvent();
                }
                ShowCat();
                mAnimator.SetTrigger("ResetLogic");
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.4f);
                if (!isKleptoing)
                {
                    if (CatReturnedEvent != null)
                    {
                        CatReturnedEvent();
                    }
                    ShowCat();
                    mAnimator.SetTrigger("ResetLogic");
                    break;
                }
            }
        }
    }

    public Animator BackAnimator;
    /// <summary>
    /// Full trip length in seconds, set by SaveOriginalLenght and restored in Start from the
    /// OriginalTimeLength key.
    /// </summary>
    private float OriginalLength;
}
