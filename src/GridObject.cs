/*
 * Fills one calendar reward cell's image, amount and localized day label from its public fields
 * whenever the cell is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridObject : MonoBehaviour
{
	public int Day;

	public Image RewardImage;

	public Image StampImage;

	public Text RewardText;

	public Text DayText;

	public Sprite spriteToDraw;

	public eRewardType rewardType;

	public int RewardAmmount;

	/// <summary>
	/// Set the fields before activation, because later changes show only on the next enable.
	/// </summary>
	private void OnEnable()
	{
		RewardImage.sprite = spriteToDraw;
		RewardText.text = RewardAmmount.ToString();
		DayText.text = LocalizeText.GetTextOnRow(Google2u.Sheet1.rowIds.calendar_day) + " " + Day;
	}
}
