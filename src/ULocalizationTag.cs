// Localisation tag: shows the text of its key on the UILabel of its object.
using UnityEngine;

public class ULocalizationTag : MonoBehaviour
{
	/// <summary>
	/// An empty key leaves the label's text to the code that sets it.
	/// </summary>
	[SerializeField]
	private string _keyLoc = string.Empty;

	public string KeyLoc
	{
		get { return _keyLoc; }
		set
		{
			_keyLoc = value;
			Localise();
		}
	}

	/// <summary>
	/// Applied again on each enable, so a language changed meanwhile shows.
	/// </summary>
	protected void OnEnable()
	{
		Localise();
	}

	private void Localise()
	{
		if (!string.IsNullOrEmpty(_keyLoc))
		{
			GetComponent<UILabel>().text = ValbezoLocManager.GetLocalisation(_keyLoc);
		}
	}
}
