/*
 * Switches a cat panel between two layouts. EnableCatShare shows the given skin with the share
 * button and exit image, and ShareCatEvent swaps those for the cat's name from BioManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewCatShare : MonoBehaviour {
    public Image CatImage;
    public Image BgImage;
    public GameObject ShareButton;
    public GameObject ExitImage;
    public Text CatName;
    
    public void EnableCatShare(Sprite CatSkin) {

        BgImage.sprite = SpriteManager.instance.ShareBGSprite;
        ExitImage.SetActive(true);
        CatName.gameObject.SetActive(false);
        ShareButton.SetActive(true);


        CatImage.sprite = CatSkin;
    }

    public void ShareCatEvent() {
        ExitImage.SetActive(false);
        CatName.gameObject.SetActive(true);
        CatName.text = BioManager.GetCatName(CatImage.sprite);
        ShareButton.SetActive(false);
    }

}
