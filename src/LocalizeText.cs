/*
 * Picks texts in the player's language. CurrentLenguage prefers a choice saved in PlayerPrefs over
 * the device language, LenguageColumn turns it into a column code, and each getter indexes a table
 * by enum and reads that column.
 */
using Google2u;
using UnityEngine;

public static class LocalizeText
{
    // The language chosen in the settings, else the phone's.
    public static SystemLanguage CurrentLenguage
    {
        get
        {
            if (PlayerPrefs.HasKey("FORCEDLANGUAGE"))
            {
                return (SystemLanguage)PlayerPrefs.GetInt("FORCEDLANGUAGE");
            }
            return Application.systemLanguage;
        }
        set
        {
            PlayerPrefs.SetInt("FORCEDLANGUAGE", (int)value);
        }
    }

    // The sheets' column for the current language, English where they have none.
    static string LenguageColumn()
    {
        // Only Spanish and French have their own columns, so German or Japanese, for example,
        // reads NAME_EN, BIO_EN or the English text.
        switch (CurrentLenguage)
        {
            case SystemLanguage.Spanish: return "SP";
            case SystemLanguage.French: return "FR";
            default: return "EN";
        }
    }

    public static string GetTextOnRow(Sheet1.rowIds row)
    {
        return Sheet1.Rows[(int)row].GetStringData(LenguageColumn());
    }

    public static string GetTextOnNameBIO(Cats.rowIds row)
    {
        return Cats.Rows[(int)row].GetStringData("NAME_" + LenguageColumn());
    }

    public static string GetTextOnRowBIO(Cats.rowIds row)
    {
        return Cats.Rows[(int)row].GetStringData("BIO_" + LenguageColumn());
    }
}
