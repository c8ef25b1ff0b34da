// The studio's projectile effect base: keeps the hit and end callbacks of one flight and lets the projectile raise them.
using System;
using UnityEngine;

public abstract class AbstractProjectileFx : MonoBehaviour
{
	private Action<GameObject> _onEnd;
	private Action<GameObject> _onHit;

	// Starts the flight.
	public abstract void StartFx();

	public void StartFx(Action<GameObject> onEnd)
	{
		StartFx(onEnd, null);
	}

	public void StartFx(Action<GameObject> onEnd, Action<GameObject> onHit)
	{
		_onEnd = onEnd;
		_onHit = onHit;
		StartFx();
	}

	protected void OnHitFxEvent()
	{
		Action<GameObject> onHit = _onHit;
		_onHit = null;
		if (onHit != null)
		{
			onHit(gameObject);
		}
	}

	protected void OnEndFxEvent()
	{
		Action<GameObject> onEnd = _onEnd;
		_onEnd = null;
		if (onEnd != null)
		{
			onEnd(gameObject);
		}
	}

	// The scene is going away: the flight's callbacks are dropped so they reach no torn-down object.
	protected void OnSceneWillExit()
	{
		_onEnd = null;
		_onHit = null;
	}
}
