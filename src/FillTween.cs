/*
 * Animates a UIFilledSprite's fill amount upward at a constant rate and raises EndFillingEvent
 * once the fill reaches the target.
 */
using System;
using UnityEngine;


public class FillTween : MonoBehaviour
{
  private bool run = false;
  public event Action EndFillingEvent;
  private UIFilledSprite _sprite;

  private float _to;
  private float _speed = 1f;

  public void StartFilling(float fFrom, float fTo, float time)
  {
    _sprite = GetComponent<UIFilledSprite>();
    // The rate is in fill per second; for example, 0 to 1 over 2 s gives 0.5. fFrom only sets the
    // rate, and the fill starts from its current value.
    _speed = (fTo - fFrom) / time;
    _to = fTo;
    run = true;
  }

  /// <summary>
  /// run stays set, so the next Update sees that the target is reached, stops and raises
  /// EndFillingEvent.
  /// </summary>
  public void FinishFilling()
  {
    _sprite.fillAmount = _to;
  }

  private void Update()
  {
    if (run)
    {
      _sprite.fillAmount = _sprite.fillAmount + (Time.deltaTime * _speed);
      if (_sprite.fillAmount >= _to)
      {
        _sprite.fillAmount = _to;
        run = false;
        if (EndFillingEvent != null)
        {
          EndFillingEvent.Invoke();
        }
      }
    }
  }
}
