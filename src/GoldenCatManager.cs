/*
 * Decides, on start and each time the app resumes, whether to reveal one randomly chosen golden
 * cat. The odds grow with the whole hours since the saved LastGoldDate. The check is skipped until
 * the saved theft counter reaches 19, and it is also skipped while CanEnabled shows that a cat is
 * already out. UpdateTime saves the current time and clears that flag, which re-arms the roll.
 */
using System;
using System.Globalization;
using UnityEngine;

public class GoldenCatManager : MonoBehaviour
{
	public GameObject[] GoldenCats;

	public static GoldenCatManager instance;

	public GameObject GoldCatTutorial;

	private bool CanEnabled;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		if (PlayerPrefs.GetInt("moneyforcollege.txt?tag=TheftTimes") < 19 || CanEnabled)
		{
			return;
		}
		int hoursSinceGold = 0;
		if (PlayerPrefs.HasKey("LastGoldDate"))
		{
			// Only whole hours count, because the cast truncates: 2.9 hours counts as 2.
			hoursSinceGold += (int)(DateTime.Now - CatDataManager.ParseSavedDate(PlayerPrefs.GetString("LastGoldDate"))).TotalHours;
			Debug.Log(hoursSinceGold);
		}
		else
		{
			// With no saved date the clock starts now and hoursSinceGold stays 0, so the roll
			// below cannot succeed this time.
			UpdateTime();
		}
		// Range(0, 11) yields 0..10, so after h hours the chance is h/11. For example, 5 hours
		// gives 5 in 11, and 11 or more hours always succeeds.
		if (UnityEngine.Random.Range(0, 11) < hoursSinceGold)
		{
			if (!PlayerPrefs.HasKey("GoldTutorial"))
			{
				GoldCatTutorial.SetActive(true);
				AnaliticsEvents.FirstGoldenCat();
				PlayerPrefs.SetInt("GoldTutorial", 1);
			}
			CanEnabled = true;
			GoldenCats[UnityEngine.Random.Range(0, GoldenCats.Length)].SetActive(true);
		}
	}

	public void UpdateTime()
	{
		PlayerPrefs.SetString("LastGoldDate", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
		CanEnabled = false;
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Runs only on resume and repeats the Start check, so time spent away from the app also
		// counts.
		if (!pauseStatus)
		{
			if (PlayerPrefs.GetInt("moneyforcollege.txt?tag=TheftTimes") < 19 || CanEnabled)
			{
				return;
			}
			int hoursSinceGold = 0;
			if (PlayerPrefs.HasKey("LastGoldDate"))
			{
				hoursSinceGold += (int)(DateTime.Now - CatDataManager.ParseSavedDate(PlayerPrefs.GetString("LastGoldDate"))).TotalHours;
				Debug.Log(hoursSinceGold);
			}
			else
			{
				UpdateTime();
			}
			if (UnityEngine.Random.Range(0, 11) < hoursSinceGold)
			{
				if (!PlayerPrefs.HasKey("GoldTutorial"))
				{
					GoldCatTutorial.SetActive(true);
					AnaliticsEvents.FirstGoldenCat();
					PlayerPrefs.SetInt("GoldTutorial", 1);
				}
				CanEnabled = true;
				GoldenCats[UnityEngine.Random.Range(0, GoldenCats.Length)].SetActive(true);
			}
		}
	}
}
