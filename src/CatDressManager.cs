/*
 * Dresses the cat sprite in four slots (hat, glasses, dress, tail) from the saved choice for each
 * slot. Start waits for SpriteManager.instance, numbers every item with its list index, then reads
 * the equipped IDs from PlayerPrefs and draws them. The static keys it exposes are the same keys
 * the shop panels use for equipped and owned states, so the saved IDs are list indices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CatDressManager : MonoBehaviour {
	public SpriteRenderer HatRender;
	public SpriteRenderer GlassRender;
	public SpriteRenderer DressRender;
	public SpriteRenderer TailRender;

	public static CatDressManager instance;
	
	public List<DressPair> HatItems;
	public List<DressPair> GlassItems;
	public List<DressPair> DressItems;
	public List<DressPair> TailItems;


	/// <summary>
	/// Each slot key is this prefix plus the slot name; the shop appends an item ID to the same key
	/// to mark ownership.
	/// </summary>
	private const string savedName = "wereable_";
	public static string HatKey = savedName + "cat_hat";
	public static string GlassKey = savedName + "cat_glass";
	public static string DressKey = savedName + "cat_dress";
	public static string TailKey = savedName + "cat_tail";

	/// <summary>
	/// -1 means nothing is worn; DrawCatClothes shows SpriteManager's empty sprite for it.
	/// </summary>
	private int HatID = -1, DressID = -1, TailID = -1, GlassID = -1;

	/// <summary>
	/// Makes all four clothing renderers half transparent with a white tint, so the sprite colours
	/// stay unchanged; DisableAlphaClothes sets alpha back to 1.
	/// </summary>
	public void EnableAlphaClothes() {
		Color newC = new Color(1,1,1, .5f);
		HatRender.color = newC;
		GlassRender.color = newC;
		DressRender.color = newC;
		TailRender.color = newC;
	}

	public void DisableAlphaClothes() {
		Color newC = new Color(1,1,1, 1f);
		HatRender.color = newC;
		GlassRender.color = newC;
		DressRender.color = newC;
		TailRender.color = newC;
	}

	public static string GetKeyByDressType(eSlotDressType iType) {
		switch (iType) {
		case eSlotDressType.hat:
			return HatKey;
		case eSlotDressType.glass:
			return GlassKey;
		case eSlotDressType.dress:
			return DressKey;
		case eSlotDressType.tail:
			return TailKey;
		default:
			return string.Empty;
		}
		
	}

	IEnumerator Start(){
		while(SpriteManager.instance == null){
			yield return null;
		}
		instance = this;
		InitClothData();
		UpdateClothesIDs();
	}

	/// <summary>
	/// Overwrites every ID with the item's position in its list, so reordering a list in the
	/// inspector changes which item a saved ID points to.
	/// </summary>
	void InitClothData() {
		for (int i = 0; i < HatItems.Count; i++) {
			HatItems[i].ID = i;
		}
		for (int i = 0; i < DressItems.Count; i++) {
			DressItems[i].ID = i;
		}
		for (int i = 0; i < TailItems.Count; i++) {
			TailItems[i].ID = i;
		}
		for (int i = 0; i < GlassItems.Count; i++) {
			GlassItems[i].ID = i;
		}
	}

	/// <summary>
	/// Call again after the saved choice changes; a missing key reads as -1 and the cat is redrawn
	/// at once.
	/// </summary>
	public void UpdateClothesIDs() {
		HatID = PlayerPrefs.HasKey(HatKey) ? PlayerPrefs.GetInt(HatKey) : -1;
		DressID = PlayerPrefs.HasKey(DressKey) ? PlayerPrefs.GetInt(DressKey) : -1;
		TailID = PlayerPrefs.HasKey(TailKey) ? PlayerPrefs.GetInt(TailKey) : -1;
		GlassID = PlayerPrefs.HasKey(GlassKey) ? PlayerPrefs.GetInt(GlassKey) : -1;
		DrawCatClothes();
	}

	void DrawCatClothes() {
		// Any ID outside the list, -1 or a stale index past the end, shows the empty sprite
		// instead of throwing.
		HatRender.sprite = HatID >= 0 && HatID < HatItems.Count ? HatItems[HatID].itemSprite : SpriteManager.instance.Empty;
		DressRender.sprite = DressID >= 0 && DressID < DressItems.Count ? DressItems[DressID].itemSprite : SpriteManager.instance.Empty;
		TailRender.sprite = TailID >= 0 && TailID < TailItems.Count ? TailItems[TailID].itemSprite : SpriteManager.instance.Empty;
		GlassRender.sprite = GlassID >= 0 && GlassID < GlassItems.Count ? GlassItems[GlassID].itemSprite : SpriteManager.instance.Empty;
	}
}
