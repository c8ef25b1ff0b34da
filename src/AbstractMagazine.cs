// The studio's weapon magazine base: the shell count, and the events a weapon's gauge and statistics listen to.
using System;
using UnityEngine;

[Serializable]
public abstract class AbstractMagazine
{
	[Serializable]
	public class MagazineProperties
	{
		public int maxShells = 1;
		public int currentNbShells;

		public bool Empty
		{
			get { return currentNbShells <= 0; }
		}

		// Fills the magazine.
		public void Reload()
		{
			currentNbShells = maxShells;
		}
	}

	public MagazineProperties magazineProperties = new MagazineProperties();

	public event Action BulletHasBeenUsed;
	// The reload or cooldown progress (0 to 1); exactly 0 means idle.
	public event Action<float> CooldownProgress;

	protected void BulletHasBeenUsedEvent()
	{
		if (BulletHasBeenUsed != null)
		{
			BulletHasBeenUsed();
		}
	}

	protected void CooldownProgressEvent(float progress)
	{
		if (CooldownProgress != null)
		{
			CooldownProgress(progress);
		}
	}
}
