/*
 * Shows a localized line of narrative text and, when a duration is given, fades it out after that
 * many unpaused seconds by adding a TweenAlpha that removes itself when it finishes.
 */
using UnityEngine;

public class NarrativeText : MonoBehaviour
{
  [SerializeField]
  private UILabelValbezo _label;
  private TweenAlpha _tween;

  [SerializeField]
  private bool _waiting;
  private float _timeAccu;
  private float _waitingTime;

  private void Awake()
  {
  }

  private void Update()
  {
    if (!InGameScene.Paused && _waiting)
    {
      // Time accumulates only while the scene is not paused, so a pause lengthens the time on
      // screen.
      _timeAccu += Time.deltaTime;
      if (_timeAccu >= _waitingTime)
      {
        _timeAccu = 0;
        _waiting = false;
        _tween = gameObject.AddComponent<TweenAlpha>();
        _tween.from = 1f;
        _tween.to = 0f;
        _tween.eventReceiver = gameObject;
        _tween.callWhenFinished = "DestroyTween";
      }
    }
  }

  private void DestroyTween()
  {
    if (_tween != null)
    {
      Destroy(_tween);
      _tween = null;
    }
  }

  public void DisplayWithText(string locId)
  {
    DisplayWithText(locId, false, 0f);
  }
  public void DisplayWithText(string locId, float displayTextDuration)
  {
    DisplayWithText(locId, true, displayTextDuration);
  }

  /// <summary>
  /// Any running fade is removed and the label's alpha reset to 1, so new text always appears fully
  /// visible; without a duration _waiting is false and the text stays until hidden.
  /// </summary>
  private void DisplayWithText(string locId, bool fade, float displayTextDuration)
  {
    if (_tween != null)
    {
      Destroy(_tween);
      _tween = null;
    }
    _label.KeyLoc = locId;
    _label.gameObject.GetComponent<UILabel>().alpha = 1f;
    _waiting = fade;
    _waitingTime = (fade ? displayTextDuration : 0f);
    _timeAccu = 0;
  }

  public void Hide()
  {
    gameObject.SetActive(false);
  }

  public void DisplayText()
  {
    gameObject.SetActive(true);
  }
}
