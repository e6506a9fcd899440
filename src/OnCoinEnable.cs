/*
 * Enables a cat-return button when the player holds at least 100 coins or still has the free first
 * use, which is tracked by a FREEBELL key. Start waits for ItemManager, then subscribes to coin
 * changes, and OnEnable rechecks whenever the button appears.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class OnCoinEnable : MonoBehaviour {
    public Button mButton;
    public Animator mAnimator;
    public Text PriceLabel;
    bool firstEnable = true;

    IEnumerator Start() {
        mButton.interactable = false;
        while(ItemManager.instance == null) { yield return null; }
        mAnimator = GetComponent<Animator>();
        ItemManager.instance.CoinsChanged += UpdateButtonStatus;
        UpdateButtonStatus(ItemManager.instance.GetCoins());
        
    }

    void OnEnable() {
        if(ItemManager.instance != null) {
            UpdateButtonStatus(ItemManager.instance.GetCoins());
        }

        firstEnable = false;
    }

    void UpdateButtonStatus(int iCoins) {
        if(mAnimator != null) {
            mAnimator.ResetTrigger("Animate");
        }

        // With no FREEBELL key the first use is still free, so the button works even below 100
        // coins.
        if(iCoins >= 100 || !PlayerPrefs.HasKey("FREEBELL")) {
            mButton.interactable = true;
            if(PriceLabel != null) {
                PriceLabel.color = new Color(1, 1, 1, 1);
            }
        }
        else {
            mButton.interactable = false;
            if(PriceLabel != null) {
                PriceLabel.color = new Color(1, 1, 1, 0.5f);
            }
        }
    }

    public void BuyCatReturn() {
        if(ItemManager.instance != null) {
            mButton.interactable = false;
            // The first purchase only records the key; later ones cost 100 coins.
            if(PlayerPrefs.HasKey("FREEBELL")) {
                ItemManager.instance.UseCoins(100);
            }
            else {
                PlayerPrefs.SetInt("FREEBELL", 1);
            }

            StartCoroutine(CallCatWDelay());
        }
    }

    IEnumerator CallCatWDelay() {
        if(mAnimator != null) {
            mAnimator.SetTrigger("Animate");
        }
        // Gives the triggered animation 0.55 seconds before the cat is forced back.
        yield return new WaitForSeconds(0.55f);
        AnaliticsEvents.BuyBellEvent();
        Cat.maincat.ForceCatReturn();
    }
}
