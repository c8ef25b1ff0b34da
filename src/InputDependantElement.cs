/*
 * Shows its GameObject only while the current input type matches the one chosen in the inspector,
 * and re-checks whenever InputStateMachine reports a change.
 */
using UnityEngine;


public class InputDependantElement : MonoBehaviour
{
  private bool _registeredOnInputChangeEvent;

  [SerializeField]
  InputStateMachine.EInputType _inputType = InputStateMachine.EInputType.TOUCH;

  /// <summary>
  /// Subscribing in Awake rather than OnEnable keeps the element listening while hidden, so it can
  /// turn itself back on. The flag prevents a second subscription.
  /// </summary>
  private void Awake()
  {
    if (!_registeredOnInputChangeEvent)
    {
      InputStateMachine.inputHasChanged += Refresh;
      _registeredOnInputChangeEvent = true;
    }
  }

  private void OnDestroy()
  {
    if (_registeredOnInputChangeEvent)
    {
      InputStateMachine.inputHasChanged -= Refresh;
      _registeredOnInputChangeEvent = false;
    }
  }

  public void Init()
  {
    gameObject.SetActive((InputStateMachine.CurrentInputType == _inputType));
  }

  public void Refresh(InputStateMachine.EInputType oldInputType, InputStateMachine.EInputType newInputType)
  {
    gameObject.SetActive((InputStateMachine.CurrentInputType == _inputType));
  }
}
