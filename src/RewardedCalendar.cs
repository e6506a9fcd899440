/*
 * Runs a daily login reward calendar whose progress lives in PlayerPrefs: ChainDay holds the
 * streak position and LastRewardLogin holds the midnight of the last counted day.
 * SetCurrentChainDay runs on enable and whenever the app resumes. It compares that midnight with
 * now and then does nothing, advances the streak or resets it. Advancing locks the calendar
 * through CheckLocked and CanExit and starts PlayCalendarNewDayAnimation, which grants the day's
 * coin or gem reward, animates the stamp and then unlocks. Days up to 16 use GridOne and later
 * days use GridTwo, while ShowCalendar only redraws stamps and grants nothing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RewardedCalendar : MonoBehaviour
{
    /// <summary>
    /// After an early return in SetCurrentChainDay this holds the whole days elapsed rather than
    /// the streak position, for example 0 when today was already counted.
    /// </summary>
    public static int CurrentChainDay = 0;
    DateTime _lastDateTime = DateTime.MinValue;
    /// <summary>
    /// When LastRewardLogin exists, both branches parse it again on every get, so the saved string
    /// always wins over the cached field. Without the key the getter returns the cached field,
    /// which is MinValue until the first-run path fills it.
    /// </summary>
    DateTime lastDateTime
    {
        get
        {
            if (_lastDateTime == DateTime.MinValue && PlayerPrefs.HasKey("LastRewardLogin"))
            {
                _lastDateTime = CatDataManager.ParseSavedDate(PlayerPrefs.GetString("LastRewardLogin"));
            }
            else if (PlayerPrefs.HasKey("LastRewardLogin"))
            {
                _lastDateTime = CatDataManager.ParseSavedDate(PlayerPrefs.GetString("LastRewardLogin"));
            }
            return _lastDateTime;
        }
        set
        {
            _lastDateTime= value;
        }
    }

    public GameObject DailyRewardNode;
    public GameObject GridOne;
    public GameObject GridTwo;
    public GameObject Border;
    GridObject[] gridObjects;
    /// <summary>
    /// Gates ExitCalendar and is false while the new-day animation runs.
    /// </summary>
    bool CanExit = false;
    /// <summary>
    /// True while the animation runs. It blocks Escape and makes SetCurrentChainDay do nothing, so
    /// resuming mid-animation cannot advance the streak a second time.
    /// </summary>
    bool CheckLocked = false;

    public void ShowCalendar()
    {
        DailyRewardNode.SetActive(true);
        
        // Without a saved ChainDay the node opens, but no grid is switched and no stamps change.
        if(PlayerPrefs.HasKey("ChainDay"))
        {
            var SavedChainDay =PlayerPrefs.GetInt("ChainDay");
            // Example: ChainDay 5 stamps cells 0 to 4 of GridOne and clears the rest.
            if (SavedChainDay <= 16)
            {
                CanExit = true;
                GridOne.SetActive(true);
                GridTwo.SetActive(false);
                gridObjects = GridOne.GetComponentsInChildren<GridObject>();
                for (var i = 0; i < gridObjects.Length; i++)
                {
                    if (i <= SavedChainDay-1)
                    gridObjects[i].StampImage.enabled = true;
                    else
                        gridObjects[i].StampImage.enabled = false;
                }
            }
            else
            {
                CanExit = true;
                GridTwo.SetActive(true);
                GridOne.SetActive(false);
                gridObjects = GridTwo.GetComponentsInChildren<GridObject>();
                for (var i = 0; i < gridObjects.Length; i++)
                {
                    // Example: ChainDay 20 stamps cells 0 to 4 of GridTwo, and day 17 stamps cells
                    // 0 and 1, which matches the index the animation gives day 17.
                    if (i <= SavedChainDay-16)
                        gridObjects[i].StampImage.enabled = true;
                    else
                        gridObjects[i].StampImage.enabled = false;
                }
            }
            
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Resuming re-checks the date, so coming back to the app on a later day counts that day
        // without re-enabling this component.
        if(!pauseStatus)
        {
            SetCurrentChainDay();
        }
    }

    void Update()
    {
        // Escape closes the calendar only while it is visible and no animation holds the lock.
        if ( DailyRewardNode.activeInHierarchy && Input.GetKeyUp( KeyCode.Escape ) && CheckLocked == false )
        {
            DailyRewardNode.SetActive( false );
        }
    }

    void OnEnable()
    {
        SetCurrentChainDay();
    }

    public void ExitCalendar()
    {
        if(CanExit)
        {
            DailyRewardNode.SetActive(false);
            SoundManager.instance.PlaySound("tap2");
        }
        
    }
    /// <summary>
    /// The order matters. First run is handled first, then the already-counted-today return, and
    /// only then a streak advance or reset, each of which saves today's midnight.
    /// </summary>
    void SetCurrentChainDay()
    {
        if(CheckLocked == false)
        {
            // First run: the streak starts at 0 and today is recorded, so no reward is given until
            // the next day.
            if (lastDateTime == DateTime.MinValue)
            {
                PlayerPrefs.SetInt("ChainDay", 0);
                CurrentChainDay = 0;
                // Midnight of today is saved in the invariant round-trip format, so the same-day
                // comparison below matches it exactly.
                PlayerPrefs.SetString("LastRewardLogin", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0).ToString("o", CultureInfo.InvariantCulture));
                // The cache is filled from the parsed saved string, so the getter and the cache
                // hold the same value.
                _lastDateTime = CatDataManager.ParseSavedDate(PlayerPrefs.GetString("LastRewardLogin"));
                GridOne.SetActive(true);
                return;
            }
            var timeSpan = DateTime.Now - lastDateTime;
            // Example: a saved midnight from yesterday with now at 10:30 gives 1 day 10.5 hours,
            // so Days is 1.
            CurrentChainDay = timeSpan.Days;
            // Today's midnight is already saved, so today was counted and nothing changes.
            if (lastDateTime == new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0))
            {
                
                return;
            }

            if (CurrentChainDay < 2 && lastDateTime != DateTime.MinValue)
            {
                // Exactly one whole day has passed, so the streak advances.
                if (CurrentChainDay == 1)
                {
                    CheckLocked = true;
                    CanExit = false;
                    // Today is saved before the animation starts, so any later call today hits the
                    // same-midnight return.
                    PlayerPrefs.SetString("LastRewardLogin", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0).ToString("o", CultureInfo.InvariantCulture));
                    CurrentChainDay = PlayerPrefs.GetInt("ChainDay") + 1;
                    // Example: ChainDay 29 plus 1 gives 30, which wraps to 1, so the stored streak
                    // cycles through 1 to 29.
                    if (CurrentChainDay >= 30)
                    {
                        CurrentChainDay = 1;
                    }
                    PlayerPrefs.SetInt("ChainDay", CurrentChainDay);
                    // The animation reads the static CurrentChainDay set just above.
                    StartCoroutine(PlayCalendarNewDayAnimation());
                }
                else
                {
                    // This is reached when the saved midnight lies after now, for example when the
                    // device clock was set back, which gives 0 or negative whole days. Nothing is
                    // saved.
                    return;
                }
            }
            else
            {
                // A day was missed: the chain starts again from today.
                PlayerPrefs.SetInt("ChainDay", 0);
                // Today is saved with a streak of 0, so tomorrow's check sees one day and advances
                // the streak to 1.
                PlayerPrefs.SetString("LastRewardLogin", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0).ToString("o", CultureInfo.InvariantCulture));
                return;
            }
        }
        
    }

    IEnumerator PlayCalendarNewDayAnimation()
    {
        // The short delay lets the scene settle before the calendar pops open.
        yield return new WaitForSeconds(.5f);
        DailyRewardNode.SetActive(true);
        // Both grids are hidden first so only the one matching the day ends up visible.
        GridOne.SetActive(false);
        GridTwo.SetActive(false);
        if (CurrentChainDay <= 16)
        {
            GridOne.SetActive(true);
            // Analytics receives the streak day before any reward is granted.
            AnaliticsEvents.CallDailyReward(CurrentChainDay);
            gridObjects = GridOne.GetComponentsInChildren<GridObject>();
            // All stamps are cleared first and then redrawn, so stamps left over from earlier
            // display do not remain.
            for (var j = 0;j < gridObjects.Length; j++)
            {
                gridObjects[j].StampImage.enabled = false;
            }
            // Earlier cells are stamped at once and later cells stay empty. The loop only waits at
            // the new day's cell.
            for (var i = 0; i < gridObjects.Length; i++)
            {

                // Example: day 5 animates cell index 4.
                if(i == CurrentChainDay-1)
                {
                    Border.SetActive(true);
                    // The border is moved onto the new cell and centred on it.
                    Border.transform.SetParent(gridObjects[i].transform);
                    Border.transform.localPosition = Vector3.zero;

                    yield return new WaitForSeconds(1);
                    // Integer Random.Range excludes its upper bound, so the tilt is -90 to 89
                    // degrees.
                    gridObjects[i].StampImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, Random.Range(-90, 90));

                    // Reward types other than coin and gem grant nothing but still play the sound
                    // and animation.
                    if (gridObjects[i].rewardType == eRewardType.coin)
                    {
                        ItemManager.instance.AddCoins(gridObjects[i].RewardAmmount);
                    }
                    else if (gridObjects[i].rewardType == eRewardType.gem)
                    {
                        ItemManager.instance.AddAndSaveGems(gridObjects[i].RewardAmmount);
                    }
                    SoundManager.instance.PlaySound("Coin get");
                    // A copy of the reward image is used as a burst effect, leaving the cell's own
                    // image in place.
                    var tempParticle = Instantiate(gridObjects[i].RewardImage.gameObject, gridObjects[i].RewardImage.transform.position, gridObjects[i].RewardImage.transform.rotation);
                    var tempRend = tempParticle.GetComponent<Image>();
                    tempRend.transform.SetParent(gridObjects[i].RewardImage.transform.parent);
                    tempRend.transform.localScale = new Vector3(1, 1, 1);
                    tempRend.transform.parent = DailyRewardNode.transform;
                    tempRend.color = new Color(1,1,1,1);
                    // Example: starting at 1 and growing 0.3 per fixed step, x reaches 5.2 after
                    // 14 steps, while alpha drops 0.1 per step.
                    while (tempRend.transform.localScale.x < 5)
                    {
                        tempRend.transform.localScale = new Vector3(tempRend.transform.localScale.x + .3f,
                            tempRend.transform.localScale.x + .3f, tempRend.transform.localScale.x + .2f);
                        if (tempRend.color.a > 0)
                            tempRend.color = new Color(1, 1, 1, tempRend.color.a - .1f);
                        yield return new WaitForFixedUpdate();
                    }
                    // Alpha is forced to 0 in case the float steps left a small positive value.
                    tempRend.color = new Color(1, 1, 1, 0);
                    yield return new WaitForSeconds(1);
                    tempRend = gridObjects[i].StampImage;
                    gridObjects[i].StampImage.enabled = true;
                    // The stamp starts five times larger and invisible, then drops in.
                    tempRend.transform.localScale = new Vector3(5, 5, 5);
                    tempRend.transform.parent = DailyRewardNode.transform;
                    tempRend.color = new Color(1, 1, 1, 0);
                    // Example: from 5 in steps of 0.5, x passes 1.5 and lands on 1.0 after 8
                    // steps, so the next line snaps it to 1.3.
                    while (tempRend.transform.localScale.x > 1.3f)
                    {
                        tempRend.transform.localScale = new Vector3(tempRend.transform.localScale.x - .5f,
                            tempRend.transform.localScale.x - .5f, tempRend.transform.localScale.x - .5f);
                        if (tempRend.color.a < 1)
                            tempRend.color = new Color(1, 1, 1, tempRend.color.a + .1f);
                        yield return new WaitForFixedUpdate();
                    }
                    tempRend.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                    var scaleTemp = DailyRewardNode.GetComponent<ScaleOnEnable>();
                    // The pulse starts 0.1 below the original scale and grows back to the original
                    // scale.
                    scaleTemp.MaxScale = scaleTemp.OriginalScale;
                    scaleTemp.MinScale = scaleTemp.OriginalScale - .1f;
                    scaleTemp.RunScaleAnimation();
                    SoundManager.instance.PlaySound("Poof");
                    // This second call stops the pulse started just above and starts it over.
                    DailyRewardNode.GetComponent<ScaleOnEnable>().RunScaleAnimation();

                }
                else if(i < CurrentChainDay-1)
                {
                    gridObjects[i].StampImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, Random.Range(-90, 90));
                    gridObjects[i].StampImage.enabled = true;
                }
                   
            }
        }
        else
        {
            // Same flow as GridOne with different step sizes, but the index is CurrentChainDay
            // minus 16.
            AnaliticsEvents.CallDailyReward(CurrentChainDay);
            GridTwo.SetActive(true);
            gridObjects = GridTwo.GetComponentsInChildren<GridObject>();
            for (var j = 0; j < gridObjects.Length; j++)
            {
                gridObjects[j].StampImage.enabled = false;
            }
            Debug.Log(CurrentChainDay - 16);
            for (var i = 0; i < gridObjects.Length; i++)
            {
                // Example: day 17 animates cell index 1.
                if(i == CurrentChainDay - 16)
                {
                    Border.SetActive(true);
                    Border.transform.SetParent(gridObjects[i].transform);
                    Border.transform.localPosition = Vector3.zero;
                    yield return new WaitForSeconds(1);
                    gridObjects[i].StampImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, Random.Range(-90, 90));

                    if (gridObjects[i].rewardType == eRewardType.coin)
                    {
                        ItemManager.instance.AddCoins(gridObjects[i].RewardAmmount);
                    }
                    else if (gridObjects[i].rewardType == eRewardType.gem)
                    {
                        ItemManager.instance.AddAndSaveGems(gridObjects[i].RewardAmmount);
                    }
                    SoundManager.instance.PlaySound("Coin get");
                    var tempParticle = Instantiate(gridObjects[i].RewardImage.gameObject, gridObjects[i].RewardImage.transform.position, gridObjects[i].RewardImage.transform.rotation);
                    var tempRend = tempParticle.GetComponent<Image>();
                    tempRend.transform.SetParent(gridObjects[i].RewardImage.transform.parent);
                    tempRend.transform.localScale = new Vector3(1, 1, 1);
                    tempRend.transform.parent = DailyRewardNode.transform;
                    tempRend.color = new Color(1, 1, 1, 1);
                    // Example: growing 0.5 per step from 1, x reaches 5 after 8 steps.
                    while (tempRend.transform.localScale.x < 5)
                    {
                        tempRend.transform.localScale = new Vector3(tempRend.transform.localScale.x + .5f,
                            tempRend.transform.localScale.x + .5f, tempRend.transform.localScale.x + .5f);
                        if (tempRend.color.a > 0)
                            tempRend.color = new Color(1, 1, 1, tempRend.color.a - .1f);
                        yield return new WaitForFixedUpdate();
                    }
                    tempRend.color = new Color(1, 1, 1, 0);
                    yield return new WaitForSeconds(1);
                    tempRend = gridObjects[i].StampImage;
                    gridObjects[i].StampImage.enabled = true;
                    
                    tempRend.transform.localScale = new Vector3(5, 5, 5);
                    tempRend.transform.parent = DailyRewardNode.transform;
                    tempRend.color = new Color(1, 1, 1, 0);
                    // Example: shrinking 0.3 per step from 5, x ends at 1.1 after 13 steps, and
                    // the snap below sets it to 1.3.
                    while (tempRend.transform.localScale.x > 1.3f)
                    {
                        tempRend.transform.localScale = new Vector3(tempRend.transform.localScale.x - .3f,
                            tempRend.transform.localScale.x - .3f, tempRend.transform.localScale.x - .2f);
                        if (tempRend.color.a < 1)
                            tempRend.color = new Color(1, 1, 1, tempRend.color.a + .1f);
                        yield return new WaitForFixedUpdate();
                    }
                    tempRend.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                    var scaleTemp = DailyRewardNode.GetComponent<ScaleOnEnable>();
                    scaleTemp.MaxScale = scaleTemp.OriginalScale;
                    scaleTemp.MinScale = scaleTemp.OriginalScale - .1f;
                    scaleTemp.RunScaleAnimation();
                    SoundManager.instance.PlaySound("Poof");
                }
                else if(i < CurrentChainDay - 16)
                {
                    gridObjects[i].StampImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, Random.Range(-90, 90));
                    gridObjects[i].StampImage.enabled = true;
                }
                
            }
        }
        // Unlocking here re-enables Escape, ExitCalendar and later date checks.
        CheckLocked = false;
        CanExit = true;
    }
}
