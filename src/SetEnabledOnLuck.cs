/*
 * Keeps a luck button's label and interactivity in step with the player's luck percentage. It
 * refreshes on enable from ItemManager's fixed luck, and whenever InventoryManager raises its luck
 * event, for as long as the object exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetEnabledOnLuck : MonoBehaviour 
{
    private Button mButton;
    public Text LuckText;

    void Awake()
    {
        InventoryManager.UpdateLuckEvent += UpdateLuckData;
    }

    void OnDestroy()
    {
        InventoryManager.UpdateLuckEvent -= UpdateLuckData;
    }

    void OnEnable()
    {
        if(mButton == null)
        {
            mButton = GetComponent<Button>();
        }

        int LuckP = Mathf.RoundToInt(ItemManager.instance.GetFixedLuck() * 100f);

        UpdateLuckData(LuckP);
    }

    /// <summary>
    /// At 100 or more the label shows a sure yes, from 2 to 99 it shows the percentage, and at 1 or
    /// less it blanks the label and disables the button. Example: luck 0.375 rounds to 38, giving
    /// "Use 38% Luck".
    /// </summary>
    private void UpdateLuckData(int LuckP)
    {
        if (LuckP >= 100)
        {
            LuckText.text = "100% YES";
            mButton.interactable = true;
        }
        else if (LuckP > 1)
        {
            LuckText.text = "Use " + LuckP + "% Luck";
            mButton.interactable = true;
        }
        else
        {
            LuckText.text = string.Empty;
            mButton.interactable = false;
        }
    }
}
