/*
 * Shows a short text banner with an optional sprite that slides in, stays, fades out and then
 * closes itself. ShowPopup fills the label and sprite and starts the move-in tween. When that
 * tween ends it triggers MoveInDone, which swaps it for alpha fades whose end calls Finish and so
 * OnFinish. MoveOut is another way out: it slides the banner to _outPosition from wherever it is.
 * The back action closes the popup at once.
 */
using UnityEngine;

public class SkippableFloatingPopup : AbstractValbezoPopup
{

    [SerializeField]
    UILabel _text;
    [SerializeField]
    UISprite _background;
    [SerializeField]
    UISprite _sprite;
    string _spriteName = string.Empty;

    [SerializeField]
    float _moveInDuration = 0.5f;
    [SerializeField]
    Vector3 _inPosition = new Vector3(-2000f, 500f, -20f);
    [SerializeField]
    float _durationBeforeFade = 2f;
    [SerializeField]
    float _fadeDuration = 0.5f;
    [SerializeField]
    Vector3 _stayposition = new Vector3(0f, 500f, -20f);
    [SerializeField]
    float _moveOutDuration = 0.5f;
    [SerializeField]
    Vector3 _outPosition = new Vector3(2000f, 500f, -20f);


    UITweener _moveInTweener;
    UITweener _fadeTweener;
    UITweener _moveOutTweener;

    public override void ShowPopup(params object[] args)
    {
        // args must hold at least two entries; a null entry leaves the current text or sprite as
        // it is.
        if (args[0] != null)
        {
            // args[0] is literal text, not a localization key, so the label's key is emptied
            // before the text is set.
            _text.GetComponent<UILabelValbezo>().KeyLoc = string.Empty;
            _text.text = args[0] as string;
        }
        if (args[1] != null)
        {
            _spriteName = args[1] as string;
            _sprite.spriteName = _spriteName;
        }

        InitAndLaunchTweeners();
    }

    void InitAndLaunchTweeners()
    {
        TweenPosition position = gameObject.AddComponent<TweenPosition>();
        position.from = _inPosition;
        position.to = _stayposition;
        position.duration = _moveInDuration;
        // NGUI calls the method named in callWhenFinished on eventReceiver when the tween ends,
        // which chains to MoveInDone.
        position.eventReceiver = gameObject;
        position.callWhenFinished = "MoveInDone";

        _moveInTweener = position;
    }

    void MoveInDone()
    {
        GameObject.Destroy(_moveInTweener);
        _moveInTweener = null;

        TweenAlpha alpha = gameObject.AddComponent<TweenAlpha>();
        alpha.from = 1f;
        alpha.to = 0f;
        alpha.duration = _fadeDuration;
        // The delay is the time the banner stays on screen: with the defaults the fade starts 2 s
        // after arrival and lasts 0.5 s, so about 3 s in all.
        alpha.delay = _durationBeforeFade;
        alpha.eventReceiver = gameObject;
        // Only the popup's own fade gets a finish callback, so Finish runs once even when the
        // background fades too.
        alpha.callWhenFinished = "Finish";

        if (_background != null)
        {
            alpha = _background.gameObject.AddComponent<TweenAlpha>();
            alpha.from = 1f;
            alpha.to = 0f;
            alpha.duration = _fadeDuration;
            alpha.delay = _durationBeforeFade;
            alpha.eventReceiver = _background.gameObject;
        }

        _fadeTweener = alpha;
    }

    public override void OnBackActionCalled()
    {
        OnFinish();
    }



    void MoveOut()
    {
        if (_moveOutTweener != null)
        {
            ValbezoDebug.LogError("[SkippableFloatingText] already moving out");
            return;
        }

        if (_moveInTweener != null)
        {
            GameObject.Destroy(_moveInTweener);
            _moveInTweener = null;
        }

        TweenPosition position = gameObject.AddComponent<TweenPosition>();
        // Starting from the current position lets the exit begin in the middle of the slide-in
        // without a jump.
        position.from = transform.localPosition;
        position.to = _outPosition;
        position.duration = _moveOutDuration;
        position.eventReceiver = gameObject;
        position.callWhenFinished = "Finish";

        _moveOutTweener = position;

    }
    void Finish()
    {
        OnFinish();
    }
}
