/*
 * Shows one page of a horizontally scrolling grid of cat skins or room items, nine entries per
 * page. Once a mouse press unlocks it, Update keeps the chunk at the drag node's x plus a stored
 * offset. Past 270 units either side, the chunk takes the page after or before its linked chunk
 * and jumps 510 units the other way, so paired chunks leapfrog. Page numbers wrap through the
 * Check methods, and the Update*Mirrors methods refill the image slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryScrollChunk : MonoBehaviour {
    /// <summary>
    /// Skin indexes in display order: every unlocked skin in ascending index, then every locked
    /// one. UpdateCatData fills it and UpdateCatMirrors reads it.
    /// </summary>
    private List<int> CatalogueOrder = new List<int>();

    /// <summary>
    /// Page currently centred in view, shared by every chunk; Update compares against it so
    /// PaintPositionBubble runs only when the centred page changes.
    /// </summary>
    public static int CurrentViewPage = 0;

    public int CurrentPage;
    RectTransform lTransform;
    Image _Image;
    public Image mImage {
        get {
            if (_Image == null) {
                _Image = GetComponent<Image>();
            }

            return _Image;
        }

        set {
            _Image = value;
        }
    }
    public RectTransform Node;
    
    /// <summary>
    /// Offset added to the node's x to place this chunk; shifted by 510 whenever the chunk wraps to
    /// the far side.
    /// </summary>
    public float Diference;
    
    public bool ItemNode;
    public int OriginalPage;
    private int MaxPage;
    private bool MaxPair;
    private int MaxItemPage;
    private bool MaxItemPair;
    public Vector3 OriginalPositon;

    /// <summary>
    /// Starts true and is set again on disable, so the chunk ignores node motion until the next
    /// mouse press re-captures the offset.
    /// </summary>
    bool Locked = true;
    public InventoryScrollChunk linkedChunk;
    public Image[] Mirrors;
    
    IEnumerator LockedNumerator;
    
    void Awake() {
        // Highest zero-based page for nine slots per page, a ceiling division minus one: 20 skins
        // gives (20 + 8) / 9 - 1 = 2, so pages 0 to 2.
        MaxPage = (SpriteManager.instance.CatSkins.Count + 8) / 9 - 1;
        MaxPair = MaxPage % 2 == 0 ? true : false;

        MaxItemPage = (ItemManager.instance.IDSAtGame.Count + 8) / 9 - 1;
        MaxItemPair = MaxItemPage % 2 == 0 ? true : false;

        lTransform = GetComponent<RectTransform>();

        Diference = Node.localPosition.x + lTransform.localPosition.x;

        UpdateCatData();

        UpdateCatMirrors();
    }

    private void OnDisable() {
        Locked = true;
    }

    public void UpdateCatData() {
        for(int i = 0; i < SpriteManager.instance.CatSkins.Count; i++) {
            if(ItemManager.instance.UnlockedSkins.Contains(i)) {
                CatalogueOrder.Add(i);
            }
        }

        for(int i = 0; i < SpriteManager.instance.CatSkins.Count; i++) {
            if(!ItemManager.instance.UnlockedSkins.Contains(i) && !CatalogueOrder.Contains(i)) {
                CatalogueOrder.Add(i);
            }
        }
    }

    void Update() {
        if(Locked) {
            if(Input.GetMouseButtonDown(0)) {
                Locked = false;
                Diference = Node.localPosition.x + lTransform.localPosition.x;
            }
            return;
        }

        lTransform.localPosition = new Vector3(Node.localPosition.x + Diference, lTransform.localPosition.y, 0);

        // Past -270 the chunk takes the page after its linked chunk and moves 510 to the right: x
        // = -280 becomes 230.
        if(lTransform.localPosition.x < - 270) {
            NextPage();
            Diference += 510;
        }
        else if(lTransform.localPosition.x > 270) {
            PreviousPage();
            Diference -= 510;
        }

        if(lTransform.localPosition.x > -75) {

            if(lTransform.localPosition.x < 75) {
                if(CurrentViewPage != CurrentPage) {
                    CurrentViewPage = CurrentPage;
                    InventoryManager.instance.PaintPositionBubble(CurrentViewPage);
                }
                
            }
        }
    }

    public void UpdateCatMirrors() {
        // First catalogue slot of this page: page 2 starts at entry 18, so with 20 skins slots 0
        // and 1 show entries 18 and 19 and the rest get the empty sprite.
        int j = 9 * CurrentPage;
        for(int i = 0; i < Mirrors.Length; i++) {
            
            if(j < SpriteManager.instance.CatSkins.Count) {
                
                
                // Deactivating then reactivating the slot makes Unity run its disable and enable
                // callbacks again before the new sprite is set.
                Mirrors[i].gameObject.SetActive(false);
                Mirrors[i].gameObject.SetActive(true);
                Mirrors[i].sprite = SpriteManager.instance.GetCatSpriteByID(CatalogueOrder[j]);
                // Locked skins show the mystery sprite, take no clicks and hide the slot's first
                // child; unlocked ones are tinted white, take clicks and show it.
                if(!ItemManager.instance.UnlockedSkins.Contains(CatalogueOrder[j])) {
                    Mirrors[i].raycastTarget = false;
                    Mirrors[i].sprite = SpriteManager.instance.MysteryCat;
                    if(Mirrors[i].transform.childCount > 0) {
                        Mirrors[i].transform.GetChild(0).gameObject.SetActive(false);
                    }
                }
                else {
                    Mirrors[i].color = Color.white;
                    Mirrors[i].raycastTarget = true;
                    if(Mirrors[i].transform.childCount > 0) {
                        Mirrors[i].transform.GetChild(0).gameObject.SetActive(true);
                    }
                }
                j++;
            }
            else {
                Mirrors[i].sprite = SpriteManager.instance.Empty;
                Mirrors[i].raycastTarget = false;
                Mirrors[i].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    public void UpdateInventoryType(bool isItem) {
        Node.transform.localPosition = new Vector3(0, 50, 0);
        ItemNode = isItem;
        CurrentPage = OriginalPage;
        lTransform.localPosition = OriginalPositon;
        if(isItem) {
            UpdateItemMirrors();
        }
        else {
            UpdateCatMirrors();
        }
    }


    public void AddPage() {
        CurrentPage += 1;
        if(ItemNode) {
            CheckItemPageCount();
            UpdateItemMirrors();
        }
        else {
            CheckCatPageCount();
            UpdateCatMirrors();
        }
    }



    public void MinusPage() {
        CurrentPage -= 1;
        if(ItemNode) {
            CheckItemPageCount();
            UpdateItemMirrors();
        }
        else {
            CheckCatPageCount();
            UpdateCatMirrors();
        }
    }

    public void UpdateItemMirrors() {
        // Pages run over IDSAtGame, which is sorted by ID, so slot order follows item ID rather
        // than unlock state.
        int j = 9 * CurrentPage;
        for(int i = 0; i < Mirrors.Length; i++) {
            if(Mirrors[i].transform.childCount > 0) {
                Mirrors[i].transform.GetChild(0).gameObject.SetActive(false);
            }
            if(j < ItemManager.instance.IDSAtGame.Count) {
                Mirrors[i].gameObject.SetActive(false);
                Mirrors[i].gameObject.SetActive(true);
                Mirrors[i].sprite = ItemManager.instance.RoomItems[ItemManager.instance.IDSAtGame[j]].holdeableSprite;
                if(!ItemManager.instance.UnlockedItems.Contains(ItemManager.instance.IDSAtGame[j])) {
                    Mirrors[i].sprite = SpriteManager.instance.MysteryItem;
                }
                else {
                    Mirrors[i].color = Color.white;
                }
                j++;
            }
            else {
                Mirrors[i].sprite = SpriteManager.instance.Empty;
            }
        }
    }

    /// <summary>
    /// Wraps an out-of-range page: with MaxPage 2, page 3 becomes 0 and page -1 becomes 2.
    /// </summary>
    private void CheckCatPageCount() {
        if(CurrentPage < 0) {
            CurrentPage = MaxPage;
        }

        else if(CurrentPage > MaxPage) {

            CurrentPage = 0;

        }
    }

    private void CheckItemPageCount() {
        if(CurrentPage < 0) {
            CurrentPage = MaxItemPage;
        }

        else if(CurrentPage > MaxItemPage) {

            CurrentPage = 0;

        }
    }

    private void NextPage() {
        // Takes the page after the linked chunk rather than its own, so the two chunks stay
        // consecutive as they leapfrog.
        CurrentPage = linkedChunk.CurrentPage + 1;

        if(!ItemNode) {
            CheckCatPageCount();
            UpdateCatMirrors();
        }
        else {
            CheckItemPageCount();
            UpdateItemMirrors();
        }
    }

    private void PreviousPage() {
        CurrentPage = linkedChunk.CurrentPage - 1;

        if(!ItemNode) {
            CheckCatPageCount();
            UpdateCatMirrors();
        }
        else {
            CheckItemPageCount();
            UpdateItemMirrors();
        }
    }
}
