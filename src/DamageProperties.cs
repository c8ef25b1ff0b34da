// What a hit does: a damage between DamageMin and DamageMax, and the kind of ammunition.
using System;

[Serializable]
public class DamageProperties
{
	public float DamageMin = 1f;
	public float DamageMax = 1f;
	public AmmoType ammoType = AmmoType.E_BULLET;

	// Enough to kill anything (collapsing paths, wind, collected crates).
	public static DamageProperties buildingDamages
	{
		get
		{
			DamageProperties damage = new DamageProperties();
			damage.DamageMin = 1000000f;
			damage.DamageMax = 1000000f;
			damage.ammoType = AmmoType.E_BROKEN_BUILDING;
			return damage;
		}
	}
}
