/*
 * Drives a filled UISprite as a cooldown gauge for one source picked in the inspector: a weapon
 * when _eWeapon is set, otherwise the sneeze or triangle power. OnEnable subscribes to that
 * source's cooldown progress event and resets the fill, and OnDisable removes the same handlers.
 * Non-zero progress values set the fill, and a zero value marks the cooldown as over, resetting
 * fill and tint once. A weapon's shot attempt during cooldown tints the gauge red and plays the
 * animation, and Update turns it white again when the animation stops.
 */
using UnityEngine;
public class LoadingPower : MonoBehaviour {
	public enum ESuperPower
	{
		E_SNEEZE = 0,
		E_TRIANGLE,
		E_NONE
	}
	
	[SerializeField] bool _changeColor = false;
	[SerializeField] UnityEngine.Animation _animation;
	[SerializeField] bool _invertFilling = false;
	[SerializeField] Color _color = Color.white;
	bool _changeOnce = false;
	bool _changeBackgroundOnce = false;
	bool _shouldChangeColor = false;
	[SerializeField] UISprite _filledSprite;
	[SerializeField] AbstractWeapon.EWeapon _eWeapon = AbstractWeapon.EWeapon.E_NONE;
	[SerializeField] LoadingPower.ESuperPower _superPowerType = LoadingPower.ESuperPower.E_NONE;
	
	void OnEnable()
	{
		// A weapon wins over a superpower, since the superpower branches need _eWeapon to be
		// E_NONE; if both are E_NONE nothing is subscribed and the gauge never moves.
		if( _eWeapon == AbstractWeapon.EWeapon.E_NONE && _superPowerType == ESuperPower.E_SNEEZE )
		{
			Sneeze.Instance.CooldownProgressEvent += WeaponCooldownProgress;
		}
		else if( _eWeapon == AbstractWeapon.EWeapon.E_NONE && _superPowerType == ESuperPower.E_TRIANGLE )
		{
			Triangle.Instance.CooldownProgressEvent += WeaponCooldownProgress;
		}
		else if( _eWeapon != AbstractWeapon.EWeapon.E_NONE )
		{
			AbstractWeapon weapon = AbstractWeapon.GetInstance(_eWeapon);
			weapon.Magazine.CooldownProgress += WeaponCooldownProgress;
			weapon.TryToShootDuringCoolDown += TryToShootDuringCoolDown;
		}
		
		// Starts in the same ready state that a zero progress value sets: full, or empty when
		// inverted.
		_filledSprite.fillAmount = _invertFilling? 0.0f : 1.0f;
	}
	
	void OnDisable()
	{
		if( _eWeapon == AbstractWeapon.EWeapon.E_NONE && _superPowerType == ESuperPower.E_SNEEZE )
		{
			Sneeze.Instance.CooldownProgressEvent -= WeaponCooldownProgress;
		}
		else if( _eWeapon == AbstractWeapon.EWeapon.E_NONE && _superPowerType == ESuperPower.E_TRIANGLE )
		{
			Triangle.Instance.CooldownProgressEvent -= WeaponCooldownProgress;
		}
		else if( _eWeapon != AbstractWeapon.EWeapon.E_NONE ) 
		{
			AbstractWeapon weapon = AbstractWeapon.GetInstance(_eWeapon);
			// Handlers are removed only when GetInstance still returns a weapon.
			if( weapon != null )
			{
				weapon.Magazine.CooldownProgress -= WeaponCooldownProgress;
				weapon.TryToShootDuringCoolDown -= TryToShootDuringCoolDown;
			}
		}
	}
	
	void TryToShootDuringCoolDown()
	{
		// The red flash happens only with an animation assigned, because Update waits for that
		// animation to stop before restoring white.
		if( _animation != null )
		{
			_filledSprite.color = Color.red;
			_animation.Play();
			_shouldChangeColor = true;
		}
	}
	
	void Update()
	{
		// _shouldChangeColor limits the reset to the first frame after the flash ends, so Update
		// does not force white on every frame.
		if( _shouldChangeColor && !_animation.isPlaying )
		{
			_shouldChangeColor = false;
			_filledSprite.color = Color.white;
		}
	}
	
	void WeaponCooldownProgress( float percent )
	{
		// Any non-zero value sets the fill, e.g. 0.3 gives 0.3, or 0.7 when inverted, and clears
		// _changeOnce so the next zero resets again.
		if( percent != 0.0f)
		{
			_changeOnce = false;
			_filledSprite.fillAmount = _invertFilling? 1.0f - percent : percent;
			// The white reset runs once per cooldown, on its first non-zero value, not on every
			// tick.
			if( _changeColor && !_changeBackgroundOnce)
			{
				_changeBackgroundOnce = true;
				_filledSprite.color = Color.white; 
			}
		}
		else if( !_changeOnce )
		{
			// Repeated zeros are skipped through _changeOnce; the ready state restores the full
			// fill and, with _changeColor, the ready tint _color.
			_changeBackgroundOnce = false;
			_changeOnce = true;
			_filledSprite.fillAmount = _invertFilling? 0.0f : 1.0f;
			if( _changeColor )
			{
				_filledSprite.color = _color;
			}
		}
	}
}
