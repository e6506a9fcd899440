/*
 * Builds the cat clothing shop as four fixed tab panels (hats, glasses, dresses, tails), one
 * StoreItem slot per DressPair, and refreshes the slots' states later. Start waits until
 * CatDressManager.instance exists, fills each content panel from that manager's item lists and
 * then hides the shop. Each slot's state comes from PlayerPrefs: the per-type key holds the
 * equipped ID, and the per-type key with the item ID appended marks an owned item. DressPair holds
 * the data for one clothing item and loads its worn sprite lazily.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CatChanel : MonoBehaviour {
	public StoreItem slotPrefab;
	public RectTransform HatContent;
	public RectTransform GlassContent;
	public RectTransform DressContent;
	public RectTransform TailContent;
	public GameObject HatNode;
	public GameObject GlassNode;
	public GameObject DressNode;
	public GameObject TailNode;

	public static CatChanel instance;

	/// <summary>
	/// Hides all four tab panels; EnableNode calls it so only one panel shows at a time.
	/// </summary>
	public void DisableAllNodes() {
		HatNode.SetActive(false);
		GlassNode.SetActive(false);
		DressNode.SetActive(false);
		TailNode.SetActive(false);
	}
	/// <summary>
	/// Does nothing when the panel is already visible, so tapping the open tab plays no sound.
	/// </summary>
	public void EnableNode(GameObject node) {
		if(!node.activeInHierarchy){
			DisableAllNodes();
			if(SoundManager.instance != null)
				SoundManager.instance.PlaySound("pop2");
			node.SetActive(true);
		}
	}
	/// <summary>
	/// Runs as a coroutine that waits one frame at a time, because the item lists and the static
	/// key helpers need CatDressManager to have set its instance first.
	/// </summary>
	IEnumerator Start () {
		while(CatDressManager.instance == null){
			yield return null;
		}
		// Publishes the instance only after the wait, so other code sees it only once the panels
		// can be built.
		instance = this;
		CreateShopItemsAtContent(ref CatDressManager.instance.HatItems, HatContent, eSlotDressType.hat);
		CreateShopItemsAtContent(ref CatDressManager.instance.GlassItems, GlassContent, eSlotDressType.glass);
		CreateShopItemsAtContent(ref CatDressManager.instance.DressItems, DressContent, eSlotDressType.dress);
		CreateShopItemsAtContent(ref CatDressManager.instance.TailItems, TailContent, eSlotDressType.tail);
		// Hides the shop once built; OnEnable then decides which tab shows on each later opening.
		this.gameObject.SetActive(false);
	}
	/// <summary>
	/// Falls back to the hat tab when no tab is visible, as on the first opening.
	/// </summary>
	void OnEnable() {
		if(!HatNode.activeInHierarchy && !GlassNode.activeInHierarchy && !DressNode.activeInHierarchy && !TailNode.activeInHierarchy)
			HatNode.SetActive(true);
	}

	/// <summary>
	/// Instantiates one slot per item, in list order, so the child index matches the list index
	/// that UpdateContentData relies on later.
	/// </summary>
	void CreateShopItemsAtContent(ref List<DressPair> dressData, RectTransform content, eSlotDressType dressType) {
		for (int i = 0; i < dressData.Count; i++) {
			StoreItem storeItem = GameObject.Instantiate<StoreItem>(slotPrefab);
			storeItem.transform.SetParent(content, false);
			eStoreItemState rState = eStoreItemState.locked;
			// Chooses one of three states: equipped when the type key stores this ID (e.g.
			// wereable_cat_hat = 2 marks hat 2), otherwise avaiable when wereable_cat_hat3 equals
			// 1 for hat 3, otherwise purchasable.
			if(PlayerPrefs.HasKey(CatDressManager.GetKeyByDressType(dressType)) && PlayerPrefs.GetInt(CatDressManager.GetKeyByDressType(dressType)) == dressData[i].ID){
				rState = eStoreItemState.equipped;
			}else if(PlayerPrefs.GetInt(CatDressManager.GetKeyByDressType(dressType) + dressData[i].ID.ToString()) == 1){
				rState = eStoreItemState.avaiable;
			}else{
				rState = eStoreItemState.purchasable;
			}
			storeItem.UpdateData(dressData[i].ShopSprite, dressData[i].currencyType, dressType, rState, dressData[i].Name, dressData[i].ID, dressData[i].Price);
		}
		// Nine slots fit without growing the panel; each extra three slots add a 90-unit row, with
		// integer division (e.g. 15 children: (15 - 9) / 3 = 2 rows, height 40 + 180 = 220).
		if(content.childCount > 9){
			int rows = Mathf.FloorToInt((content.childCount - 9) / 3);
			Debug.Log(content.name + "+: " + rows + " , " + (40 + (90 * rows)));
			content.anchoredPosition = Vector2.zero;
			content.sizeDelta = new Vector2(content.sizeDelta.x, (40 + (90 * rows)));
		}
	}

	public void UpdateContentData(eSlotDressType iSlotType) {
		switch (iSlotType) {
		case eSlotDressType.hat:
			UpdateContentData(ref CatDressManager.instance.HatItems, HatContent, eSlotDressType.hat);
			break;
		case eSlotDressType.glass:
			UpdateContentData(ref CatDressManager.instance.GlassItems, GlassContent, eSlotDressType.glass);
			break;
		case eSlotDressType.dress:
			UpdateContentData(ref CatDressManager.instance.DressItems, DressContent, eSlotDressType.dress);
			break;
		case eSlotDressType.tail:
			UpdateContentData(ref CatDressManager.instance.TailItems, TailContent, eSlotDressType.tail);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Reuses the existing slots by index instead of creating new ones, so the panel must already
	/// hold at least dressData.Count StoreItems in list order; GetComponentsInChildren with no
	/// argument returns only active ones.
	/// </summary>
	public void UpdateContentData(ref List<DressPair> dressData, RectTransform content, eSlotDressType dressType) {

		StoreItem[] _items = content.GetComponentsInChildren<StoreItem>();

		for (int i = 0; i < dressData.Count; i++) {
			StoreItem storeItem = _items[i];
			storeItem.transform.SetParent(content);
			eStoreItemState rState = eStoreItemState.locked;
			if(PlayerPrefs.HasKey(CatDressManager.GetKeyByDressType(dressType)) && PlayerPrefs.GetInt(CatDressManager.GetKeyByDressType(dressType)) == dressData[i].ID)
				rState = eStoreItemState.equipped;
			else if(PlayerPrefs.GetInt(CatDressManager.GetKeyByDressType(dressType) + dressData[i].ID.ToString()) == 1)
				rState = eStoreItemState.avaiable;
			else {
				rState = eStoreItemState.purchasable;
			}
			storeItem.UpdateData(dressData[i].ShopSprite, dressData[i].currencyType, dressType, rState, dressData[i].Name, dressData[i].ID, dressData[i].Price);
		}
	}
}


[System.Serializable]
public class DressPair {
	public string Name;
	public string spritename;
	public Sprite ShopSprite;
	public eCurrency currencyType;
	public eSlotDressType dressType;
	public int Price = 1;
	public int ID;
	private Sprite _itemSprite;
	/// <summary>
	/// Loads the sprite from the Resources folder matching dressType and caches it; a failed load
	/// leaves the cache null, so the next read tries again.
	/// </summary>
	public Sprite itemSprite {
		get {
			if(_itemSprite == null){
				switch (dressType) {
				case eSlotDressType.hat:
					_itemSprite = Resources.Load<Sprite>("Sprites/CatAssets/Hat/" + spritename);
					break;
				case eSlotDressType.glass:
					_itemSprite = Resources.Load<Sprite>("Sprites/CatAssets/Glasses/" + spritename);
					break;
				case eSlotDressType.dress:
					_itemSprite = Resources.Load<Sprite>("Sprites/CatAssets/Dress/" + spritename);
					break;
				case eSlotDressType.tail:
					_itemSprite = Resources.Load<Sprite>("Sprites/CatAssets/Tail/" + spritename);
					break;
				}
			}
			return _itemSprite;
		}
	}
	public string AndroidStoreID = string.Empty;
	public string IOSStoreID = string.Empty;
}
