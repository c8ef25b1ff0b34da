// Destination zone where gunners stand and shoot; registers with the wave manager and keeps the cover feedbacks around it.
using System.Collections.Generic;
using UnityEngine;

public class ShootZone : DestinationZone
{
	private List<CoverFeedback> _coverFeedbacks = new List<CoverFeedback>();

	// The spot booked by ReserveASpot becomes an occupied spot.
	public override Vector3 CharacterEntersTheDestinationZone(GameObject character)
	{
		if (_availableShootSpots.Count > 0)
		{
			_reservedPosition--;
			return BlockAnEmptyPosition(character);
		}
		ValbezoDebug.LogError("There is no available position in this shoot zone!");
		return m_shootSpots[0].position;
	}

	protected override void ExtraStart()
	{
		WaveManager waveManager = WaveManager.Instance;
		if (waveManager != null)
		{
			waveManager.registerADestinationZone(this);
		}
	}

	public void RegisterCoverFeedback(CoverFeedback coverFeedback)
	{
		_coverFeedbacks.Add(coverFeedback);
	}

	// The covers have no effect to play in this build; the hit on a covered soldier is logged.
	public void LaunchCoverFeedback()
	{
		ValbezoDebug.Log("[ShootZone] " + name + " cover hit, " + _coverFeedbacks.Count + " cover feedback(s)");
	}
}
