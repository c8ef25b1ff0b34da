// The studio's ordered pool: a pool whose copies in use are addressed by index, the first NbInUseInstance of them shown.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OrderedPoolWrapper : Pool
{
	private readonly List<GameObject> _ordered = new List<GameObject>();

	// Takes copies from the pool up to the index; null when the pool cannot give one.
	public GameObject this[int index]
	{
		get
		{
			while (_ordered.Count <= index)
			{
				GameObject go = GetInstance();
				if (go == null)
				{
					return null;
				}
				_ordered.Add(go);
			}
			return _ordered[index];
		}
	}

	// Copies past this count go back to the pool.
	public int NbInUseInstance
	{
		get { return _ordered.Count; }
		set
		{
			while (_ordered.Count > value)
			{
				DisposeInstance(_ordered[_ordered.Count - 1]);
				_ordered.RemoveAt(_ordered.Count - 1);
			}
		}
	}
}
