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
		int num = 0;
		if (PlayerPrefs.HasKey("LastGoldDate"))
		{
			DateTime dateTime = CatDataManager.ParseSavedDate(PlayerPrefs.GetString("LastGoldDate"));
			TimeSpan timeSpan = DateTime.Now - dateTime;
			num += (int)timeSpan.TotalHours;
			Debug.Log(num);
		}
		else
		{
			UpdateTime();
		}
		if (UnityEngine.Random.Range(0, 11) < num)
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
		if (!pauseStatus)
		{
			if (PlayerPrefs.GetInt("moneyforcollege.txt?tag=TheftTimes") < 19 || CanEnabled)
			{
				return;
			}
			int num = 0;
			if (PlayerPrefs.HasKey("LastGoldDate"))
			{
				DateTime dateTime = CatDataManager.ParseSavedDate(PlayerPrefs.GetString("LastGoldDate"));
				TimeSpan timeSpan = DateTime.Now - dateTime;
				num += (int)timeSpan.TotalHours;
				Debug.Log(num);
			}
			else
			{
				UpdateTime();
			}
			if (UnityEngine.Random.Range(0, 11) < num)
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
