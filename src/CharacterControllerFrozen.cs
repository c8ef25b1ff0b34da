/*
 * Freezes the character for FreezeTime seconds: on activation it swaps the renderer from
 * hitProperties.MeshToFreeze to a frozen material, shows the ice block, starts the during-freeze
 * effect and stops every animation state on its current frame. Update counts unpaused time, then
 * plays the end effect and returns to TypeOfPreviousController; that switch runs OnDisable, which
 * undoes the visual changes. TypeOfPreviousController and FreezeTime are read while the state
 * runs, so they are set before it is entered.
 */
using System;

using UnityEngine;

public class CharacterControllerFrozen : AbstractCharacterController
{
	////////////////////////////////////////////////////////////////////////////
	// Methods
	////////////////////////////////////////////////////////////////////////////

	#region Methods

	private void OnEnable()
	{
		_currentFrozenTime = 0.0f;

		_rendererToReplaceMaterial = character.hitProperties.MeshToFreeze;
		if (_frozenReplacementMaterial != null && _rendererToReplaceMaterial != null)
		{
			_oldMaterial = _rendererToReplaceMaterial.material;
			_rendererToReplaceMaterial.material = _frozenReplacementMaterial;
		}
		else
		{
			// A null _oldMaterial marks that no swap took place, so OnDisable leaves the
			// renderer's material alone.
			_oldMaterial = null;
		}

		if (_iceblockObject != null)
		{
			_iceblockObject.SetActive(true);
		}
		if (_duringFreezeFx != null)
		{
			_duringFreezeFx.gameObject.SetActive(true);
			// Each effect hides its own GameObject when it finishes, so nothing else has to
			// deactivate it.
			_duringFreezeFx.StartFx((_fx) =>
			{
				_fx.gameObject.SetActive(false);
			});
		}

		// Stop every animation on its current frame
		foreach (AnimationState curAnim in character.Child.animation)
		{
			curAnim.speed = 0.0f;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (InGameScene.Paused) return;
		_currentFrozenTime += Time.deltaTime;
		if (_currentFrozenTime >= _freezeTime)
		{
			if (_duringFreezeFx != null && _duringFreezeFx.Playing)
			{
				_duringFreezeFx.StopFx();
			}
			if (_endFreezeFx != null)
			{
				_endFreezeFx.gameObject.SetActive(true);
				_endFreezeFx.StartFx((_fx) =>
				{
					_fx.gameObject.SetActive(false);
				});
			}

			// Leaving this state runs OnDisable, which hides the ice block and restores the material and
			// animation speeds.
			character.controller.SetNextController(TypeOfPreviousController);
		}
	}

	private void OnDisable()
	{
		if (_duringFreezeFx != null && _duringFreezeFx.Playing)
		{
			// While the still-playing effect is stopped it is moved under the character's parent,
			// and the stop callback puts it back under its original parent once the stop
			// completes.
			Transform oldParent = _duringFreezeFx.transform.parent;
			_duringFreezeFx.transform.parent = transform.parent;
			_duringFreezeFx.StopFx((fx) =>
			{
				fx.transform.parent = oldParent;
			});
		}
		if (_oldMaterial != null)
		{
			_rendererToReplaceMaterial.material = _oldMaterial;
		}
		if (_iceblockObject != null)
		{
			_iceblockObject.SetActive(false);
		}

		// reset the state to their previous one
		foreach (AnimationState curAnim in character.Child.animation)
		{
			// Every state is set to speed 1 rather than to the speed it had before the freeze.
			curAnim.speed = 1.0f;
		}
	}
		
	/// <summary>
	/// Nothing is needed on pause: Update already returns while paused and the animations are held
	/// at speed 0.
	/// </summary>
	public override void SpecificOnPause() { }
	public override void SpecificOnResume() { }

	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Properties
	////////////////////////////////////////////////////////////////////////////

	#region Properties

	public System.Type TypeOfPreviousController
	{
		get { return _typeOfPreviousController; }
		set { _typeOfPreviousController = value; }
	}

	public float FreezeTime
	{
		get { return _freezeTime; }
		set { _freezeTime = value; }
	}

	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Attributes
	////////////////////////////////////////////////////////////////////////////

	#region Attributes
	private float _freezeTime = 1.0f;

	[SerializeField]
	private Material _frozenReplacementMaterial;
	[SerializeField]
	private GameObject _iceblockObject;
	[SerializeField]
	private SimpleFx _duringFreezeFx;
	[SerializeField]
	private SimpleFx _endFreezeFx;

	private Material _oldMaterial;
	private Renderer _rendererToReplaceMaterial;

	private System.Type _typeOfPreviousController = null;
	private float _currentFrozenTime = 0.0f;
	
	#endregion
}
