// Base of everything that can be hit (yeti, soldiers, crates, bunker, scenery): hit points, damage, healing and death.
using System;
using UnityEngine;

public class Hittable : MonoBehaviour
{
	[Serializable]
	public class HitPointProperties
	{
		public int maxHitPoint = 1;

		[SerializeField]
		private int _hitPoint = 1;

		// Damage of shots already on their way (VirtualHitPoint = hitPoint minus this); landed hits take it back.
		private float _incomingDamage;

		// Set once the death has been handled; any hit point value above 0 clears it.
		private bool _dead;

		public int hitPoint
		{
			get { return _hitPoint; }
			set
			{
				_hitPoint = value;
				if (value > 0)
				{
					_dead = false;
				}
			}
		}

		public float VirtualHitPoint
		{
			get { return _hitPoint - _incomingDamage; }
			set { _incomingDamage = _hitPoint - value; }
		}

		public float HitPointRatio
		{
			get { return (float)_hitPoint / maxHitPoint; }
		}

		public void ResetHitPoint()
		{
			hitPoint = maxHitPoint;
			_incomingDamage = 0f;
		}

		internal bool Dead
		{
			get { return _dead; }
			set { _dead = value; }
		}

		internal void TakeDamage(int damage)
		{
			_hitPoint = Mathf.Max(0, _hitPoint - damage);
			_incomingDamage = Mathf.Max(0f, _incomingDamage - damage);
		}
	}

	[Serializable]
	public class ScoreProperties
	{
		public bool participateInScore = false;
		public int numberOfPoint = 0;
	}

	public static event Action<Hittable> onHittableDiedGlobalEvent;
	public event Action<Hittable> onHittableDiedEvent;
	public event Action<Hittable> HitPointHasChanged;

	public HitPointProperties hitPointProperties = new HitPointProperties();
	public ScoreProperties scoreProperties = new ScoreProperties();

	// False makes every Hit do nothing (a Kill still kills).
	public bool takesDamage = true;

	public bool IsAlive
	{
		get { return hitPointProperties.hitPoint > 0; }
	}

	// The damage is rolled between DamageMin and DamageMax; soldiers take the frenzy multiplier while a frenzy runs.
	// SpecificHit runs on every hit, the fatal one too, before the death.
	public void Hit(DamageProperties damage)
	{
		if (!takesDamage || hitPointProperties.Dead)
		{
			return;
		}

		float amount = UnityEngine.Random.Range(damage.DamageMin, damage.DamageMax);
		if (this is Character && PowerUpManager.Instance != null)
		{
			amount *= PowerUpManager.Instance.FrenzyMultiplier;
		}
		hitPointProperties.TakeDamage(Mathf.RoundToInt(amount));

		SpecificHit(damage);
		RaiseHitPointHasChanged();

		if (!IsAlive)
		{
			Die(damage);
		}
	}

	public void Kill(DamageProperties damage)
	{
		if (hitPointProperties.Dead)
		{
			return;
		}

		hitPointProperties.TakeDamage(hitPointProperties.hitPoint);
		RaiseHitPointHasChanged();
		Die(damage);
	}

	// A dead hittable is not healed (ResurectWithRatio brings it back).
	public void Heal(int amount)
	{
		if (!IsAlive)
		{
			return;
		}

		hitPointProperties.hitPoint = Mathf.Min(hitPointProperties.hitPoint + amount, hitPointProperties.maxHitPoint);
		RaiseHitPointHasChanged();
	}

	public void ResurectWithRatio(float ratio)
	{
		hitPointProperties.hitPoint = Mathf.RoundToInt(ratio * hitPointProperties.maxHitPoint);
		hitPointProperties.VirtualHitPoint = hitPointProperties.hitPoint;
		SpecificResurrect();
		RaiseHitPointHasChanged();
	}

	public virtual void SpecificHit(DamageProperties info)
	{
	}

	public virtual void SpecificDeath(DamageProperties info)
	{
	}

	public virtual void SpecificResurrect()
	{
	}

	// Runs once per death, whether it comes from Hit or Kill (or a Kill made inside SpecificHit).
	private void Die(DamageProperties damage)
	{
		if (hitPointProperties.Dead)
		{
			return;
		}
		hitPointProperties.Dead = true;

		SpecificDeath(damage);

		if (onHittableDiedEvent != null)
		{
			onHittableDiedEvent(this);
		}
		if (onHittableDiedGlobalEvent != null)
		{
			onHittableDiedGlobalEvent(this);
		}
	}

	private void RaiseHitPointHasChanged()
	{
		if (HitPointHasChanged != null)
		{
			HitPointHasChanged(this);
		}
	}
}
