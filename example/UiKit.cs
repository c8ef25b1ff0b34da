// Building blocks for the scene's UI objects, as a scene file would hold them (NGUI widgets with placeholder art).
using UnityEngine;

public static class UiKit
{
	// A panel object (inactive when the screen starts hidden).
	public static UIPanel Panel(GameObject parent, string name, bool active)
	{
		GameObject go = Scene.Child(parent, name);
		go.SetActive(active);
		return go.AddComponent<UIPanel>();
	}

	public static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel label = Scene.Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	// A label whose text comes from the localisation table.
	public static UILabelValbezo LocLabel(GameObject parent, string name, string key)
	{
		UILabel label = Label(parent, name, key);
		UILabelValbezo loc = label.gameObject.AddComponent<UILabelValbezo>();
		Scene.Set(loc, "_keyLoc", key);
		return loc;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName)
	{
		UISprite sprite = Scene.Child(parent, name).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static UIFilledSprite FilledSprite(GameObject parent, string name, string spriteName)
	{
		UIFilledSprite sprite = Scene.Child(parent, name).AddComponent<UIFilledSprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	// A button: a clickable collider whose click sends function to target (nothing when target is null).
	public static UIButton Button(GameObject parent, string name, GameObject target, string function)
	{
		GameObject go = Scene.Child(parent, name);
		go.AddComponent<BoxCollider>();
		UIButton button = go.AddComponent<UIButton>();
		if (target != null)
		{
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
		}
		return button;
	}
}
