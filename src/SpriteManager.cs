/*
 * Holds the game's sprite lookups and pools of particle objects. Only the first instance to run
 * Start becomes the static instance and calls Init; later copies destroy this component. Init
 * builds dictionaries from the inspector lists: skin index to sprite, skin sprite name to index,
 * and names to face and item sprites. It also pools coin particles, the original CoinParticle plus
 * 10 clones used round-robin, and 5 heart particle clones. ShareBGSprite picks one of three
 * banners at random and keeps only one loaded at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : MonoBehaviour {

    public List<Sprite> CatSkins;
    public List<string> CatIDNames;
    public Dictionary<int, Sprite> CatSkinsPairs;
    public Dictionary<string, int> CatSpritePairs;
    public GameObject HeartParticlePrefab;
    public List<GameObject> hearthParticles;
    /// <summary>
    /// Next heart slot to try; it wraps to 0 once it reaches the pool size.
    /// </summary>
    private int Indexed = 0;

    public List<Sprite> CatFaces;
    private Dictionary<string, Sprite> CatFacesPairs;

    public List<Sprite> Items;
    private Dictionary<string, Sprite> ItemPairs;
    public List<Sprite> PopReward;
    public Sprite Empty;
    public Sprite MysteryItem;
    public Sprite MysteryCat;

    public GameObject CoinParticle;
    public List<GameObject> CoinList;
    /// <summary>
    /// Next coin pool entry to reuse; it wraps to 0 at the end of CoinList.
    /// </summary>
    int CoinIter = 0;
    public GameObject GemParticle;
    public Sprite FullFood;
    public Sprite HalfFood;
    public Sprite PoorFood;

    public Sprite NormalSlot, AviableSlot, SelectedSlot;
    public Sprite CoinSprite;
    public Sprite GemSprite;

    public Sprite[] MoodSprites;

    private Sprite shareBGSprite;
    /// <summary>
    /// Starts at -1 so the first read always loads a banner.
    /// </summary>
    int lastseed = -1;
    public Sprite ShareBGSprite
    {
        get
        {
            // Range with int bounds excludes the maximum, so rand is 0, 1 or 2. If it repeats the
            // last pick, the cached sprite is returned unchanged; otherwise the old sprite is
            // unloaded first. For example, rand 1 after 0 unloads banner1 and loads banner2.
            int rand = Random.Range(0, 3);

            switch (rand)
            {
                case 0:
                    if (lastseed == rand)
                    {
                        return shareBGSprite;
                    }
                    if(shareBGSprite != null)
                    Resources.UnloadAsset(shareBGSprite);
                    shareBGSprite = Resources.Load<Sprite>("Sprites/NewCatShareBG/banner1");
                    break;

                case 1:
                    if (lastseed == rand)
                    {
                        return shareBGSprite;
                    }
                    if (shareBGSprite != null)
                        Resources.UnloadAsset(shareBGSprite);
                    shareBGSprite = Resources.Load<Sprite>("Sprites/NewCatShareBG/banner2");
                    break;

                case 2:
                    if (lastseed == rand)
                    {
                        return shareBGSprite;
                    }
                    if (shareBGSprite != null)
                        Resources.UnloadAsset(shareBGSprite);
                    shareBGSprite = Resources.Load<Sprite>("Sprites/NewCatShareBG/banner3");
                    break;
                default:
                    break;

            }
            lastseed = rand;
            return shareBGSprite;
        }
       
    }

    public Sprite GetMoodAtIndex(int Index)
    {
        // Indexes at or past the array length return Empty; negative indexes are not checked.
        if(Index < MoodSprites.Length)
            return MoodSprites[Index];
        return Empty;
    }
    public static SpriteManager instance;

    void Start()
    {
        if(instance == null)
        {
            instance = this;
            Init();
            
        }
        else
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    void Init()
    {
        GenerateSkinDictionary();
        // The scene's own CoinParticle becomes the first pool entry, so the pool holds 11 objects.
        CoinList.Add(CoinParticle);
        
        for (int Index = 0; Index < 10; Index++)
        {
            GameObject temp = Instantiate<GameObject>(CoinParticle);
            temp.SetActive(false);
            CoinList.Add(temp);
        }
        for (int Index = 0; Index < 5; Index++)
        {
            GameObject temp = Instantiate<GameObject>(HeartParticlePrefab);
            temp.SetActive(false);
            // Heart clones are parented under this object; coin clones are left at the scene root.
            temp.transform.parent = this.transform;
            hearthParticles.Add(temp);
        }
    }

    public void RunHearthParticle(Vector3 iPosition)
    {
       // Picks a random offset within a unit circle and flips it to the upper half. For example,
       // (0.3, -0.4) becomes (0.3, 0.4), with z 0, and is then added to iPosition.
       Vector3 CirclePositionModifier = Random.insideUnitCircle;
        if(CirclePositionModifier.y < 0)
        {
            CirclePositionModifier.y *= -1;
        }
        CirclePositionModifier += iPosition;
        if (Indexed >= hearthParticles.Count)
        {
            Indexed = 0;
        }

        // If the current slot is still active, nothing is shown and the index does not advance, so
        // the next call retries the same slot.
        if(!hearthParticles[Indexed].activeInHierarchy)
        {
            hearthParticles[Indexed].transform.position = CirclePositionModifier;
            hearthParticles[Indexed].SetActive(true);
            Indexed++;
        }
        
    }

    public void EnableCoinParticle(Vector3 Position)
    {
        if(CoinIter >= CoinList.Count)
        {
            CoinIter = 0;
        }
        // Overwrites the CoinParticle field with the pooled object. Turning it off and on re-runs
        // its enable logic at the new position, even if it was still active.
        CoinParticle = CoinList[CoinIter];
        CoinIter += 1;
        CoinParticle.SetActive(false);
        
        CoinParticle.transform.position = Position;
        CoinParticle.SetActive(true);

    }

    public void EnableGemParticle(Vector3 Position)
    {
        // Only one gem particle exists, so each call moves and re-enables that same object.
        GemParticle.SetActive(false);
        GemParticle.transform.position = Position;
        GemParticle.SetActive(true);
    }

    public int GetRandomCatSkinID()
    {
        // Returns 0 through Count - 1, which matches the keys that GenerateSkinDictionary adds.
        return Random.Range(0, CatSkins.Count);
    }


    public Sprite GetRandomSpriteItem() { return Items[Random.Range(0, ItemPairs.Count)]; }
    public Sprite GetCatSpriteByID(int ID){ return CatSkinsPairs[ID]; }
    public Sprite GetItemSpriteByName(string iName) { return ItemPairs[iName]; }
    public Sprite GetCatFaceByName (string iName) { return CatFacesPairs[iName]; }
    /// <summary>
    /// An unknown sprite name maps to 0, the first skin, instead of throwing as the other lookups
    /// do.
    /// </summary>
    public int GetSkinIDBySprite(string iSprite) { if (CatSpritePairs.ContainsKey(iSprite)) { return CatSpritePairs[iSprite]; }
        else return 0;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so sprite names must be unique within each list.
    /// Skin IDs are list positions, so reordering CatSkins changes which sprite each ID means.
    /// </summary>
    public void GenerateSkinDictionary()
    {
        CatSkinsPairs = new Dictionary<int, Sprite>();
        CatSpritePairs = new Dictionary<string, int>();
        for (int Index = 0; Index < CatSkins.Count; Index++)
        {
            CatSkinsPairs.Add(Index, CatSkins[Index]);
            CatSpritePairs.Add(CatSkins[Index].name, Index);
        }

        CatFacesPairs = new Dictionary<string, Sprite>();
        for (int Index = 0; Index < CatFaces.Count; Index++)
        {
            CatFacesPairs.Add(CatFaces[Index].name, CatFaces[Index]);
        }

        ItemPairs = new Dictionary<string, Sprite>();
        for (int Index = 0; Index < Items.Count; Index++)
        {
            ItemPairs.Add(Items[Index].name, Items[Index]);
        }
    }
}
