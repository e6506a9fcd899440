/*
 * Drives one boutique slot for a wearable accessory. UpdateData fills the slot and sets its look
 * from its state: purchasable shows a price with a coin or gem icon, available shows the localized
 * "wear" text, and equipped shows "remove". OnTap acts on that state. A purchasable item opens a
 * confirmation box with the matching purchase method, but only if the player can afford it. An
 * equipped item has its slot cleared, and an available item is equipped. PlayerPrefs holds the
 * data: CatDressManager's slot key stores the equipped ID, and that key with the ID appended marks
 * the item as unlocked. After each change, CatDressManager and CatMosquino are told to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreItem : MonoBehaviour
{
    public Image ImageBackground;
    public Image StoreImage;
    public Image CurrencyIcon;

    public Text PriceLabel;
    public Text TextLabel;
    /// <summary>
    /// Serves both as the value stored under the slot key when equipped and as the suffix of the
    /// unlock key.
    /// </summary>
    public int ID;

    public int Price;

    public eCurrency currencyType;
    public eSlotDressType slotType;
    public eStoreItemState state;


    /// <summary>
    /// Purchasable leaves both labels as they are; the other two states hide the price and set the
    /// localized text.
    /// </summary>
    void UpdateText()
    {
       
        switch (state)
        {
            case eStoreItemState.purchasable:
                break;
            case eStoreItemState.avaiable:
                PriceLabel.enabled = false;
                TextLabel.text = LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.boutique_wear);
                break;
            case eStoreItemState.equipped:
                TextLabel.text = LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.boutique_remove);
                PriceLabel.enabled = false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Gives the slot name sent with analytics events; an unmatched slot returns an empty string.
    /// </summary>
    public string GetSlotString()
    {
        switch (slotType)
        {
            case eSlotDressType.hat:
               return "Hat";
            case eSlotDressType.glass:
                return "Glass";
            case eSlotDressType.dress:
                return "Dress";
            case eSlotDressType.tail:
                return "Tail";
        }

        return string.Empty;
    }


    public void UpdateData(Sprite iStoreImage, eCurrency icurrencyType, eSlotDressType DressType, eStoreItemState iItemState, string iName, int iID, int iPrice)
    {
        StoreImage.sprite = iStoreImage;
        currencyType = icurrencyType;
        slotType = DressType;
        state = iItemState;
        Price = iPrice;
        // Assigning name renames the GameObject this component is on.
        name = iName;
        ID = iID;

        switch (state)
        {
            case eStoreItemState.purchasable:

                ImageBackground.sprite = SpriteManager.instance.NormalSlot;
                CurrencyIcon.gameObject.SetActive(true);
                TextLabel.enabled = false;
                PriceLabel.enabled = true;
                // Only the purchasable state sets the currency sprite and price text.
                UpdateCurrencySprite();
                break;
            case eStoreItemState.avaiable:
               
                ImageBackground.sprite = SpriteManager.instance.AviableSlot;
                CurrencyIcon.gameObject.SetActive(false);
                PriceLabel.enabled = false;
                TextLabel.enabled = true;
                TextLabel.text = LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.boutique_wear);
                
                break;
            case eStoreItemState.equipped:
               
                ImageBackground.sprite = SpriteManager.instance.SelectedSlot;
                CurrencyIcon.gameObject.SetActive(false);
                PriceLabel.enabled = false;
                TextLabel.enabled = true;
                TextLabel.text = LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.boutique_remove);
                break;
        }
    }

    public void UpdateCurrencySprite()
    {
        switch (currencyType)
        {
            case eCurrency.coins:
                PriceLabel.text = Price.ToString();
                CurrencyIcon.sprite = SpriteManager.instance.CoinSprite;
                break;
            case eCurrency.gems:
                PriceLabel.text = Price.ToString();
                CurrencyIcon.sprite = SpriteManager.instance.GemSprite;
                break;
            // Money leaves the price label and icon unchanged.
            case eCurrency.money:
                break;
        }
    }

    public void OnTap()
    {
        SoundManager.instance.PlaySound("pop2");

        // Affordability is checked before the box opens; if the player is short, the tap only
        // plays the sound and refreshes the content.
        if(state == eStoreItemState.purchasable)
        {
            switch (currencyType)
            {
                case eCurrency.coins:
                    if(CanBuyWithCoins())
                    {
                        InventoryManager.instance.questionBox.EnableBox(LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.confirm_ItemPurchase), PurchaseWithCoins);
                     
                    }
                    break;
                case eCurrency.gems:
                    if (CanBuyWithGems())
                    {
                        InventoryManager.instance.questionBox.EnableBox(LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.confirm_ItemPurchase), PurchaseWithGems);
                    }
                    break;
                case eCurrency.money:
                    break;
            }
            // This refresh runs at once, before the player answers the confirmation box.
            CatMosquino.instance.UpdateContentData(slotType);
        }
        else if(state == eStoreItemState.equipped)
        { 
            CleanItemSlot();
            CatMosquino.instance.UpdateContentData(slotType);
        }
        else if(state == eStoreItemState.avaiable)
        {
           
            EquipItem();
            CatMosquino.instance.UpdateContentData(slotType);
        }
    }

    void CleanItemSlot()
    {
        switch (slotType)
        {
            case eSlotDressType.hat:
                // Deleting the slot key unequips it; the unlock flag stored under the key plus ID
                // is kept.
                PlayerPrefs.DeleteKey(CatDressManager.HatKey); 
                break;
            case eSlotDressType.glass:
                PlayerPrefs.DeleteKey(CatDressManager.GlassKey);
                break;
            case eSlotDressType.dress:
                PlayerPrefs.DeleteKey(CatDressManager.DressKey);
                break;
            case eSlotDressType.tail:
                PlayerPrefs.DeleteKey(CatDressManager.TailKey);
                break;
        }
        CatDressManager.instance.UpdateClothesIDs();
    }

    void EquipItem()
    {
        switch (slotType)
        {
            case eSlotDressType.hat:
                // Each slot stores a single ID, so equipping replaces whatever was worn in that
                // slot before.
                PlayerPrefs.SetInt(CatDressManager.HatKey, ID);
                break;
            case eSlotDressType.glass:
                PlayerPrefs.SetInt(CatDressManager.GlassKey, ID);
                break;
            case eSlotDressType.dress:
                PlayerPrefs.SetInt(CatDressManager.DressKey, ID);
                break;
            case eSlotDressType.tail:
                PlayerPrefs.SetInt(CatDressManager.TailKey, ID);
                break;
        }
        AnaliticsEvents.WearAccesory(ID, GetSlotString());
            // The refresh happens here so that purchases confirmed through the box also update the
            // boutique list.
            CatMosquino.instance.UpdateContentData(slotType);
        CatDressManager.instance.UpdateClothesIDs();
    }


    void UnlockItem()
    {
        switch (slotType)
        {
            case eSlotDressType.hat:
                // The unlock key is the slot key followed by the ID; for example, ID 12 gives
                // HatKey + "12", set to 1.
                PlayerPrefs.SetInt(CatDressManager.HatKey + ID, 1);
                break;
            case eSlotDressType.glass:
                PlayerPrefs.SetInt(CatDressManager.GlassKey + ID, 1);
                break;
            case eSlotDressType.dress:
                PlayerPrefs.SetInt(CatDressManager.DressKey + ID, 1);
                break;
            case eSlotDressType.tail:
                PlayerPrefs.SetInt(CatDressManager.TailKey + ID, 1);
                break;
        }
    }


    bool CanBuyWithCoins()
    {
        return ItemManager.instance.GetCoins() >= Price;
    }

    bool CanBuyWithGems()
    {
        return ItemManager.instance.GetGems() >= Price;
    }

    void PurchaseWithCoins()
    {
        // Balance is checked again because this runs later, from the confirmation box, after coins
        // may have changed.
        if (ItemManager.instance.GetCoins() >= Price)
        {
            // The order is deduct, unlock, equip, then report, so a bought item is worn right
            // away.
            ItemManager.instance.UseCoins(Price);
            UnlockItem();
            EquipItem();
            AnaliticsEvents.BuyAccesory(ID, GetSlotString());
        }
    }

    void PurchaseWithGems()
    {
        if (ItemManager.instance.GetGems() >= Price)
        {
            ItemManager.instance.UseAndSaveGems(Price);
            UnlockItem();
            EquipItem();
            AnaliticsEvents.BuyAccesory(ID, GetSlotString());
        }
    }
}
