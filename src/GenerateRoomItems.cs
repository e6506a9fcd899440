/*
 * Creates one SceneItem child per room sprite when the once flag is ticked in the inspector, in
 * edit mode as well. Item IDs and object names count up from StartID, e.g. 120, 121, 122.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GenerateRoomItems : MonoBehaviour {
    public bool once = false;
    public List<Sprite> RoomSprites = new List<Sprite>();
    public List<Sprite> HangSprites = new List<Sprite>();
    public int StartID = 120;

	void Update () {
		if(once){
			once = false;
			GenerateItems();
		}
	}

    /// <summary>
    /// HangSprites must hold at least as many sprites as RoomSprites, since both use the same
    /// index.
    /// </summary>
    void GenerateItems() {
        for (int i = 0; i < RoomSprites.Count; i++) {
            GameObject newItemObject = new GameObject();
            SceneItem script = newItemObject.AddComponent<SceneItem>();
            SpriteRenderer renderer = newItemObject.AddComponent<SpriteRenderer>();
            newItemObject.transform.parent = this.transform;

            script.ID = StartID + i;
            newItemObject.name = (StartID + i).ToString();
            renderer.sprite = RoomSprites[i];
            script.holdeableSprite = HangSprites[i];
        }

    }
}
