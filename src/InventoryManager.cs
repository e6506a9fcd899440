/*
 * Runs the main game screen's UI: it opens and closes the inventory selector, the collection book,
 * the shop, the settings and the boutique, and it spends currency to buy luck or a random cat
 * skin. It also runs the timed feeding and petting mini-games, captures and shares screenshots,
 * and handles the back key. Start publishes the component as the static instance and subscribes to
 * ItemManager's coin, gem, mood and game-over events, so the labels and mood bar update from those
 * events rather than being polled. The panels share isOpen and their active states: ForceClose
 * resets all of them, and Update and BackButtonCall read them to decide what a tap or the back key
 * closes. Feeding, petting, sharing and the buy cooldown run as coroutines on this component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Item and cat image slots assigned in the Inspector.
    /// </summary>
    [SerializeField] private List<Image> ItemRenderers;
    [SerializeField] private List<Image> CatRenderers;

    /// <summary>
    /// Reset to zero each time the collection window is opened.
    /// </summary>
    private int Page;

    private ItemManager itemManager;

    public GameObject Inventory;
    public GameObject Selector;
    public GameObject Shop;
    public GameObject Settings;
    public GameObject Hand;
    public GameObject Boutique;

    public GameObject HandTutorialText;
    public GameObject FoodTutorialText;

    //Banners
    public GameObject WatchAnAdBanner;
    public GameObject GameOverBanner;

    public SpriteRenderer Food;
    public Image bgInventoryRenderer;

    public Color CatalogueBgColor;
    public Color ItemBgColor;

    public Sprite BookClosedSprite;
    public Sprite BookOpenSprite;

    public Image Book;

    public Image BuyRandomButton;

    public Text CoinText;
    public Text GemText;

    public int CoinPrice;

    //Counters
    public Text TopPageText;

    //Mood Bar
    public Image MoodSlider;
    public Image MoodSprite;
    public Text MoodText;
    public ScaleOnEnable MoodScale;

    //Catalogueitems
    private GameObject CatalogueMirrors;

    private GameObject ItemMirrors;

    /// <summary>
    /// True only while the selector menu is open through EnableSelectorButtons. Update uses it to
    /// close the menu on a tap outside the UI, and BackButtonCall uses it to toggle the menu shut.
    /// </summary>
    bool isOpen;

    /// <summary>
    /// Assigned in Start. Other objects that read it before Start has run will find it null.
    /// </summary>
    public static InventoryManager instance;

    public Text CatNameText;

    public GameObject LuckyParticles;

    public QuestionBox questionBox;

    public GameObject NewCatShare;

    public GameObject BlackBG;

    //bubbles
    public GameObject ItemBubblesNode;
    public GameObject CatBubblesNode;
    public Image[] PositionItemBubbles;
    public Image[] PositionCatBubbles;
    /// <summary>
    /// Points at either PositionItemBubbles or PositionCatBubbles. InitBubbles picks one to match
    /// currentType.
    /// </summary>
    Image[] PositionBubbles;

    public Color ItemBubbleColor;
    public Color CatBubbleColor;

    /// <summary>
    /// Index of the bubble currently painted white. PaintPositionBubble repaints it in the normal
    /// colour before it highlights the next one.
    /// </summary>
    int OldBubbleIndex;

    //InventoryType
    public InventoryType currentType;

    public InventoryScrollChunk[] InventoryDragManager;

    public Color ItemGridBG;
    public Color CatGridBG;

    public RectTransform InventoryNode;

    /// <summary>
    /// Set from the permission check in GenericPostSocialImage, or by the permission callback. It
    /// decides whether a screenshot is taken at all.
    /// </summary>
    private bool hasWritePermission;
    /// <summary>
    /// Flag that GenericPostSocialImage polls once per frame while it waits.
    /// HandleActionPermissionsRequestCompleted sets it when the permission dialog returns.
    /// </summary>
    private bool Continue;

    public GameObject ShareUI;
    public GameObject GameUI;

    public HiResCreenShots CompleteScreenShotCamera;

    public Image Flash;


    public NewCatShare newCatShare;
    /// <summary>
    /// Localisation rows for the generic share text. One is picked at random for each share that is
    /// not a new-cat share.
    /// </summary>
    private Google2u.Sheet1.rowIds[] ShareMessages = new Google2u.Sheet1.rowIds[]
    {
         Google2u.Sheet1.rowIds.Sharing_Text_1,
         Google2u.Sheet1.rowIds.Sharing_Text_2
    };


    /// <summary>
    /// Static lock that stops a second random skin purchase during the 1.7 second cooldown run by
    /// DisableBuyRandom.
    /// </summary>
    public static bool canBuy = true;
    /// <summary>
    /// Raised after each luck purchase with the luck as a whole percentage.
    /// </summary>
    public static event System.Action<int> UpdateLuckEvent;//Luck Update Event

    public GamePoppeer gamePopper;

    /// <summary>
    /// Closes every other panel first, so the boutique is never shown on top of the shop or the
    /// menus.
    /// </summary>
    public void EnableBoutique()
    {
        ForceClose();
        AnaliticsEvents.OpenBoutiqueEvent();
        Boutique.SetActive(true);
    }

    /// <summary>
    /// Finds the ItemManager in the scene and wires its events to the label and banner updaters.
    /// ItemManager must exist when Start runs, or the first subscription throws.
    /// </summary>
    void Start()
    {
        instance = this;
        itemManager = FindObjectOfType<ItemManager>();
        itemManager.CoinsChanged += UpdateCoinText;
        itemManager.GemsChanged += UpdateGemText;
        itemManager.UpdateHappyData += UpdateMoodBar;
        itemManager.GameOverEvent += CallGameOver;
        Cat.CatChangedName += UpdateCatTextLabel;
    }

    void OnDestroy()
    {
        Cat.CatChangedName -= UpdateCatTextLabel;
    }

    public void CallGameOver(int count)
    {
        GameOverBanner.SetActive(true);
    }

    public void UpdateCatTextLabel(string name)
    {
        CatNameText.text = name;
    }

    /// <summary>
    /// Fills the mood bar with Value, expected in the range 0 to 1, and picks one of five mood
    /// faces by threshold. Example: 0.8 is not above 0.9 but is above 0.7, so it gets face index 3.
    /// A value of exactly 0.2 falls through every test to face 0.
    /// </summary>
    public void UpdateMoodBar(float Value)
    {
        MoodSlider.fillAmount = Value;
        MoodScale.RunScaleAnimation();
        if (Value > 0.9f)
        {
            MoodSprite.sprite = SpriteManager.instance.GetMoodAtIndex(4);
        }
        else
        if (Value > 0.7f)
        {
            MoodSprite.sprite = SpriteManager.instance.GetMoodAtIndex(3);
        }
        else
        if (Value > 0.5f)
        {
            MoodSprite.sprite = SpriteManager.instance.GetMoodAtIndex(2);
        }
        else
        if (Value > 0.2f)
        {
            MoodSprite.sprite = SpriteManager.instance.GetMoodAtIndex(1);
        }
        else
        {
            MoodSprite.sprite = SpriteManager.instance.GetMoodAtIndex(0);
        }

        // The cast truncates instead of rounding: 0.999 becomes 99.9, then 99, shown as "99%".
        MoodText.text = ((int)(Value * 100)).ToString() + "%";
    }


    /// <summary>
    /// Spends one coin for one point of luck, but only when the balance is above zero.
    /// </summary>
    public void BuyLuck()
    {
        if (ItemManager.instance.GetCoins() > 0)
        {
            ItemManager.instance.UseCoins(1);
            ItemManager.instance.AddLuck(1);
            if (UpdateLuckEvent != null)
            {
                // Converts the luck value to a rounded percentage, so 0.256 is sent to listeners
                // as 26.
                UpdateLuckEvent(Mathf.RoundToInt(ItemManager.instance.GetFixedLuck() * 100));
            }
            // Turning the particles off and then on restarts the effect even if the previous burst
            // is still playing.
            LuckyParticles.SetActive(false);
            LuckyParticles.SetActive(true);

            SoundManager.instance.PlaySound("幸运星\0\0");
        }
    }

    void UpdateBuyRandomButton()
    {
    }

    /// <summary>
    /// Shares the cat's temporary sprite when that sprite object exists and is active in the scene.
    /// Otherwise it falls back to the sprite on the main cat's own renderer.
    /// </summary>
    public void EnableNewCatShare()
    {
        if (Cat.maincat.FakeCat != null)
        {
            if (Cat.maincat.FakeCat.gameObject.activeInHierarchy)
            {
                NewCatShare.SetActive(true);
                NewCatShare.GetComponent<NewCatShare>().EnableCatShare(Cat.maincat.FakeCat.sprite);
                return;
            }
        }
        NewCatShare.SetActive(true);
        NewCatShare.GetComponent<NewCatShare>().EnableCatShare(Cat.maincat.GetComponent<SpriteRenderer>().sprite);
    }

    /// <summary>
    /// Works as a toggle. Opening the shop closes the other panels and opens the book icon, and
    /// closing it only hides the shop.
    /// </summary>
    public void EnableShop()
    {
        if (!Shop.activeInHierarchy)
        {
            ForceClose();
            Shop.SetActive(true);
            AnaliticsEvents.OpenShop();
            Book.sprite = BookOpenSprite;
        }
        else
        {
            Shop.SetActive(false);
            Book.sprite = BookClosedSprite;
        }
    }

    public void EnableSettings()
    {
        ForceClose();
        Settings.SetActive(true);
        Book.sprite = BookOpenSprite;
    }

    public void DisableShop()
    {
        Shop.SetActive(false);
    }

    /// <summary>
    /// Costs 4 gems. The skin change only starts when the gems can be spent and no cooldown is
    /// running. Otherwise the player may be shown an ad banner and the shop is opened.
    /// </summary>
    public void BuyRandomCatSkin()
    {
        if (itemManager.CanBuyWGems(4) && canBuy)
        {
            // Locked before the gems are spent, so a second tap in the same frame cannot buy
            // twice.
            canBuy = false;

            itemManager.UseAndSaveGems(4);
            ForceClose();
            // A cat that is already shown is hidden and then changed. A cat in any other state
            // goes through HideChangeHide, and the purchase trigger fires after that call instead
            // of before it.
            if (Cat.maincat.currentState == eCatState.Shown)
            {
                StartCoroutine(DisableBuyRandom());
                Cat.maincat.TriggerCatSkinBought();
                Cat.maincat.HideAndChange();
            }
            else
            {
                StartCoroutine(DisableBuyRandom());
                Cat.maincat.HideChangeHide();
                Cat.maincat.TriggerCatSkinBought();
            }
        }
        else
        {
            if (BannerManagger.instance != null)
            {
                BannerManagger.instance.TryShowAdBanner();
            }
            EnableShop();
        }
    }

    /// <summary>
    /// Dims the button to half opacity for 1.7 seconds, then releases the static canBuy lock and
    /// restores full opacity.
    /// </summary>
    IEnumerator DisableBuyRandom()
    {
        BuyRandomButton.color = new Color(1f, 1f, 1f, 0.5f);
        yield return new WaitForSeconds(1.7f);
        canBuy = true;
        BuyRandomButton.color = new Color(1f, 1f, 1f, 1f);
        UpdateBuyRandomButton();
    }

    void UpdateCoinText(int iCoins)
    {
        CoinText.text = iCoins.ToString();
        UpdateBuyRandomButton();
    }

    void UpdateGemText(int iGems)
    {
        GemText.text = iGems.ToString();
    }

    /// <summary>
    /// The back key is handled every frame. A tap closes the open menus only when it lands outside
    /// every UI element.
    /// </summary>
    void Update()
    {

        //Back button
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            BackButtonCall();
        }

        if (isOpen)
        {
            if (Input.GetMouseButtonDown(0))
            {
                {
                    // Checks the mouse pointer first and then each touch by finger id, because the
                    // no-argument check only covers the mouse. Returning early keeps taps on
                    // buttons from closing the menu they belong to.
                    if (EventSystem.current.IsPointerOverGameObject())
                    {
                        return;
                    }
                    foreach (Touch touch in Input.touches)
                    {
                        if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                        {
                            return;
                        }
                    }
                }
                ForceClose();
            }
        }
        else
            if (Shop.activeInHierarchy || Settings.activeInHierarchy)
        {
            if (Input.GetMouseButtonDown(0))
            {
                {
                    if (EventSystem.current.IsPointerOverGameObject())
                    {
                        return;
                    }
                    foreach (Touch touch in Input.touches)
                    {
                        if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                        {
                            return;
                        }
                    }
                }
                ForceClose();
            }
        }
        return;
    }

    /// <summary>
    /// Hides the shop, settings, selector and collection window, closes the book icon and clears
    /// isOpen. Many entry points call it first so that only one panel is open at a time. It leaves
    /// the boutique open.
    /// </summary>
    public void ForceClose()
    {
        Shop.SetActive(false);
        Settings.SetActive(false);
        Selector.SetActive(false);
        Inventory.SetActive(false);
        Book.sprite = BookClosedSprite;
        isOpen = false;
    }


    /// <summary>
    /// Toggles the selector menu. Opening it hides the other panels directly instead of calling
    /// ForceClose, so isOpen can be set to true afterwards.
    /// </summary>
    public void EnableSelectorButtons()
    {
        if (!Selector.activeInHierarchy)
        {
            AnaliticsEvents.InventoryEvent();
            Selector.SetActive(true);
            SoundManager.instance.PlaySound("pop2");
            Inventory.SetActive(false);
            Shop.SetActive(false);
            Settings.SetActive(false);
            Book.sprite = BookOpenSprite;

            isOpen = true;

        }
        else
        {
            SoundManager.instance.PlaySound("pop2");
            Selector.SetActive(false);
            Book.sprite = BookClosedSprite;
            isOpen = false;
        }
    }

    /// <summary>
    /// The Id is cast straight to InventoryType, so the values passed by the buttons must match
    /// that enum's numbering.
    /// </summary>
    public void OpenCollectorById(int Id)
    {
        currentType = (InventoryType)Id;
        Selector.SetActive(false);
        EnableCollectorWindow();
    }

    /// <summary>
    /// Toggles the collection window. Page resets and the book icon opens even on the branch that
    /// only hides the window.
    /// </summary>
    public void EnableCollectorWindow()
    {
        Page = 0;
        Book.sprite = BookOpenSprite;
        if (!Inventory.activeInHierarchy)
        {

            SoundManager.instance.PlaySound("pop2");
            Inventory.SetActive(true);
            AnaliticsEvents.CatalogEvent();

            // Item mode and cat mode run the same steps with different grid colours, data ratios
            // and backgrounds. The grid chunks receive true for items and false for cats.
            if (currentType == InventoryType.items)
            {
                ResetPaintBubbles();

                for (int i = 0; i < InventoryDragManager.Length; i++)
                {
                    InventoryDragManager[i].mImage.color = ItemGridBG;
                    InventoryDragManager[i].UpdateInventoryType(true);
                }

                KeyValuePair<float, float> kv = itemManager.GetItemRatio();

                // Shows the collected-over-total count, for example 12/40 when the ratio pair is
                // (12, 40).
                TopPageText.text = kv.Key + "/" + kv.Value;
                bgInventoryRenderer.color = ItemBgColor;
            }
            else
            {
                ResetPaintBubbles();
                for (int i = 0; i < InventoryDragManager.Length; i++)
                {
                    InventoryDragManager[i].mImage.color = CatGridBG;
                    InventoryDragManager[i].UpdateInventoryType(false);

                }

                KeyValuePair<float, float> kv = itemManager.GetSkinRatio();

                TopPageText.text = kv.Key + "/" + kv.Value;
                bgInventoryRenderer.color = CatalogueBgColor;
            }
        }
        else
        {
            Inventory.SetActive(false);
        }
    }

    /// <summary>
    /// Shows only the bubble row for the current type and points PositionBubbles at it. The paint
    /// methods call it first, so they always work on the row that is visible.
    /// </summary>
    void InitBubbles()
    {
        if (currentType == InventoryType.items)
        {
            ItemBubblesNode.SetActive(true);
            CatBubblesNode.SetActive(false);
            PositionBubbles = PositionItemBubbles;
        }
        else
        {
            ItemBubblesNode.SetActive(false);
            CatBubblesNode.SetActive(true);
            PositionBubbles = PositionCatBubbles;
        }
    }

    Color GetCurrentBubbleColor()
    {
        return currentType == InventoryType.items ? ItemBubbleColor : CatBubbleColor;
    }

    /// <summary>
    /// Gives every bubble in the current row the type's colour, then highlights the first bubble.
    /// Missing slots are skipped.
    /// </summary>
    void ResetPaintBubbles()
    {
        InitBubbles();
        for (int i = 0; i < PositionBubbles.Length; i++)
        {
            if (PositionBubbles[i] != null)
            {
                PositionBubbles[i].color = GetCurrentBubbleColor();
            }
        }
        PaintPositionBubble(0);
    }

    /// <summary>
    /// Moves the white highlight to NewBubbleIndex and plays a pop sound. An index past the end of
    /// the row, or pointing at an empty slot, is ignored, and OldBubbleIndex then stays unchanged.
    /// </summary>
    public void PaintPositionBubble(int NewBubbleIndex)
    {
        InitBubbles();
        if (NewBubbleIndex < PositionBubbles.Length)
        {
            if (PositionBubbles[NewBubbleIndex] != null)
            {
                PositionBubbles[OldBubbleIndex].color = GetCurrentBubbleColor();
                OldBubbleIndex = NewBubbleIndex;
                PositionBubbles[NewBubbleIndex].color = Color.white;
                SoundManager.instance.PlaySound("pop2");
            }
        }
    }



    /// <summary>
    /// The food tutorial text is shown only the first time, because the FOODTUT key is saved right
    /// after it is shown.
    /// </summary>
    public void EnableCatFedding()
    {
        AnaliticsEvents.FeedCatEvent();
        SoundManager.instance.PlaySound("pop2");
        if (!PlayerPrefs.HasKey("FOODTUT"))
        {
            FoodTutorialText.SetActive(true);
            PlayerPrefs.SetInt("FOODTUT", 1);
        }

        StartCoroutine(CatFeddingRoutine());
    }

    /// <summary>
    /// Amount of food left, from 1 when full down to below 0 when empty. It drops by 0.5 per second
    /// while the cat is eating.
    /// </summary>
    float foodValue = 1;
    /// <summary>
    /// Lets the player drag the bowl for up to 7 seconds after a 0.25 second delay, with the camera
    /// locked. The bowl sprite steps from full to half to poor to empty. Each step adds 2 happiness
    /// and shows hearts above the cat.
    /// </summary>
    IEnumerator CatFeddingRoutine()
    {
        foodValue = 1;
        Cat.maincat.DisableTravelMenu();
        Camera.main.GetComponent<CameraDrag>().locked = true;
        Cat.maincat.onFeed = true;
        Food.sprite = SpriteManager.instance.FullFood;

        yield return new WaitForSeconds(0.25f);

        float TimeLimit = Time.timeSinceLevelLoad + 7;
        Food.gameObject.SetActive(true);
        Food.transform.position = Camera.main.transform.position;
        // The z value is fixed at 10 so the bowl stays in front of the camera. Otherwise it would
        // sit at the depth returned by ScreenToWorldPoint or take the camera's own z.
        Food.transform.position = new Vector3(Food.transform.position.x, Food.transform.position.y, 10f);
        while (Time.timeSinceLevelLoad < TimeLimit)
        {
            if (Input.GetMouseButton(0))
            {
                Food.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Food.transform.position = new Vector3(Food.transform.position.x, Food.transform.position.y, 10f);
            }
            else
            {
                // Releasing the touch stops the eating state, which pauses the drain below until
                // the cat sets feeding again.
                Cat.maincat.feeding = false;
            }

            // The branches are checked from lowest to highest, so each threshold applies only once
            // the food is below it. The sprite comparison makes each reward fire just once per
            // stage. Example: with continuous eating, the half stage arrives after 0.6 s, poor
            // after 1.2 s and empty after 2 s, for 6 happiness in total.
            if (foodValue < 0)
            {
                if (Food.sprite != SpriteManager.instance.Empty)
                {
                    Food.sprite = SpriteManager.instance.Empty;

                    SoundManager.instance.PlaySound("Eat Treat");
                    ItemManager.instance.AddHappiness(2);
                    var ParticleNode = new Vector3(Cat.maincat.transform.position.x, Cat.maincat.transform.position.y + 1.5f, Cat.maincat.transform.position.z);
                    SpriteManager.instance.RunHearthParticle(ParticleNode);

                }
                // An empty bowl ends the mini-game early instead of waiting for the 7 second
                // limit.
                break;
            }
            else
            if (foodValue < 0.4f)
            {
                if (Food.sprite != SpriteManager.instance.PoorFood)
                {
                    Food.sprite = SpriteManager.instance.PoorFood;

                    SoundManager.instance.PlaySound("Eat Treat");
                    ItemManager.instance.AddHappiness(2);
                    var ParticleNode = new Vector3(Cat.maincat.transform.position.x, Cat.maincat.transform.position.y + 1.5f, Cat.maincat.transform.position.z);
                    SpriteManager.instance.RunHearthParticle(ParticleNode);
                }
            }
            else
            if (foodValue < 0.7f)
            {
                if (Food.sprite != SpriteManager.instance.HalfFood)
                {
                    Food.sprite = SpriteManager.instance.HalfFood;

                    SoundManager.instance.PlaySound("Eat Treat");
                    ItemManager.instance.AddHappiness(2);
                    var ParticleNode = new Vector3(Cat.maincat.transform.position.x, Cat.maincat.transform.position.y + 1.5f, Cat.maincat.transform.position.z);
                    SpriteManager.instance.RunHearthParticle(ParticleNode);
                }
            }

            if (Cat.maincat.feeding)
            {
                foodValue -= 0.5f * Time.deltaTime;
            }
            yield return null;
        }

        // Cleanup runs whether the loop ended on time or on an empty bowl. It unlocks the camera,
        // clears the feeding flag and hides the bowl.
        FoodTutorialText.SetActive(false);
        Cat.maincat.onFeed = false;
        Camera.main.GetComponent<CameraDrag>().locked = false;
        Food.sprite = SpriteManager.instance.Empty;
        Cat.maincat.ResetPetting();
        Food.gameObject.SetActive(false);
        yield return null;

    }






    /// <summary>
    /// Like feeding, the petting tutorial text is shown only once, tracked by the PETTUT key.
    /// </summary>
    public void EnableCatPetting()
    {
        AnaliticsEvents.PetCatEvent();
        SoundManager.instance.PlaySound("pop2");

        //Pet tutorial
        if (!PlayerPrefs.HasKey("PETTUT"))
        {
            HandTutorialText.SetActive(true);
            PlayerPrefs.SetInt("PETTUT", 1);
        }

        StartCoroutine(CatPettingRoutine());
    }

    /// <summary>
    /// Runs a 7 second petting session after a 0.2 second delay. The hand follows the touch while
    /// it is held, and the hand is moved far off screen instead of being hidden when the touch is
    /// released.
    /// </summary>
    IEnumerator CatPettingRoutine()
    {
        Cat.maincat.DisableTravelMenu();
        Camera.main.GetComponent<CameraDrag>().locked = true;
        Cat.maincat.onPurr = true;
        yield return new WaitForSeconds(0.2f);
        float TimeLimit = Time.timeSinceLevelLoad + 7;
        while (Time.timeSinceLevelLoad < TimeLimit)
        {
            if (Input.GetMouseButton(0))
            {
                Hand.SetActive(true);
                Hand.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Hand.transform.position = new Vector3(Hand.transform.position.x, Hand.transform.position.y, 10f);
            }
            else
            {
                Cat.maincat.onHand = false;
                Hand.SetActive(true);
                // Parking the hand at (100, 100, 100) keeps it active but away from the cat, and
                // onHand is cleared so petting stops.
                Hand.transform.position = new Vector3(100, 100, 100);
            }
            yield return null;
        }
        Cat.maincat.onPurr = false;
        Camera.main.GetComponent<CameraDrag>().locked = false;
        HandTutorialText.SetActive(false);
        Cat.maincat.ResetPetting();
        Hand.SetActive(false);
        yield return null;

    }


    public void NormalShare()
    {
        StartCoroutine(GenericPostSocialImage());
    }

    public void RoomShare()
    {
        CompleteScreenShotCamera.TakeScreen();
    }

    public void Share()
    {
        // Asks the player to choose between a plain screenshot share and a room capture from the
        // high-resolution camera.
        questionBox.EnableBox("Choose ur share!", NormalShare, RoomShare);
    }

    public void ToggleShareUI()
    {
        ShareUI.SetActive(!ShareUI.activeInHierarchy);
    }

    /// <summary>
    /// Marks write permission as granted if any requested permission came back granted. It then
    /// sets Continue to release the waiting share coroutine, granted or not.
    /// </summary>
    void HandleActionPermissionsRequestCompleted(AN_GrantPermissionsResult _res)
    {

        Debug.Log("HandleActionPermissionsRequestCompleted");

        foreach (KeyValuePair<AN_ManifestPermission, AN_PermissionState> pair in _res.RequestedPermissionsState)
        {
            if (pair.Value == AN_PermissionState.PERMISSION_GRANTED)
            {
                hasWritePermission = true;
            }
        }

        Continue = true;


    }


    /// <summary>
    /// Hides the game UI, makes sure storage write permission is available, captures the screen and
    /// opens the share sheet. Afterwards it restores the UI with a one-second white flash. A
    /// new-cat share uses a different message and background and pays 50 coins.
    /// </summary>
    IEnumerator GenericPostSocialImage()
    {
        GameUI.SetActive(false);

        // Captured before anything is closed, because ForceClose and the later steps change which
        // panels are active.
        bool NewCatShareEnabled = NewCatShare.activeInHierarchy;

        //Checking for permissions


        hasWritePermission = PermissionsManager.IsPermissionGranted(AN_ManifestPermission.WRITE_EXTERNAL_STORAGE);

        // If we don't have write permission, make the permission request!
        if (!hasWritePermission)
        {
            Continue = false;
            PermissionsManager.ActionPermissionsRequestCompleted += HandleActionPermissionsRequestCompleted;
            PermissionsManager.Instance.RequestPermissions(AN_ManifestPermission.WRITE_EXTERNAL_STORAGE);

            // Waits one frame at a time until the permission callback fires. Nothing else ends
            // this wait.
            while (!Continue)
            {
                yield return null;
            }
        }

        ForceClose();
        if (!NewCatShareEnabled)
        {
            Cat.maincat.CameraUI.SetActive(false);
        }
        if (NewCatShareEnabled)
        {
            BlackBG.SetActive(true);
        }
        // Waits one frame so the hidden UI and the black background are applied before the
        // capture.
        yield return null;

        if (hasWritePermission)
        {
            //First we need to take a screenshot, then post it

            Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            // ReadPixels must run after the frame has finished rendering, so the coroutine waits
            // for the end of the frame before it reads the screen into the texture.
            yield return new WaitForEndOfFrame();
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

            string ShareMessage = LocalizeText.GetTextOnRow(ShareMessages[UnityEngine.Random.Range(0, ShareMessages.Length)]);
            if (NewCatShareEnabled)
            {
                if (newCatShare != null)
                {
                    if (newCatShare.CatName != null)
                    {
                        // A new-cat share replaces the random message with the new-cat text
                        // followed by the cat's displayed name.
                        ShareMessage = LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.sharing_NewCat) + " " + newCatShare.CatName.text;
                    }
                    else
                    {
                        Debug.Log("Could not find new cat share image");
                    }
                }
                else
                {
                    Debug.Log("Could not find new cat share");
                }
            }

            Debug.Log("ShareIntent");


            AndroidSocialGate.StartShareIntent("KleptoKats!!", ShareMessage, tex, "");
            // The texture is destroyed right after the share call, so the share call must finish
            // with the pixel data before it returns.
            Destroy(tex);
        }
        // The 50 coin reward depends only on the new-cat share having been open, even when no
        // screenshot was taken because permission was refused.
        if (NewCatShareEnabled)
        {
            ItemManager.instance.AddCoins(50);
            NewCatShare.SetActive(false);
        }
        if (!NewCatShareEnabled)
        {
            Cat.maincat.CameraUI.SetActive(true);
        }
        //Generating a flash effect
        Flash.color = Color.white;
        Flash.gameObject.SetActive(true);
        float TimeToExit = Time.timeSinceLevelLoad + 1;
        // Fades the flash by 0.05 alpha per fixed step, which takes 20 steps from full white. The
        // time check caps the fade at one second.
        while (Flash.color.a > 0)
        {
            Flash.color = new Color(1f, 1f, 1f, Flash.color.a - 0.05f);
            if (Time.timeSinceLevelLoad > TimeToExit)
            {
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        Flash.gameObject.SetActive(false);

        if (NewCatShareEnabled)
        {
            AnaliticsEvents.ShareNewCatEvent();
        }
        else
        {
            AnaliticsEvents.ShareEvent();
        }
        BlackBG.SetActive(false);
        GameUI.SetActive(true);

    }



    /// <summary>
    /// The back key closes one thing per press, checked in order. The question box blocks the key,
    /// then the new-cat share, the boutique and a running mini-game are closed. After those come
    /// the selector, the travel menu and the shop or settings. With nothing open, it asks whether
    /// to leave the app.
    /// </summary>
    public void BackButtonCall()
    {
        if (this.questionBox.gameObject.activeInHierarchy)
        {
            return;
        }
        if (newCatShare.isActiveAndEnabled)
        {
            newCatShare.gameObject.SetActive(false);
            return;
        }
        if (Boutique.activeInHierarchy)
        {
            Boutique.SetActive(false);
            return;
        }
        if (gamePopper.OnGame)
        {
            gamePopper.EndGame();
            return;
        }

        if (isOpen)
        {
            // EnableSelectorButtons toggles, so with isOpen true this call closes the selector.
            EnableSelectorButtons();
        }
        else
        if (Cat.maincat.TravelMenuUI.activeInHierarchy)
        {
            Cat.maincat.DisableTravelMenu();
        }
        else
        if (Settings.activeInHierarchy || Shop.activeInHierarchy)
        {
            ForceClose();
        }
        else
        {
            AndroidDialog diag = AndroidDialog.Create("KleptoCats", LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.LeavingAppText));
            diag.ActionComplete += onDialogClose;
        }
    }

    /// <summary>
    /// Quits only on YES. NO leaves the game running, and any other result is ignored.
    /// </summary>
    void onDialogClose(AndroidDialogResult result)
    {
        switch (result)
        {
            case AndroidDialogResult.YES:
                Debug.Log("Yes button pressed");
                Application.Quit();
                break;

            case AndroidDialogResult.NO:
                break;
        }
    }


    /// <summary>
    /// Advances every grid chunk together, so the chunks stay on the same page.
    /// </summary>
    public void NextPage()
    {
        for (int i = 0; i < InventoryDragManager.Length; i++)
        {
            InventoryDragManager[i].AddPage();
        }
    }

    public void PreviousPage()
    {
        for (int i = 0; i < InventoryDragManager.Length; i++)
        {
            InventoryDragManager[i].MinusPage();
        }
    }

    public void WatchAdOnAlbumEvent()
    {
        AnaliticsEvents.WatchAdOnAlbumEvent();
    }

    public void PurchaseCatOnAlbumEvent()
    {
        AnaliticsEvents.PurchaseCatOnAlbumEvent();
    }

    public void PurchaseIAPAlbum()
    {
        AnaliticsEvents.PurchaseIAPAlbum();
    }

    public void WatchAdOnBanner()
    {
        AnaliticsEvents.WatchAdOnBanner();
    }
    public void PurchaseCatOnBanner()
    {
        AnaliticsEvents.PurchaseCatOnBanner();
    }
    public void PurchaseIAPBanner()
    {
        AnaliticsEvents.PurchaseIAPBanner();
    }

    /// <summary>
    /// Saves the chosen language as its enum integer under FORCEDLANGUAGE, so the choice lasts
    /// beyond the current session. The Spanish setter works the same way.
    /// </summary>
    public void SetLenguageEnglish()
    {
        LocalizeText.CurrentLenguage = SystemLanguage.English;
        PlayerPrefs.SetInt("FORCEDLANGUAGE", (int)LocalizeText.CurrentLenguage);
    }


    public void SetLenguageSpanish()
    {
        LocalizeText.CurrentLenguage = SystemLanguage.Spanish;
        PlayerPrefs.SetInt("FORCEDLANGUAGE", (int)LocalizeText.CurrentLenguage);
    }
}
