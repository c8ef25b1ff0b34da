// The studio's GameObject pool: copies of one prefab made up front under an owner, handed out and taken back.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Pool
{
	[SerializeField]
	private GameObject _prefab;
	// Copies made when the pool starts.
	[SerializeField]
	private int _size = 5;
	// An auto-disposable pool grows when every copy is in use, and each copy carries an AutoDisposablePooledObject that
	// sends it back here.
	[SerializeField]
	private bool _autoDisposablePool;

	private readonly List<GameObject> _free = new List<GameObject>();
	private readonly List<GameObject> _inUse = new List<GameObject>();
	private GameObject _owner;
	private Action<GameObject> _create;
	private Action<GameObject> _activate;
	private Action<GameObject> _deactivate;
	private bool _started;

	public GameObject Prefab
	{
		get { return _prefab; }
	}

	public bool Started
	{
		get { return _started; }
	}

	public bool AutoDisposablePool
	{
		get { return _autoDisposablePool; }
	}

	public static void ActivateBasicFunction(GameObject go)
	{
		go.SetActive(true);
	}

	public static void DeactivateBasicFunction(GameObject go)
	{
		go.SetActive(false);
	}

	// create runs once on each new copy, activate when it is handed out, deactivate when it comes back.
	// A second call does nothing.
	public void Start(GameObject owner, Action<GameObject> create, Action<GameObject> activate, Action<GameObject> deactivate)
	{
		if (_started)
		{
			return;
		}
		_started = true;
		_owner = owner;
		_create = create;
		_activate = activate;
		_deactivate = deactivate;
		if (_prefab == null)
		{
			return;
		}
		for (int i = 0; i < _size; i++)
		{
			_free.Add(CreateInstance());
		}
	}

	// Null when every copy is in use and the pool does not grow.
	public GameObject GetInstance()
	{
		GameObject go;
		if (_free.Count > 0)
		{
			go = _free[0];
			_free.RemoveAt(0);
		}
		else if (_autoDisposablePool && _started && _prefab != null)
		{
			go = CreateInstance();
		}
		else
		{
			return null;
		}
		_inUse.Add(go);
		_activate(go);
		return go;
	}

	public void DisposeInstance(GameObject go)
	{
		if (!_inUse.Remove(go))
		{
			return;
		}
		_deactivate(go);
		_free.Add(go);
	}

	// Takes back every copy in use for which the predicate is true.
	public void DisposeAll(Func<GameObject, bool> predicate)
	{
		foreach (GameObject go in _inUse.ToArray())
		{
			if (predicate(go))
			{
				DisposeInstance(go);
			}
		}
	}

	// Every copy, in use or not.
	public void ApplyOnAll(Action<GameObject> action)
	{
		foreach (GameObject go in _inUse.ToArray())
		{
			action(go);
		}
		foreach (GameObject go in _free.ToArray())
		{
			action(go);
		}
	}

	private GameObject CreateInstance()
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(_prefab);
		go.transform.parent = _owner.transform;
		AutoDisposablePooledObject autoDisposable = go.GetComponent<AutoDisposablePooledObject>();
		if (autoDisposable == null && _autoDisposablePool)
		{
			autoDisposable = go.AddComponent<AutoDisposablePooledObject>();
		}
		if (autoDisposable != null)
		{
			autoDisposable.Pool = this;
		}
		_create(go);
		return go;
	}
}
