// The studio's straight-line mover: moves its object to a point at a set speed, then reports it has arrived.
using UnityEngine;

public class SimpleMover : MonoBehaviour
{
	public delegate void hasFinished(GameObject sender);

	public event hasFinished hasFinishedEvent;

	private Vector3 _destination;
	private float _speed;
	private bool _moving;

	// speed in units per second; the arrival is reported from a later Update.
	public void MoveTo(Vector3 destination, float speed)
	{
		_destination = destination;
		_speed = speed;
		_moving = true;
	}

	private void Update()
	{
		if (!_moving || InGameScene.Paused)
		{
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, _destination, _speed * Time.deltaTime);
		if (transform.position == _destination)
		{
			_moving = false;
			if (hasFinishedEvent != null)
			{
				hasFinishedEvent(gameObject);
			}
		}
	}
}
