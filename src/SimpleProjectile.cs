/*
 * Flies a projectile effect at constant speed from a source point to a target and raises hit and
 * end events on arrival. The target is either a fixed point or a Transform followed each frame; if
 * a followed Hittable dies, its last position becomes a fixed point. After SetSource and
 * SetTarget, StartFx places the projectile at the source and starts it moving. Update moves it and
 * hits when it passes the target or after 30 seconds of flight, and Hit stops any extra effect
 * before the end event.
 */
using UnityEngine;
using System;

public class SimpleProjectile : AbstractProjectileFx
{
    [SerializeField]
    private float _speed = 5.0f;
    [SerializeField]
    private SimpleFx _additionalFx;
    private Vector3 _sourcePos = Vector3.zero;
    private Vector3 _destPos = Vector3.zero;
    private Vector3 _noTargetForward = Vector3.one;
    private Transform _transformTarget;

#pragma warning disable 0169
    private Transform _fakeTransformTarget;
    private float _maxTimer = 30;
    private float _currentTimer;
    private Hittable _hittable;
#pragma warning disable 0169
    private bool _moving;
    [SerializeField]
    private bool _continueMovingAfterHit;

    public float Speed
    {
        get
        {
            return _speed;
        }
        set
        {
            _speed = value;
        }
    }

    public Transform TransformTarget
    {
        get
        {
            return _fakeTransformTarget != null ? _fakeTransformTarget : _transformTarget;
        }
    }

    private bool _registeredOnExitScene;
    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }
    private void Awake()
    {
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;
    }

    /// <summary>
    /// Runs once, from the scene exit event or from OnDestroy, whichever comes first.
    /// </summary>
    private void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
        OnSceneWillExit();
    }
    public void SetSource(Vector3 source)
    {
        _sourcePos = source;
    }

    public void SetTarget(Vector3 target)
    {
        if (_hittable != null)
        {
            _hittable.onHittableDiedEvent -= HandleHittableDiedEvent;
        }
        _hittable = null;
        _transformTarget = null;
        _fakeTransformTarget = null;
        _destPos = target;
    }

    public void SetTarget(Transform target)
    {
        _transformTarget = target;

        // The Hittable is searched for in children first and then in parents, and its death event
        // redirects the projectile.
        if (target.GetComponentInChildren<Hittable>() != null)
        {
            _hittable = target.GetComponentInChildren<Hittable>();
            _hittable.onHittableDiedEvent += HandleHittableDiedEvent;
        }
        else if (target.GetComponentInParent<Hittable>() != null)
        {
            _hittable = target.GetComponentInParent<Hittable>();
            _hittable.onHittableDiedEvent += HandleHittableDiedEvent;
        }

        _fakeTransformTarget = null;
    }

    void HandleHittableDiedEvent(Hittable deadHittable)
    {
        deadHittable.onHittableDiedEvent -= HandleHittableDiedEvent;
        _transformTarget = null;
        _hittable = null;

        // The dead target's last position becomes the fixed destination, and the flight direction
        // is aimed at it from the current position.
        _destPos = deadHittable.transform.position;
        _noTargetForward = (_destPos - transform.position).normalized;
    }

    [Obsolete("Should not be used anymore ( code has not been updated )")]
    public void SetTarget(Transform target, Vector3 actualTargetPosition)
    {
        // Update then flies to actualTargetPosition as a fixed point; target is reported only
        // through TransformTarget.
        _transformTarget = null;
        _fakeTransformTarget = target;
        _destPos = actualTargetPosition;
    }
    public override void StartFx()
    {

        // Aims once from the source; a followed target is steered toward on each frame after this.
        Vector3 lookPosition = _transformTarget != null ? _transformTarget.position : _destPos;
        Vector3 deltaPos = lookPosition - _sourcePos;
        _noTargetForward = deltaPos.normalized;
        transform.position = _sourcePos;

        if (_additionalFx != null)
        {
            _additionalFx.StartFx();
        }

        _moving = true;
        _currentTimer = 0;
    }

    void Update()
    {
        if (InGameScene.Paused)
        {
            return;
        }


        _currentTimer += Time.deltaTime;
        // The timer starts at StartFx, and after 30 seconds of flight the projectile hits wherever
        // it is.
        if (_moving && _currentTimer >= _maxTimer)
        {
            Hit();
            return;
        }

        // With _continueMovingAfterHit the projectile keeps moving after Hit, but no hit is
        // checked again because _moving is false.
        if (_moving || _continueMovingAfterHit)
        {

            float step = _speed * Time.deltaTime;
            Vector3 newTargetPos;
            Vector3 forward;
            if (_transformTarget != null)
            {
                newTargetPos = _transformTarget.position;
                // Standing exactly on the target would give a zero direction, so that case counts
                // as a hit.
                if (newTargetPos != transform.position)
                {
                    forward = (newTargetPos - transform.position).normalized;//[TMA] this is a really bad implementation
                }
                else
                {
                    _destPos = newTargetPos;
                    Hit();
                    return;
                }
            }
            else
            {
                newTargetPos = _destPos;
                forward = _noTargetForward;
            }

            transform.position += forward * step;

            Vector3 currentPos = transform.position;

            // The dot product is at least 0 once the projectile is on or outside the sphere whose
            // diameter runs from source to target, which happens when it reaches or overshoots the
            // target. From (0,0,0) to (10,0,0): at x 9 it is 9·(-1) = -9, at 10 it is 0 and hits,
            // and at 10.5 it is 5.25.
            if (_moving && Vector3.Dot(currentPos - _sourcePos, currentPos - newTargetPos) >= 0)
            {
                _noTargetForward = forward;
                _destPos = newTargetPos;
                Hit();
            }
        }
    }

    private void Hit()
    {
        if (_transformTarget != null && _hittable != null)
        {
            _hittable.onHittableDiedEvent -= HandleHittableDiedEvent;
        }
        base.OnHitFxEvent();
        _transformTarget = null;

        // While an extra effect is still playing, the end event waits for its stop callback;
        // otherwise it is raised at once.
        if (_additionalFx != null && _additionalFx.Playing)
        {
            _additionalFx.StopFx(
                (GameObject fx) =>
                {
                    base.OnEndFxEvent();
                });
        }
        else
        {
            OnEndFxEvent();
        }

        _moving = false;
    }

}
