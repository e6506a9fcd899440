using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Pairs a scene object with the trip count at which it becomes visible; the class is serializable
/// so it can be edited in the inspector.
/// </summary>
[System.Serializable]
public class CountTriggerPair
{
    public GameObject lObject;
    public int TriggerCount;
}

public class TutorialManager : MonoBehaviour
{

    public List<CountTriggerPair> CountTriggerPairs = new List<CountTriggerPair>();
    public GameObject BuyCatTutorial;
    public GameObject StopButton;
    public GameObject ConfirmButton;
    public GameObject RerrollCatSkins;
    public GameObject LastChance;
    public GameObject RoomTutorialUI;
    public GameObject WaitCatTutorial;
    public GameObject CatReturnedUI;
    public GameObject UnlockMoreCatsUI;
    public GameObject MoodTutorialWindow;
    public GameObject BoutiqueTutorialWindow;
    public GameObject LastDialogueUI;
    public GameObject GameUI;
    public SpriteRenderer Room;

    bool FirstTutorial = true;
    bool Continue = false;
    /// <summary>
    /// Counts how many rolls have started; the second roll shows LastChance, and locking after it
    /// skips the reroll choice.
    /// </summary>
    int rollLimit = 0;

    public void TryEnableBoutiqueTutorialWindow()
    {
        
        // The key is written before the delay so the window opens only once, and only when
        // TheftCount is at least 8.
        if (!PlayerPrefs.HasKey("BoutiqueTutorial"))
        {
            if(Cat.TheftCount > 7)
            {
                PlayerPrefs.SetInt("BoutiqueTutorial", 1);
                StartCoroutine(BoutiqueTutorialDelay());
            }   
        }
    }

    IEnumerator BoutiqueTutorialDelay()
    {
        yield return new WaitForSeconds(3f);
        // Grants 100 coins as the boutique window opens.
        ItemManager.instance.AddCoins(100);
        BoutiqueTutorialWindow.SetActive(true);
    }

    IEnumerator Start()
    {
        // Activating and then deactivating GameUI lets its components run their Awake and OnEnable
        // once while the UI stays hidden.
        GameUI.SetActive(true);
        GameUI.SetActive(false);

        // Only EndTutorial writes LastTutorialPath, so while the key is missing, the skin roll
        // starts with the room hidden at alpha 0.
        if (!PlayerPrefs.HasKey("LastTutorialPath"))
        {
            Room.color = new Color(1, 1, 1, 0);
            yield return new WaitForSeconds(0.5f);
            
            if (FirstTutorial)
            {

                Camera.main.GetComponent<CameraDrag>().locked = true;
                AnaliticsEvents.TutorrialEvent("Tutorial1");
                RollCatSkins();
                yield return null;
                Cat.maincat.locked = true;
            }
        }
        else
        {
            GameUI.SetActive(true);
            Room.color = new Color(1, 1, 1, 1);
        }
        // Waits for the main cat to exist before subscribing to its events.
        while (Cat.maincat == null)
        {
            yield return null;
        }
        Cat.maincat.CatTripsUpdate += UpdateCountTriggers;
        Cat.maincat.CatItemTaken += AddGemsAndTutorial;

        if (!PlayerPrefs.HasKey("BoutiqueTutorial"))
            Cat.maincat.CatItemTaken += TryEnableBoutiqueTutorialWindow;

        // Applies the saved theft count at once, so unlocked objects reappear after a restart.
        UpdateCountTriggers(Cat.TheftCount);
        while (ItemManager.instance == null)
        {
            yield return null;
        }
        
    }

    public void CloseGameObject(GameObject iObject)
    {
        iObject.SetActive(false);
    }

    public void UpdateCountTriggers(int TripCount)
    {
        // Objects whose count is below TripCount are shown, objects whose count equals it are
        // shown with one-time extras, and objects whose count is higher are hidden with their
        // first child. For example, at TripCount 5, pairs with counts 4, 5 and 6 end up shown,
        // shown with extras, and hidden.
        for (int Index = 0; Index < CountTriggerPairs.Count; Index++)
        {
            if(CountTriggerPairs[Index].TriggerCount < TripCount)
            {
                CountTriggerPairs[Index].lObject.SetActive(true);
            }
            else if(CountTriggerPairs[Index].TriggerCount == TripCount)
            {

                CountTriggerPairs[Index].lObject.SetActive(true);

                // These analytics events fire only when the trip count exactly equals 4 or 7, and
                // at most once each.
                if(CountTriggerPairs[Index].TriggerCount == 4)
                {
                    if(!PlayerPrefs.HasKey("MINITRIGGER"))
                    {
                        PlayerPrefs.SetInt("MINITRIGGER", 1);
                        AnaliticsEvents.TutorrialEvent("Tutorial8");
                    }
                }
                else if (CountTriggerPairs[Index].TriggerCount == 7)
                {
                    if (!PlayerPrefs.HasKey("BELLTRIGGER"))
                    {
                        PlayerPrefs.SetInt("BELLTRIGGER", 1);
                        AnaliticsEvents.TutorrialEvent("Tutorial11");
                    }
                }
              
                // The object's name is the PlayerPrefs key, so its first child is activated only
                // the first time, and names must be unique.
                if (!PlayerPrefs.HasKey(CountTriggerPairs[Index].lObject.name))
                {
                    PlayerPrefs.SetInt(CountTriggerPairs[Index].lObject.name, 1);
                    CountTriggerPairs[Index].lObject.transform.GetChild(0).gameObject.SetActive(true);
                }
            }
            else
            {
                CountTriggerPairs[Index].lObject.SetActive(false);
                CountTriggerPairs[Index].lObject.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    public void RollCatSkins()
    {
        // UnlockedSkins is reset when UnlockedItems is null or holds exactly one entry.
        if(ItemManager.instance.UnlockedItems == null || ItemManager.instance.UnlockedItems.Count == 1)
        {
             ItemManager.instance.UnlockedSkins = new HashSet<int>();
        }

        if(rollLimit > 0)
        {
            LastChance.SetActive(true);
        }
        rollLimit++;
        Continue = false;
        RerrollCatSkins.SetActive(false);
        ConfirmButton.SetActive(false);
        StopButton.SetActive(true);

        StartCoroutine(SwitchRandomCat());
    }

    IEnumerator SwitchRandomCat()
    {
        // Changes the skin every 0.05 s; the loop ends only when LockCatSkin calls
        // StopAllCoroutines.
        while (!Continue)
        {
            if(Cat.maincat != null)
            Cat.maincat.SetLockedRandomSkin();
                yield return new WaitForSeconds(0.05f);
        }
    }

    public void LockCatSkin()
    {
       
        SoundManager.instance.PlaySound("pop2");
        // After the first roll (rollLimit 1), the player may reroll or confirm; after the second
        // (rollLimit 2), the game continues directly.
        if (rollLimit < 2)
        {
            Continue = false;
            StopButton.SetActive(false);

            RerrollCatSkins.SetActive(true);
            ConfirmButton.SetActive(true);

            // StopAllCoroutines stops every coroutine on this component, not only the skin loop.
            StopAllCoroutines();

        }
        else
        {
            Continue = false;
            StopButton.SetActive(false);

            StopAllCoroutines();
            ContinueToGame();
            
        }
    }

    public void ContinueToGame()
    {
        AnaliticsEvents.TutorrialEvent("Tutorial2");
        LastChance.SetActive(false);
        RerrollCatSkins.SetActive(false);
        ConfirmButton.SetActive(false);
        Cat.maincat.UnlockCurrentSkin();
        SoundManager.instance.PlaySound("pop2");
        StartCoroutine(FadeToAppear(Room));
    }

    IEnumerator FadeToAppear(SpriteRenderer iRenderer)
    {
        yield return null;
        // Raises alpha by 0.05 every 0.05 s, taking about 20 steps (roughly one second) from 0. It
        // then unlocks the cat and subscribes to its send and return events.
        while(iRenderer.color.a < 1)
        {
            yield return new WaitForSeconds(0.05f);
            iRenderer.color = new Color(1, 1, 1, iRenderer.color.a + 0.05f);
        }
        RoomTutorialUI.SetActive(true);
        Cat.maincat.tutorialtravel = true;
        Cat.maincat.locked = false;
        Cat.maincat.CatReturnedEvent += CatReturnedTutorial;
        Cat.maincat.CatSendedEvent += CatSended;
        SoundManager.instance.PlaySound("pop2");
    }

    void CatSended()
    {
        AnaliticsEvents.TutorrialEvent("Tutorial3");
        RoomTutorialUI.SetActive(false);
        WaitCatTutorial.SetActive(true);
        // Unsubscribes so this step runs only on the first send.
        Cat.maincat.CatSendedEvent -= CatSended;
        StartCoroutine(RequestAfterDelay());

    }


   IEnumerator RequestAfterDelay()
    {
        yield return new WaitForSeconds(2);
        // Asks for iOS notification permission two seconds after the first send.
        ISN_Singleton<IOSNotificationController>.instance.RequestNotificationPermissions();
    }

    void CatReturnedTutorial()
    {
        AnaliticsEvents.TutorrialEvent("Tutorial4");
        Cat.maincat.tutorialtravel = false;
        Cat.maincat.CatReturnedEvent -= CatReturnedTutorial;
        // The next item the cat brings back opens the mood tutorial.
        Cat.maincat.CatItemTaken += MoodTutorial;
        WaitCatTutorial.SetActive(false);
        CatReturnedUI.SetActive(true);
        SoundManager.instance.PlaySound("long meow");
    }

    public void CatItemTaken()
    {
        AnaliticsEvents.TutorrialEvent("Tutorial6");
        MoodTutorialWindow.SetActive(false);
        UnlockMoreCatsUI.SetActive(true);
        GameUI.SetActive(true);
    }

    public void MoodTutorial()
    {
        AnaliticsEvents.TutorrialEvent("Tutorial5");
        Cat.maincat.CatItemTaken -= MoodTutorial;
        Cat.maincat.locked = true;
        GameUI.SetActive(true);
        CatReturnedUI.SetActive(false);
        MoodTutorialWindow.SetActive(true);
        AnaliticsEvents.TutorrialEvent("Tutorial_Mood");
    }

    public void EndDialogue()
    {
        UnlockMoreCatsUI.SetActive(false);
        MoodTutorialWindow.SetActive(false);
        AnaliticsEvents.TutorrialEvent("Tutorial7");
        LastDialogueUI.SetActive(true);
        Cat.maincat.SaveCurrentSkin();
        SoundManager.instance.PlaySound("pop2");
    }

    public void AddGemsAndTutorial()
    {

        // A one-time check: the first time gems reach 4 or more, BuyCatTutorial is shown.
        if (!PlayerPrefs.HasKey("dogestolemytreasure"))
        {
            if (ItemManager.instance.GetGems() >= 4)
            {
                PlayerPrefs.SetInt("dogestolemytreasure", 1);
                BuyCatTutorial.SetActive(true);
            }
        }
    }


    public void EndTutorial()
    {
        Camera.main.GetComponent<CameraDrag>().locked = false;
       
        LastDialogueUI.SetActive(false);
        Cat.maincat.tutorialtravel = false;
        Cat.maincat.locked = false;
        PlayerPrefs.SetInt("TutorialPassed", 1);
        // Writing LastTutorialPath makes Start skip the tutorial on later launches.
        PlayerPrefs.SetString("LastTutorialPath", Application.persistentDataPath);
        Cat.maincat.SaveCurrentColorSkin();
        // Adds 3 gems only when the player has fewer than 4; for example, 2 becomes 5.
        if (ItemManager.instance.GetGems() < 4)
        {
            ItemManager.instance.AddAndSaveGems(3);
        }
        SoundManager.instance.PlaySound("pop2");

    }


}
