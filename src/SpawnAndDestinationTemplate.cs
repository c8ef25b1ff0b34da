// Asset naming, in order of preference, the spawn point types and destination zone types a wave uses.
using System.Collections.Generic;
using UnityEngine;

public class SpawnAndDestinationTemplate : ScriptableObject
{
	public List<SpawnPoint.ESpawnPointType> preferedSpawnPointOrder = new List<SpawnPoint.ESpawnPointType>();
	public List<DestinationZone.EDestinationZoneType> preferedDestinationZoneOrder = new List<DestinationZone.EDestinationZoneType>();
}
