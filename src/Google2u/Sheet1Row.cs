/*
 * Holds one row of three trimmed text columns (EN, SP, FR) and serves them through IGoogle2uRow,
 * either by position or by column key, returning an empty string for anything unmatched.
 */
using UnityEngine;
using Google2u;
using System;

namespace Google2u
{
[Serializable]
public class Sheet1Row : IGoogle2uRow
{
	public string _EN;
	public string _SP;
	public string _FR;

	public Sheet1Row(
		string __ID, 
		string __EN, string __SP, string __FR)
	{
		// Every argument must be non-null because Trim is called on it.
		_EN = __EN.Trim();
		_SP = __SP.Trim();
		_FR = __FR.Trim();
	}
	// IGoogle2uRow interface
	public int Length { get { return 3; } }
	public string this [int i] { get { return GetStringDataByIndex(i); } }
	public string GetStringDataByIndex(int index)
	{
		// Indexes 0 to 2 map to EN, SP and FR, matching Length; any other index, including a
		// negative one, returns empty.
		switch(index)
		{
			case 0 : return _EN.ToString();
			case 1 : return _SP.ToString();
			case 2 : return _FR.ToString();
		}
		return string.Empty;
	}
	public string GetStringData(string colID)
	{
		switch(colID)
		{
			// Keys match case-sensitively, so "EN" works but "en" returns empty.
			case "EN" : return _EN.ToString();
			case "SP" : return _SP.ToString();
			case "FR" : return _FR.ToString();
		}
		return string.Empty;
	}

	public override string ToString()
	{
        string str = string.Empty;
		// For example, the output is "{EN : Hi} {SP : Hola} {FR : Salut} ", which ends with a
		// space.
		str += "{EN : " + _EN.ToString() + "} ";
		str += "{SP : " + _SP.ToString() + "} ";
		str += "{FR : " + _FR.ToString() + "} ";
		return str;
	}
}
}
