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
	/// Characters that reserved a spot but have not yet arrived.
	/// </summary>
	protected int _reservedPosition;

	public int m_DijsktraId = -1;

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
	/// Free spots minus pending reservations. For example, 5 points with 1 occupied and 2 reserved
	/// leave 2.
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
		// Paired with the decrement in Start.
		WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted++;
		EditablePointArray component = GetComponent<EditablePointArray>();
		component.GameObjectChildren = false;
		m_shootSpots = new ShootSpot[component.Count];
		int num = 0;
		foreach (Vector3 item in component)
		{
			m_shootSpots[num].position = item;
			m_shootSpots[num].character = null;
			_availableShootSpots.Add(num);
			num++;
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
	/// Subscribing here lets the reservation be released if the character dies or stops climbing
	/// before arriving.
	/// </summary>
	public void ReserveASpot(GameObject character)
	{
		if (AvailablePositionCount > 0)
		{
			_reservedPosition++;
			Character component = character.GetComponent<Character>();
			component.SomethingHappenToThisCharacter += SomethingHappenedToACharacterInTheShootingZone;
		}
		else
		{
			ValbezoDebug.LogError("There is no available position in this shoot zone!");
		}
	}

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
	/// Releases on kill, end of climbing, or a hit while frozen. shootSpot == -1 means the
	/// character only held a reservation; otherwise its spot becomes free again.
	/// </summary>
	public void SomethingHappenedToACharacterInTheShootingZone(GameObject character, Character.ECharacterEventType eEventType)
	{
		if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_DIED || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_END_CLIMBING || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HIT_WHEN_FROZEN)
		{
			Character component = character.GetComponent<Character>();
			component.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
			if (component.shootProperties.shootSpot == -1)
			{
				_reservedPosition--;
				return;
			}
			int shootSpot = component.shootProperties.shootSpot;
			m_shootSpots[shootSpot].character = null;
			_availableShootSpots.Add(shootSpot);
			component.shootProperties.shootSpot = -1;
		}
	}

	/// <summary>
	/// Takes whichever index the HashSet enumerates first, with no ordering guarantee. Callers
	/// check that _availableShootSpots is not empty.
	/// </summary>
	protected Vector3 BlockAnEmptyPosition(GameObject character)
	{
		IEnumerator<int> enumerator = _availableShootSpots.GetEnumerator();
		enumerator.MoveNext();
		int current = enumerator.Current;
		Character component = character.GetComponent<Character>();
		component.shootProperties.shootSpot = current;
		_availableShootSpots.Remove(current);
		ShootSpot shootSpot = m_shootSpots[current];
		m_shootSpots[current].character = character;
		return shootSpot.position;
	}
}
