/*
 * Holds an item's ID, -1 by default, and its holdable sprite.
 */
using UnityEngine;

public class SceneItem : MonoBehaviour 
{
    public Sprite holdeableSprite;
    public int ID = -1;
}
