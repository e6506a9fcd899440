/*
 * Creates one SceneCat child for every skin in the scene's SpriteManager, in the editor as well,
 * the first time Update runs while createFlag is false. Each cat's number is parsed from its skin
 * name and used to find its two idle sprites, whose names are one character followed by the same
 * number. Set createFlag back to false to run it again.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GenerateRoomCats : MonoBehaviour {
    public List<Sprite> onRoomSprite;
    public List<Sprite> onRoomSprite2;
    public bool createFlag = false;
	// Update is called once per frame
	void Update () {
        GenerateCatObjects();
	}

    void GenerateCatObjects() {
        if (!createFlag) {
            createFlag = true;
            SpriteManager manager = GameObject.FindObjectOfType<SpriteManager>();
            for (int i = 0; i < manager.CatSkins.Count; i++) {
                GameObject newCatObject = new GameObject();
                SceneCat script = newCatObject.AddComponent<SceneCat>();
                SpriteRenderer renderer = newCatObject.AddComponent<SpriteRenderer>();
                script.transform.parent = this.transform;
                // Parses everything after the first five characters of the skin name as the cat's
                // number; a name with no number there makes int.Parse throw.
                script.nameID = int.Parse(manager.CatSkins[i].name.Substring(5, manager.CatSkins[i].name.Length - 5));
                script.ID = i;
                script.name = "SceneCat_" + script.nameID;
                script.portraitSprite = manager.CatSkins[i];
                // Idle1 and the shown sprite come from onRoomSprite2, Idle2 from onRoomSprite; a
                // number with no matching sprite gives null.
                renderer.sprite = GetSpriteByNameID(script.nameID, ref manager);
                script.Idle1 = renderer.sprite;
                script.Idle2 = GetSpriteByNameIDS(script.nameID, ref manager);
            }
        }
    }

    Sprite GetSpriteByNameID(int ID, ref SpriteManager Manager) {
        for (int i = 0; i < onRoomSprite2.Count; i++) {
            // Reads the number after the first character of each sprite name and returns the first
            // match.
            int nameID = int.Parse(onRoomSprite2[i].name.Substring(1, onRoomSprite2[i].name.Length - 1));
            if (nameID == ID) {
                return onRoomSprite2[i];
            }
        }
        return null;
    }

    Sprite GetSpriteByNameIDS(int ID, ref SpriteManager Manager) {
        for (int i = 0; i < onRoomSprite.Count; i++) {
            int nameID = int.Parse(onRoomSprite[i].name.Substring(1, onRoomSprite[i].name.Length - 1));
            if (nameID == ID) {
                return onRoomSprite[i];
            }
        }
        return null;
    }
}
