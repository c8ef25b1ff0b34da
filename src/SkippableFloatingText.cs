// Base of the floating texts NotificationsManager shows one at a time: a label that stays a short while, then goes.
using UnityEngine;

public class SkippableFloatingText : MonoBehaviour
{
	[SerializeField]
	protected UILabel _text;

	[SerializeField]
	private float _duration = 2f;

	private float _elapsed = 0f;

	internal void Display(object[] args)
	{
		Init(args);
	}

	/// <summary>
	/// args[0] is the text to show, already localised.
	/// </summary>
	protected virtual void Init(object[] args)
	{
		_text.text = args[0] as string;
	}

	/// <summary>
	/// Unscaled time, so a text shown while the game is paused still goes.
	/// </summary>
	protected void Update()
	{
		_elapsed += Time.unscaledDeltaTime;
		if (_elapsed >= _duration)
		{
			enabled = false;
			Destroy(gameObject);
			NotificationsManager.OnFloatingTextFinished();
		}
	}
}
