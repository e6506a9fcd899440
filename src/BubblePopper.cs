/*
 * Runs one pooled bubble that grows in, waits, and pops itself unless it is tapped first. Enable
 * resets the animator triggers, the tap state and hit testing, then restarts the grow coroutine. A
 * tap and a self-pop both end by handing the bubble back through
 * GamePoppeer.instance.ReturnPopper. The GameEnded subscription made in Awake lets the game stop
 * every live bubble at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BubblePopper : MonoBehaviour
{
    public eRewardType rewardType;
    public Image RewardSprite;
    public RectTransform rectTransform;

    public int TimeValue;
    public bool Tapped;

    private Animator mAnimator;

    void Awake()
    {
        mAnimator = GetComponent<Animator>();
        rectTransform = GetComponent<RectTransform>();

        GamePoppeer.instance.GameEnded += ForceDisable;
    }

    public void Enable()
    {
        if(mAnimator == null)
        {
            mAnimator = GetComponent<Animator>();
        }

        //Restart
        StopAllCoroutines();
        mAnimator.ResetTrigger("Pop");
        mAnimator.ResetTrigger("SelfPop");
        // Clearing Tapped and turning raycasts back on lets a reused bubble take a new tap.
        Tapped = false;
        GetComponent<Image>().raycastTarget = true;
        gameObject.SetActive(true);
        // The reward enum value is the index into the PopReward sprite array.
        RewardSprite.sprite = SpriteManager.instance.PopReward[(int)rewardType];

        StartCoroutine(ScaleOverTime());
    }

    IEnumerator ScaleOverTime()
    {
        //Scale up
        while(transform.localScale.x < 1.4)
        {
            // Each fixed step adds 10%: from scale 1.0 it goes 1.1, 1.21, 1.331, 1.464 and stops,
            // then shrinking gives 1.318 and 1.186, ending just under 1.3.
            transform.localScale *= 1.1f;
            yield return new WaitForFixedUpdate();
        }

        //Scale back
        while (transform.localScale.x > 1.3)
        {
            transform.localScale *= 0.9f;
            yield return new WaitForFixedUpdate();
        }

        //Hold
        yield return new WaitForSeconds(1.5f);

        //Play self pop animation
        GetComponent<Image>().raycastTarget = false;
        // Raycasts are turned off first so a tap cannot award anything while the self-pop plays.
        mAnimator.SetTrigger("SelfPop");
        yield return new WaitForFixedUpdate();

        //Release self
        GamePoppeer.instance.ReturnPopper(this);
    }

    public void Tap()
    {
        if(!Tapped)
        {
            // Set before anything else so repeated taps during the pop animation count only once.
            Tapped = true;
            SoundManager.instance.PlaySound("pop2");

            // Only a bubble with a visible scale gives a reward; the pop animation and pool return
            // happen either way.
            if (transform.localScale.x > 0f)
            {
                // Handle special rewards (coins) vs. normal POP!
                if (rewardType == eRewardType.coin)
                {
                    SoundManager.instance.PlaySound("Coin get");
                    // Coin bubbles give 2 coins and do not add to the pop count.
                    ItemManager.instance.AddCoins(2);
                    GetComponent<Image>().raycastTarget = false;
                }
                else
                {
                    GamePoppeer.PopCount++;
                    GamePoppeer.instance.UpdatePopText();
                }
            }

            StartCoroutine(EndPop());
        }
    }

    IEnumerator EndPop()
    {
        //Play pop animation
        mAnimator.SetTrigger("Pop");

        //hold & then
        yield return new WaitForSeconds(.8f);
        
        //Return to Pool
        GamePoppeer.instance.ReturnPopper(this);
    }

    // Stop this bubble and send it back to the pool
    public void ForceDisable()
    {
        StopAllCoroutines();

        GamePoppeer.instance.GameEnded -= ForceDisable;
        // A bubble already back in the pool is not pushed again.
        if (gameObject.activeSelf)
            GamePoppeer.instance.ReturnPopper(this);
        gameObject.SetActive(false);
    }
}
