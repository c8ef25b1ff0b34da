/*
 * Base for zones that hold a fixed set of spots read from an EditablePointArray and assign them to
 * characters. A character may reserve a spot first, then occupy one through BlockAnEmptyPosition.
 * An event listener on the character frees the spot or the reservation when the character dies,
 * ends climbing or is hit while frozen. Awake increments and Start decrements a static WaveManager
 * counter of zones that are awake but not started, and subclasses hook in through ExtraAwake and
 * ExtraStart.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(EditablePointArray))]
public abstract class DestinationZone : MonoBehaviour
{
	public enum EDestinationZoneType
	{
		E_SHOOT_ZONE_TYPE_NONE,
		E_SHOOT_ZONE_TYPE_LEFT,
		E_SHOOT_ZONE_TYPE_RIGHT,
		E_SHOOT_ZONE_TYPE_CENTER
	}

	/// <summary>
	/// Because this is a struct, spots are changed through the array element itself; changing a
	/// local copy would not stick.
	/// </summary>
	protected struct ShootSpot
	{
		public Vector3 position;

		public GameObject character;
	}

	[SerializeField]
	private EDestinationZoneType _shootZoneType;

	[SerializeField]
	private Character.ECharacterClass _characterClass;

	protected ShootSpot[] m_shootSpots;

	/// <summary>
	/// Spots promised by ReserveASpot but not yet occupied; they are subtracted from the free
	/// count.
	/// </summary>
	protected int _reservedPosition;

	public int m_DijsktraId = -1;

	/// <summary>
	/// Indices into m_shootSpots of the spots nobody occupies.
	/// </summary>
	protected HashSet<int> _availableShootSpots = new HashSet<int>();

	public EDestinationZoneType ShootZoneType
	{
		get
		{
			return _shootZoneType;
		}
	}

	public Character.ECharacterClass CharacterClass
	{
		get
		{
			return _characterClass;
		}
	}

	/// <summary>
	/// Free spots minus reservations; for example, 4 free and 1 reserved gives 3.
	/// </summary>
	public int AvailablePositionCount
	{
		get
		{
			return _availableShootSpots.Count - _reservedPosition;
		}
	}

	private void Awake()
	{
		WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted++;
		EditablePointArray pointArray = GetComponent<EditablePointArray>();
		pointArray.GameObjectChildren = false;
		m_shootSpots = new ShootSpot[pointArray.Count];
		int spotIndex = 0;
		// Each point becomes one spot that starts empty, and its index goes into the free set.
		foreach (Vector3 point in pointArray)
		{
			m_shootSpots[spotIndex].position = point;
			m_shootSpots[spotIndex].character = null;
			_availableShootSpots.Add(spotIndex);
			spotIndex++;
		}
		ExtraAwake();
	}

	private void Start()
	{
		WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted--;
		ExtraStart();
	}

	protected virtual void ExtraAwake()
	{
	}

	protected virtual void ExtraStart()
	{
	}

	/// <summary>
	/// Only counts the reservation and subscribes to the character's events; no spot index is
	/// chosen until the character enters.
	/// </summary>
	public void ReserveASpot(GameObject character)
	{
		if (AvailablePositionCount > 0)
		{
			_reservedPosition++;
			character.GetComponent<Character>().SomethingHappenToThisCharacter += SomethingHappenedToACharacterInTheShootingZone;
		}
		else
		{
			ValbezoDebug.LogError("There is no available position in this shoot zone!");
		}
	}

	/// <summary>
	/// Releases a reservation and the event subscription without touching any spot.
	/// </summary>
	public void CancelSpotReservation(Character ch)
	{
		_reservedPosition--;
		ch.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
	}

	public virtual Vector3 CharacterEntersTheDestinationZone(GameObject character)
	{
		ValbezoDebug.Log("CharacterEntersTheDestinationZone");
		return Vector3.zero;
	}

	/// <summary>
	/// For the three events that end a character's stay, this unsubscribes, then releases either
	/// the reservation (shootSpot still -1) or the occupied spot, setting shootSpot back to -1.
	/// </summary>
	public void SomethingHappenedToACharacterInTheShootingZone(GameObject character, Character.ECharacterEventType eEventType)
	{
		if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_DIED || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_END_CLIMBING || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HIT_WHEN_FROZEN)
		{
			Character characterComponent = character.GetComponent<Character>();
			characterComponent.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
			if (characterComponent.shootProperties.shootSpot == -1)
			{
				_reservedPosition--;
				return;
			}
			int shootSpot = characterComponent.shootProperties.shootSpot;
			m_shootSpots[shootSpot].character = null;
			_availableShootSpots.Add(shootSpot);
			characterComponent.shootProperties.shootSpot = -1;
		}
	}

	/// <summary>
	/// Requires a non-empty free set, which callers check first. It takes whichever index the
	/// HashSet enumerates first, an order HashSet does not define, then marks that spot occupied
	/// and records the index on the character.
	/// </summary>
	protected Vector3 BlockAnEmptyPosition(GameObject character)
	{
		IEnumerator<int> enumerator = _availableShootSpots.GetEnumerator();
		enumerator.MoveNext();
		int spotIndex = enumerator.Current;
		Character characterComponent = character.GetComponent<Character>();
		characterComponent.shootProperties.shootSpot = spotIndex;
		_availableShootSpots.Remove(spotIndex);
		ShootSpot shootSpot = m_shootSpots[spotIndex];
		m_shootSpots[spotIndex].character = character;
		return shootSpot.position;
	}
}
