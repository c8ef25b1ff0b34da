// The studio's in-game cursor: turns the finger's screen position into what it points at in the world (enemy, crate, ground).
using UnityEngine;

public class InGameCursor
{
	private static InGameCursor _instance;

	private Camera _camera;

	public static InGameCursor Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new InGameCursor();
			}
			return _instance;
		}
	}

	public Vector2 ScreenSpacePosition { get; private set; }
	// Screen pixels from the centre of the screen.
	public Vector2 CenteredScreenSpacePosition { get; private set; }
	public Vector2 CenteredScreenSpacePositionOnBeganGesture { get; private set; }

	public bool IsOnGround { get; private set; }
	public Vector3 PositionOnClosestGround { get; private set; }

	public Hittable ClosestHittable { get; private set; }
	public bool IsOnHittable { get { return ClosestHittable != null; } }
	// A hittable that is not a soldier stands still: a shot at it flies to the ground point instead of homing.
	public bool IsOnHittableGround { get { return IsOnHittable && !(ClosestHittable is Character); } }

	// The contextual power under the finger is a loot crate: a tap collects it.
	public Crate ClosestContextualPower { get; private set; }
	public bool IsOnContextualPower { get { return ClosestContextualPower != null; } }
	public bool WasOnContextualPowerOnBeganGesture { get; private set; }

	public void Init(Camera camera)
	{
		_camera = camera;
	}

	// Casts the camera ray through the screen point. Every collider it meets counts: the nearest one of an alive enemy or
	// scenery hittable (not the yeti or its bunker) is the closest hittable, the nearest one of an alive crate the contextual
	// power, the nearest solid one that belongs to no hittable the ground; with none, the terrain height, else the y = 0 plane.
	public void ComputeInGameTarget(Vector2 screenPosition)
	{
		ScreenSpacePosition = screenPosition;
		CenteredScreenSpacePosition = screenPosition - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		ClosestHittable = null;
		ClosestContextualPower = null;
		IsOnGround = false;
		if (_camera == null)
		{
			return;
		}

		Ray ray = _camera.ScreenPointToRay(screenPosition);
		float hittableDistance = float.MaxValue;
		float crateDistance = float.MaxValue;
		float groundDistance = float.MaxValue;
		foreach (RaycastHit hit in Physics.RaycastAll(ray))
		{
			Hittable hittable = hit.collider.GetComponentInParent<Hittable>();
			if (hittable == null)
			{
				if (!hit.collider.isTrigger && hit.distance < groundDistance)
				{
					groundDistance = hit.distance;
					PositionOnClosestGround = hit.point;
					IsOnGround = true;
				}
			}
			else if (!hittable.IsAlive || hittable is Yeti || hittable is Bunker)
			{
				continue;
			}
			else if (hittable is Crate)
			{
				if (hit.distance < crateDistance)
				{
					crateDistance = hit.distance;
					ClosestContextualPower = (Crate)hittable;
				}
			}
			else if (hit.distance < hittableDistance)
			{
				hittableDistance = hit.distance;
				ClosestHittable = hittable;
			}
		}

		if (!IsOnGround)
		{
			Terrain terrain = Terrain.activeTerrain;
			float height = terrain != null ? terrain.SampleHeight(ray.origin) + terrain.transform.position.y : 0f;
			float enter;
			if (new Plane(Vector3.up, new Vector3(0f, height, 0f)).Raycast(ray, out enter) && enter > 0f)
			{
				PositionOnClosestGround = ray.GetPoint(enter);
				IsOnGround = true;
			}
		}
	}

	// Called when a finger goes down, after the cursor has been computed at that point.
	public void ResetBeganPosition()
	{
		CenteredScreenSpacePositionOnBeganGesture = CenteredScreenSpacePosition;
		WasOnContextualPowerOnBeganGesture = IsOnContextualPower;
	}
}
