/*
 * Shoot zone where a character takes a spot directly on entry, with no reservation step, and gives
 * it back explicitly on leaving. The spot index and the zone are stored in the character's
 * noStopShootSpot and noStopShootZone fields. When selected in the editor, it draws a line to the
 * first point of nextPath.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(EditablePointArray))]
public class NoStopShootZone : DestinationZone
{
	[SerializeField]
	private ValbezoPath _nextPath;

	public ValbezoPath nextPath
	{
		get
		{
			return _nextPath;
		}
	}

	/// <summary>
	/// Subscribes to the character's events before taking a spot, and returns Vector3.zero when
	/// none is free.
	/// </summary>
	public Vector3 CharacterEntersTheShootZone(GameObject character)
	{
		if (_availableShootSpots.Count > 0)
		{
			character.GetComponent<Character>().SomethingHappenToThisCharacter += SomethingHappenedToACharacterInTheShootingZone;
			return BlockAnEmptyPosition(character);
		}
		ValbezoDebug.LogError("There is no available position in this shoot zone!");
		return Vector3.zero;
	}

	/// <summary>
	/// Reverses CharacterEntersTheShootZone: it unsubscribes, empties the spot, resets both
	/// character fields and returns the index to the free set. It expects noStopShootSpot to hold a
	/// valid index.
	/// </summary>
	public void CharacterLeaveTheShootZone(GameObject character)
	{
		Character characterComponent = character.GetComponent<Character>();
		characterComponent.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
		int noStopShootSpot = characterComponent.shootProperties.noStopShootSpot;
		m_shootSpots[noStopShootSpot].character = null;
		characterComponent.shootProperties.noStopShootSpot = -1;
		characterComponent.shootProperties.noStopShootZone = null;
		_availableShootSpots.Add(noStopShootSpot);
	}

	/// <summary>
	/// Picks a spot the same way as the base BlockAnEmptyPosition, which this private method hides,
	/// but stores the index in noStopShootSpot and records this zone on the character.
	/// </summary>
	private Vector3 BlockAnEmptyPosition(GameObject character)
	{
		IEnumerator<int> enumerator = _availableShootSpots.GetEnumerator();
		enumerator.MoveNext();
		int spotIndex = enumerator.Current;
		Character characterComponent = character.GetComponent<Character>();
		characterComponent.shootProperties.noStopShootSpot = spotIndex;
		characterComponent.shootProperties.noStopShootZone = this;
		_availableShootSpots.Remove(spotIndex);
		ShootSpot shootSpot = m_shootSpots[spotIndex];
		m_shootSpots[spotIndex].character = character;
		return shootSpot.position;
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(base.transform.position, "NoStopShootZone.png", false);
	}

	private void OnDrawGizmosSelected()
	{
		if (_nextPath != null)
		{
			BaseSpline.SplineIterator iterator = _nextPath.Spline.GetIterator();
			// Reset moves the iterator to the start of the spline. That position is relative to
			// the path's transform, hence the added offset.
			iterator.Reset();
			Vector3 position = iterator.GetPosition() + _nextPath.transform.position;
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(base.transform.position, position);
			Gizmos.color = Color.red;
			Gizmos.DrawCube(position, Vector3.one);
		}
	}
}
