/*
 * Builds the tail item list of a CatDressManager from two sprite lists when the once flag is
 * ticked, in edit mode as well. Both lists are sorted by the number after each name's first four
 * characters and then reversed, so the highest number comes first: 1, 2, 3 becomes 3, 2, 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class GenerateShopItems : MonoBehaviour {
	public CatDressManager _manager;
	public List<Sprite> OnCatClothes;
	public List<DressPair> dressPairs;
	public List<Sprite> OnItemClothes;
	public bool once = false;

	// Update is called once per frame
	void Update () {
		if(once){
			once = false;
			OnCatClothes = OnCatClothes.OrderBy(x => int.Parse(x.name.Substring(4, x.name.Length - 4))).ToList<Sprite>();
			OnItemClothes = OnItemClothes.OrderBy(x => int.Parse(x.name.Substring(4, x.name.Length - 4))).ToList<Sprite>();
			OnCatClothes.Reverse();
			OnItemClothes.Reverse();
			dressPairs = new List<DressPair>();
			// OnCatClothes sets only the count; each DressPair takes its index as Name and the
			// matching OnItemClothes sprite as its shop image.
			for (int i = 0; i < OnCatClothes.Count; i++) {
				DressPair _dressPair = new DressPair();
				_dressPair.Name = i.ToString();
				_dressPair.ShopSprite = OnItemClothes[i];
				dressPairs.Add(_dressPair);
			}
			// Replaces the manager's TailItems with a new list holding these DressPair objects.
			_manager.TailItems = new List<DressPair>(dressPairs);
		}
	}
}
