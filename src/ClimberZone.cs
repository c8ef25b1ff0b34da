/*
 * Destination zone for climbers that turns an earlier reservation into an occupied spot and
 * registers itself with the WaveManager on Start.
 */
using UnityEngine;

public class ClimberZone : DestinationZone
{
	[SerializeField]
	private bool isCover;

	public override Vector3 CharacterEntersTheDestinationZone(GameObject character)
	{
		// Entering uses up the reservation, so AvailablePositionCount stays the same: 3 free with
		// 1 reserved gives 2, and after entry 2 free with 0 reserved still gives 2. When no spot
		// is free, the first spot's position is returned.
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
		WaveManager instance = WaveManager.Instance;
		if (instance != null)
		{
			instance.registerADestinationZone(this);
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(base.transform.position, "ClimberDest.jpg", false);
	}
}
