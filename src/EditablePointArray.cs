// A list of points placed around an object: its own list (local to the object) or, with GameObjectChildren, its children.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EditablePointArray : MonoBehaviour, IEnumerable<Vector3>
{
	public List<Vector3> points = new List<Vector3>();

	[SerializeField]
	private bool _gameObjectChildren = false;

	public bool GameObjectChildren
	{
		get { return _gameObjectChildren; }
		set { _gameObjectChildren = value; }
	}

	public int Count
	{
		get { return _gameObjectChildren ? transform.childCount : points.Count; }
	}

	// World positions.
	public IEnumerator<Vector3> GetEnumerator()
	{
		for (int i = 0; i < Count; i++)
		{
			yield return _gameObjectChildren ? transform.GetChild(i).position : transform.TransformPoint(points[i]);
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
