/*
 * Shows a profile panel for one cat picked from an image and stores the player's own names for
 * cats. Each entry point takes the digits after the first five characters of a sprite name as the
 * cat ID. It uses that ID in the PlayerPrefs key "CUSTOMNAME_" + ID and reads localized name and
 * bio rows at index ID minus one. SaveNameChange writes to the ID kept by the last Enable call, so
 * a panel must be opened before a rename is saved.
 */
using UnityEngine;
using UnityEngine.UI;
using Google2u;

public class BioManager : MonoBehaviour
{
    /// <summary>
    /// Set by each Enable method and read by SaveNameChange; it is 0 until a panel has been opened.
    /// </summary>
    private int ImageID;

    public Image ProfileImage;
    public InputField TextArea;
    public Text BioArea;

    public void EnableBio(Image iImage)
    {
        SoundManager.instance.PlaySound("pop2");

        string TempName = iImage.sprite.name;
        // Everything after the first five characters must be digits or int.Parse throws; a name
        // with five leading characters followed by 12 gives ID 12.
        ImageID = int.Parse(TempName.Substring(5, TempName.Length - 5));
        ProfileImage.sprite = iImage.sprite;

        // A saved custom name wins over the localized default name.
        if (PlayerPrefs.HasKey("CUSTOMNAME_" + ImageID))
        {
            TextArea.text = PlayerPrefs.GetString("CUSTOMNAME_" + ImageID);
        }
        else
        {
            // Rows are zero-based while IDs start at 1, so ID 12 reads row 11.
            TextArea.text = LocalizeText.GetTextOnNameBIO((Cats.rowIds)ImageID - 1);
        }

        BioArea.text = LocalizeText.GetTextOnRowBIO((Cats.rowIds)ImageID - 1);

        Debug.Log((Cats.rowIds)ImageID - 1);

        gameObject.SetActive(true);
    }

    public void EnableBioNoDrag(Image iImage)
    {
        if (InventoryManager.instance.currentType == InventoryType.items)
        {
            return;
        }

        Debug.Log(Mathf.Abs(OnSwipe.WorldToCanvasPosition(Input.mousePosition).x - OnSwipe.SwipeStartPosition.x));

        // A pointer that has moved more than 2 canvas units sideways since the swipe began counts
        // as a swipe rather than a tap, so the panel stays closed.
        if (Mathf.Abs(OnSwipe.WorldToCanvasPosition(Input.mousePosition).x - OnSwipe.SwipeStartPosition.x) > 2)
        {
            return;
        }

        Cat.maincat.TravelMenuUI.SetActive(false);

        SoundManager.instance.PlaySound("pop2");

        string TempName = iImage.sprite.name;
        ImageID = int.Parse(TempName.Substring(5, TempName.Length - 5));
        ProfileImage.sprite = iImage.sprite;

        if (PlayerPrefs.HasKey("CUSTOMNAME_" + ImageID))
        {
            TextArea.text = PlayerPrefs.GetString("CUSTOMNAME_" + ImageID);
        }
        else
        {
            TextArea.text = LocalizeText.GetTextOnNameBIO((Cats.rowIds)ImageID - 1);
        }
        BioArea.text = LocalizeText.GetTextOnRowBIO((Cats.rowIds)ImageID - 1);

        gameObject.SetActive(true);
    }
    public void EnableBio(SpriteRenderer iImage)
    {
        Cat.maincat.TravelMenuUI.SetActive(false);

        SoundManager.instance.PlaySound("pop2");

        string TempName = iImage.sprite.name;
        ImageID = int.Parse(TempName.Substring(5, TempName.Length - 5));
        ProfileImage.sprite = iImage.sprite;

        if (PlayerPrefs.HasKey("CUSTOMNAME_" + ImageID))
        {
            TextArea.text = PlayerPrefs.GetString("CUSTOMNAME_" + ImageID);
        }
        else
        {
            TextArea.text = LocalizeText.GetTextOnNameBIO((Cats.rowIds)ImageID - 1);
        }

        BioArea.text = LocalizeText.GetTextOnRowBIO((Cats.rowIds)ImageID - 1);

        Debug.Log((Cats.rowIds)ImageID - 1);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Same name lookup as the Enable methods but with no panel involved, so other callers show the
    /// same name.
    /// </summary>
    public static string GetCatName(Sprite iImage)
    {
        string TempName = iImage.name;
        int tI = int.Parse(TempName.Substring(5, TempName.Length - 5));
        if (PlayerPrefs.HasKey("CUSTOMNAME_" + tI))
        {
            return PlayerPrefs.GetString("CUSTOMNAME_" + tI); 
        }
        else
        {
            return LocalizeText.GetTextOnNameBIO((Cats.rowIds)tI - 1);
        }
    }

    public void SaveNameChange(InputField iString)
    {
        // An empty field keeps the earlier saved name, or the default, instead of storing an empty
        // string.
        if (iString.text != string.Empty)
        {
            PlayerPrefs.SetString("CUSTOMNAME_" + ImageID, iString.text);
        }

        if(Cat.maincat!=null)
        {
            Cat.maincat.UpdateCatName();
        }
    }
}
