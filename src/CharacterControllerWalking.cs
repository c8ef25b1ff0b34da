using System;

using UnityEngine;

using Pathfinding;

/// <summary>
/// Moves the character along the current path spline at speedProperties.Speed and picks the next
/// path, zone, tunnel, teleporter or ladder at the end.
/// </summary>
public class CharacterControllerWalking : AbstractCharacterController
{
	////////////////////////////////////////////////////////////////////////////
	// Methods
	////////////////////////////////////////////////////////////////////////////

	#region Methods

	private void OnEnable()
	{
		character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_WALKING;
		CurValbezoSpline.ThisPathHasBeenDestroyed += new ValbezoPath.HasBeenDestroyedCallback(HasBeenDestroyedCallback);
		// Calling Update here places the character on the spline on the very first frame instead
		// of one frame late.
		Update();
	}

	private void OnDisable()
	{
		CurValbezoSpline.ThisPathHasBeenDestroyed -= new ValbezoPath.HasBeenDestroyedCallback(HasBeenDestroyedCallback);
	}

	private void HasBeenDestroyedCallback(ValbezoPath destroyedNode)
	{
		// If the path under the character is destroyed, the character is killed with building
		// damage.
		character.Kill(DamageProperties.buildingDamages);
	}

	// Update is called once per frame
	void Update()
	{
		if (InGameScene.Paused) return;
		Vector3 prevPos = transform.position;
		GoOnSpline();
		ProcessWalkAnimation(prevPos);
	}

	private void GoOnSpline()
	{
		m_CursorOnSpline += character.speedProperties.Speed * Time.deltaTime;
		m_IterSpline.SetOffset(m_CursorOnSpline);
		Vector3 wRot = m_IterSpline.GetTangent();
		Vector3 wPos = m_IterSpline.GetPosition();
		// Right is the tangent turned 90 degrees about Y; m_WidthOffset in -1..1 sets the lateral
		// lane, e.g. 0.5 on a width-4 path gives 1 unit to the side.
		Vector3 wRight = (Quaternion.Euler(0, 90, 0) * wRot).normalized;
		transform.position = wPos
			+ m_WidthOffset * (wRight * CurValbezoSpline.SplineWidth * 0.5f);
        // Pitch is removed so characters stay upright on sloped splines.
        wRot.y = 0;
        transform.rotation = Quaternion.LookRotation(wRot, this.m_Up);
		
		// Overshoot past the spline's end is discarded, since ResetCurSpline restarts the cursor
		// at 0.
		if (m_CursorOnSpline >= CurValbezoSpline.Spline.Length)
		{ // the spline is finished for that character, we go to next path
			GoToNextPath();
		}
	}

	public void GoDirectlyToEndSpline()
	{
		// Unlike GoOnSpline, pitch is kept here because wRot.y is not cleared.
		m_CursorOnSpline = CurValbezoSpline.Spline.Length;
		m_IterSpline.SetOffset(m_CursorOnSpline);
		Vector3 wRot = m_IterSpline.GetTangent();
		Vector3 wPos = m_IterSpline.GetPosition();
		Vector3 wRight = (Quaternion.Euler(0, 90, 0) * wRot).normalized;
		transform.position = wPos
			+ m_WidthOffset * (wRight * CurValbezoSpline.SplineWidth * 0.5f);
		transform.rotation = Quaternion.LookRotation(wRot, this.m_Up);
		
		if (m_CursorOnSpline >= CurValbezoSpline.Spline.Length)
		{ // the spline is finished for that character, we go to next path
			GoToNextPath();
		}
	}

	public Vector3 GetPosition()
	{
		Vector3 wPos = m_IterSpline.GetPosition();
		Vector3 wRot = m_IterSpline.GetTangent();
		Vector3 wRight = (Quaternion.Euler(0, 90, 0) * wRot).normalized;
		wPos += wRight * (m_WidthOffset * CurValbezoSpline.SplineWidth * 0.5f);
		return wPos;
	}
	
	void GoToNextPath()
	{
		bool lFinishByALadder = _CurValbezoSpline.FinishByALadder;
		bool lLadderIsShort = _CurValbezoSpline.LadderIsShort;
		bool lGoThroughTunnel = false;
		bool lGoThroughTeleporter = false;

		/////////////////////////////////
		// keep this position in cache for future references
		BaseSpline.SplineIterator lReversIterator = _CurValbezoSpline.Spline.GetReverseIterator();
		lReversIterator.SetTransform(CurValbezoSpline.transform);
		Vector3 lKeepThisPositionWeAreGoingToCache = lReversIterator.GetPosition();

		/////////////////////////////////
		// when we detect a shootzone, we go to it
		DestinationZone destinationForcedToFollow = null;
		DestinationZone[] shootZoneOnHisWay = CurValbezoSpline.ShootZones;
		if (shootZoneOnHisWay.Length > 0)
		{ // the path is joining a shoot zone, we go to it
			// check if the character enter this shoot zone
			foreach (DestinationZone currentShootZone in shootZoneOnHisWay)
			{
				// Only the zone this character already booked counts; other zones on the path are
				// passed by.
				if (character.shootProperties.shootZoneDestination == currentShootZone)
				{ // if the current shoot zone is equal to our current path destination shoot zone
					destinationForcedToFollow = currentShootZone;
					break;
				}
			}
		}
		// if a destination zone follows and the zone is valid
		if (destinationForcedToFollow != null)
		{
			GoToDestinationZone(destinationForcedToFollow);
		}
		else
		{ // regular case, the character goes on a new ValbezoPath
			ValbezoPath[] lNextPaths = CurValbezoSpline.NextPaths;
			ValbezoPath[] lTunnelPaths = CurValbezoSpline.GoToTunnel;
			ValbezoPath[] lTeleportPaths = CurValbezoSpline.GoToTeleport;
			
			// A path with no exits sends the character back to its start path with no transition.
			if (lNextPaths.Length == 0 && lTeleportPaths.Length == 0 && lTunnelPaths.Length == 0)
			{ // there is no path following, we go back to the start
				CurValbezoSpline = _StartValbezoSpline;
				ResetCurSpline();
				return;
			}
			ValbezoPath lPathBeforeComputation = CurValbezoSpline;
			
			// Teleporter characters are routed through teleporter links; the others are not.
			CurValbezoSpline = CurValbezoSpline.ComputeNextDestination(character.shootProperties.shootZoneDestination.m_DijsktraId, character.characterType == Character.ECharacterType.E_CHAR_TYPE_TELEPORTER);
			if (CurValbezoSpline == null)
			{ // the dijsktra algorithm did not find a path to go to .... we need a detour
				// as the character will be redirected toward a detour shoot zone, we cancel the spot reservation from the original desired destination
				character.shootProperties.shootZoneDestination.CancelSpotReservation(character);

				// The loop stops at the first reachable detour zone that has a free spot and
				// reserves that spot.
				for (int i = 0; CurValbezoSpline == null && i < DetourShootZone.DetourShootZoneList.Count; ++i)
				{
					if (DetourShootZone.DetourShootZoneList[i].AvailablePositionCount > 0)
					{
						CurValbezoSpline = lPathBeforeComputation.ComputeNextDestination(DetourShootZone.DetourShootZoneList[i].m_DijsktraId, character.characterType == Character.ECharacterType.E_CHAR_TYPE_TELEPORTER);
						if (CurValbezoSpline != null)
						{ // this detour shoot zone can be reached, we reserve a spot in it
							DetourShootZone.DetourShootZoneList[i].ReserveASpot(gameObject);
							character.shootProperties.shootZoneDestination = DetourShootZone.DetourShootZoneList[i];
						}
					}
				}

				// The detour zone is on the path just left, so the character enters it directly.
				if (CurValbezoSpline != null && CurValbezoSpline == lPathBeforeComputation)
				{
					GoToDestinationZone(character.shootProperties.shootZoneDestination);
					character.controller.SetNextController<CharacterControllerWalkingBetweenTwoPaths>();
					return;
				}
				else if (CurValbezoSpline == null)
				{
					ValbezoDebug.LogError("[Path] The character " + gameObject + " was not able to find a DetourShootZone from " + lPathBeforeComputation);
					// As a last resort a random next path is taken even though it may not reach
					// any shoot zone; with no plain next path, the character goes back to its start
					// path as on a path with no exit.
					if (lNextPaths.Length == 0)
					{
						CurValbezoSpline = _StartValbezoSpline;
						ResetCurSpline();
						return;
					}
					CurValbezoSpline = lNextPaths[UnityEngine.Random.Range(0, lNextPaths.Length)];
				}
			}
			if (CurValbezoSpline == null)
			{
				ValbezoDebug.LogError("[Path] Following Path Undefined !");
				return;
			}

			if (character.characterType == Character.ECharacterType.E_CHAR_TYPE_TELEPORTER)
			{
				foreach (ValbezoPath teleport in lTeleportPaths)
				{
					if (CurValbezoSpline == teleport)
					{
						lGoThroughTeleporter = true;
						break;
					}
				}
			}
			else
			{
				foreach (ValbezoPath tunnel in lTunnelPaths)
				{
					if (CurValbezoSpline == tunnel)
					{
						lGoThroughTunnel = true;
						break;
					}
				}
			}

			// The iterator is reset only after the path and kind of link are chosen, so wCurPos is
			// the start of the new path.
			ResetCurSpline();
			Vector3 wCurPos = m_IterSpline.GetPosition();

			if (lGoThroughTeleporter)
			{
				CharacterControllerEnterTeleport ccet = character.controller.GetController<CharacterControllerEnterTeleport>();
				ccet.SetTeleportPosition(wCurPos);
				character.controller.SetNextController<CharacterControllerEnterTeleport>();
			}
			else if (lGoThroughTunnel)
			{
				CharacterControllerInTunnel ccit = character.controller.GetController<CharacterControllerInTunnel>();
				// The duration comes from the path being left, not from the tunnel path itself.
				ccit.SetDuration(lPathBeforeComputation.TunnelDuration);
				character.controller.SetNextController<CharacterControllerInTunnel>();
			}
			else if (lFinishByALadder)
			{
				CharacterControllerWalkingBetweenTwoPaths ccwp = character.controller.GetController<CharacterControllerWalkingBetweenTwoPaths>();
				// The walk-between controller is also set up before the ladder, with the gap
				// between the old path's end and the new path's start.
				ccwp.Init(GetPosition(), m_IterSpline.GetTangent(), (wCurPos - lKeepThisPositionWeAreGoingToCache).magnitude);
				CharacterControllerClimbingLadder cccl = character.controller.GetController<CharacterControllerClimbingLadder>();
				cccl.LadderIsShort = lLadderIsShort;
				character.controller.SetNextController<CharacterControllerClimbingLadder>();
			}
			else
			{
				CharacterControllerWalkingBetweenTwoPaths ccwp = character.controller.GetController<CharacterControllerWalkingBetweenTwoPaths>();
				ccwp.Init(GetPosition(), m_IterSpline.GetTangent(), (wCurPos - lKeepThisPositionWeAreGoingToCache).magnitude);
				character.controller.SetNextController<CharacterControllerWalkingBetweenTwoPaths>();
			}
		}
	}

	void GoToDestinationZone(DestinationZone destZone)
	{
		// Entering the zone claims the slot and gives its standing point; the character walks
		// there and then faces the Yeti on the flat.
		Vector3 initPos = destZone.CharacterEntersTheDestinationZone(gameObject);
		Vector3 wCurPos = transform.position;
		CharacterControllerWalkingBetweenTwoPaths ccwp = character.controller.GetController<CharacterControllerWalkingBetweenTwoPaths>();
		Vector3 toYeti = (Yeti.Instance.transform.position - initPos);
		toYeti.y = 0.0f;
		ccwp.Init(initPos, toYeti.normalized, (initPos - wCurPos).magnitude);
		character.controller.SetNextController<CharacterControllerWalkingBetweenTwoPaths>();
	}

	void ResetCurSpline()
	{
		m_CursorOnSpline = 0f;
		m_IterSpline = CurValbezoSpline.Spline.GetIterator();
		m_IterSpline.SetTransform(CurValbezoSpline.transform);
	}

	public override void SpecificOnPause() 
	{
		if (character != null && character.Child != null)
		{
			character.Child.animation[character.walkProperties.CurrentAnimationName].speed = 0;
		}
	}
	public override void SpecificOnResume() 
	{ 
		if (character != null && character.Child != null)
		{
			character.Child.animation[character.walkProperties.CurrentAnimationName].speed = 1;
		}
	}

	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Properties
	////////////////////////////////////////////////////////////////////////////

	#region Properties
	public ValbezoPath Spline
	{
		get
		{ return _StartValbezoSpline; }
		set
		{ // this setter must be called before the controller is set
			// Logs when set while enabled, since the path event subscription would then not be
			// moved over; the assignment still goes ahead.
			if (enabled)
			{
				ValbezoDebug.LogError("[CharacterControllerWalking] This should be called before setting the controller!");
			}
			_StartValbezoSpline = value;
			_CurValbezoSpline = value;
			ResetCurSpline();
		}
	}

	public ValbezoPath getCurrentValbezoPath()
	{   return _CurValbezoSpline;    }

	public BaseSpline.SplineIterator IterSpline
	{
		get
		{ return m_IterSpline; }
	}

	private ValbezoPath CurValbezoSpline
	{
		get
		{ return _CurValbezoSpline; }
		set
		{
			// The destroyed-path handler is moved to the new path only while enabled; when
			// disabled, OnEnable subscribes to whichever path is current.
			if (enabled && _CurValbezoSpline != null)
			{
				_CurValbezoSpline.ThisPathHasBeenDestroyed -= new ValbezoPath.HasBeenDestroyedCallback(HasBeenDestroyedCallback);
				_CurValbezoSpline = value;
				if (_CurValbezoSpline != null)
				{
					_CurValbezoSpline.ThisPathHasBeenDestroyed += new ValbezoPath.HasBeenDestroyedCallback(HasBeenDestroyedCallback);
				}
			}
			else
			{
				_CurValbezoSpline = value;
			}
		}
	}
	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Attributes
	////////////////////////////////////////////////////////////////////////////

	#region Attributes
	private ValbezoPath _StartValbezoSpline = null;
    private BaseSpline.SplineIterator m_IterSpline;
    private ValbezoPath _CurValbezoSpline = null;
    private float m_CursorOnSpline;
    public float m_WidthOffset;
    public Vector3 m_Up = Vector3.up;
    #endregion
}
