/*
 * Shows PlaySprite on start, and when tapped opens the leaderboards through the Android purchase
 * manager.
 */
using UnityEngine;

public class InitPlayServicesButton : MonoBehaviour
{
	public Sprite PlaySprite;

	private void Start()
	{
		GetComponent<UnityEngine.UI.Image>().sprite = PlaySprite;
	}

	public void TapPlayButton()
	{
		AndroidPurchaseManager.instance.ShowLeaderBoards();
	}
}
