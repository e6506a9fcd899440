/*
 * Reads and writes the cat's saved state in PlayerPrefs: a return date, a theft count, a skin ID
 * and two on/off flags. Each reader gives a default (DateTime.MinValue, 0 or false) when its key
 * is missing. Most writers store only once the key "LastTutorialPath" exists, and SaveTheftTime
 * only raises the stored count. Dates round-trip through ParseSavedDate.
 */
using UnityEngine;
using System.Globalization;
using System;

public static class CatDataManager  {
	/// <summary>
	/// Returns DateTime.MinValue when no date was stored; SaveReturnTime never writes that value,
	/// so MinValue always means "no date".
	/// </summary>
	public static DateTime LoadReturnDate() {
		DateTime result = DateTime.MinValue;
		if(PlayerPrefs.HasKey("moneyforcollege.txt?tag=CatWantsFish")){
			result = ParseSavedDate(PlayerPrefs.GetString("moneyforcollege.txt?tag=CatWantsFish"));
		}
		return result;
	}
	// Dates are saved in the invariant round-trip form, so a change of the phone's culture still
	// reads them; a date saved before in the phone's own culture is read in that culture.
	public static DateTime ParseSavedDate(string iDate) {
		DateTime result;
		if(DateTime.TryParseExact(iDate, "o", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result)){
			return result;
		}
		// Text readable in neither form makes DateTime.Parse throw a FormatException, which
		// reaches the caller of LoadReturnDate.
		return DateTime.Parse(iDate, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal);
	}
	public static int GetSavedTheftCount() {
		if(PlayerPrefs.HasKey("moneyforcollege.txt?tag=TheftTimes")){
			return PlayerPrefs.GetInt("moneyforcollege.txt?tag=TheftTimes");
		}
		return 0;
	}
	public static int GetSavedSkinId() {
		if(PlayerPrefs.HasKey("moneyforcollege.txt?tag=WhoAmI")){
			return PlayerPrefs.GetInt("moneyforcollege.txt?tag=WhoAmI");
		}
		return 0;
	}
	public static bool HadGem() {
		if(PlayerPrefs.HasKey("moneyforcollege.txt?tag=CatIsGood")){
			// Any stored value other than 1 reads as false.
			return PlayerPrefs.GetInt("moneyforcollege.txt?tag=CatIsGood") == 1 ? true : false;
		}
		return false;
	}
	/// <summary>
	/// Writes nothing until "LastTutorialPath" exists, so a call made before then is lost without
	/// notice.
	/// </summary>
	public static void SaveHadGem(bool iState) {
		if (PlayerPrefs.HasKey("LastTutorialPath")) {
			PlayerPrefs.SetInt("moneyforcollege.txt?tag=CatIsGood", iState ? 1:0);
		}
	}
	public static bool WasKleptoing() {
		if (PlayerPrefs.HasKey("CatIsBad")) {
			return PlayerPrefs.GetInt("CatIsBad") == 1 ? true : false;
		}
		return false;
	}
	public static void SaveIsKleptoing(bool iState) {
		if (PlayerPrefs.HasKey("LastTutorialPath")) {
			PlayerPrefs.SetInt("CatIsBad", iState ? 1:0);
		}
	}
	/// <summary>
	/// Keeps the highest count seen: e.g. stored 5 and a call with 3 leaves 5, while 7 replaces it
	/// and saves to disk at once.
	/// </summary>
	public static void SaveTheftTime(int TheftCount) {
		if(PlayerPrefs.GetInt("moneyforcollege.txt?tag=TheftTimes") < TheftCount){
			PlayerPrefs.SetInt("moneyforcollege.txt?tag=TheftTimes", TheftCount);
			PlayerPrefs.Save();
		}
	}
	public static void SaveReturnTime(ref DateTime iDate) {
		if(PlayerPrefs.HasKey("LastTutorialPath") && iDate != DateTime.MinValue){
			PlayerPrefs.SetString("moneyforcollege.txt?tag=CatWantsFish", iDate.ToString("o", CultureInfo.InvariantCulture));
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// The skin ID obeys the same "LastTutorialPath" condition, but the persistent data path is
	/// stored on every call.
	/// </summary>
	public static void SaveSpriteData(int SpriteId) {
		if(PlayerPrefs.HasKey("LastTutorialPath")){
			PlayerPrefs.SetInt("moneyforcollege.txt?tag=WhoAmI", SpriteId);
		}
		PlayerPrefs.SetString("CatTutorialPath", Application.persistentDataPath);
	}
	/// <summary>
	/// Returns true for any date already past, including DateTime.MinValue, so a cat with no stored
	/// date counts as due.
	/// </summary>
	public static bool isReturnTime(ref DateTime iDate) {
		return DateTime.Now > iDate ? true : false;
	}
}
