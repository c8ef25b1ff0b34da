/*
 * A floating text variant that shows a sprite beside its message, filled from a two-item argument
 * array holding the text and the sprite name.
 */
using UnityEngine;


public class CollectibleSkippableFloatingText : SkippableFloatingText
{
  [SerializeField]
  private UISprite _sprite;

  private string SpriteName
  {
    get
    {
      return _sprite == null ? string.Empty : _sprite.spriteName;
    }

    set
    {
      if (_sprite != null)
      {
        _sprite.spriteName = value;
      }
    }
  }

  /// <summary>
  /// args must hold exactly two items. A null item leaves its text or sprite as it was, and any
  /// other length only logs an error.
  /// </summary>
  protected override void Init(object[] args)
  {
    if (args.Length == 2)
    {
      if (args[0] != null)
      {
        _text.GetComponent<UILabelValbezo>().KeyLoc = string.Empty;
        _text.text = args[0] as string;
      }

      if (args[1] != null)
      {
        SpriteName = args[1] as string;
      }
    }
    else
    {

      ValbezoDebug.LogError("[CollectibleSkippableFloatingText] Need 2 arguments...");
    }
  }
}
