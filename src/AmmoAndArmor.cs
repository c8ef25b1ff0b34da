/*
 * Declares ammunition and armor category enums and an interface that exposes a Mesh through a
 * read-only property.
 */
using UnityEngine;


public enum AmmoType{E_BULLET, E_PIERCING, E_EXPLOSIVE, E_INCENDIARY, E_BROKEN_BUILDING}

public enum HittableArmorType{E_ARMOR, E_INFANTRY, E_WOODEN, E_STRUCTURE}

public interface IMeshExposer
{
	Mesh OriginalMesh{get;}
}
