// The studio's localised label: a localisation tag whose text can also be set directly.
using UnityEngine;

public class UILabelValbezo : ULocalizationTag
{
	/// <summary>
	/// Setting a text drops the key, so the label keeps that text.
	/// </summary>
	public string text
	{
		get { return GetComponent<UILabel>().text; }
		set
		{
			KeyLoc = string.Empty;
			GetComponent<UILabel>().text = value;
		}
	}
}
