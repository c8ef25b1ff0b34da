/*
 * Draws a dotted ring on the terrain at a weapon range around the bunker's start point, and can
 * make that ring blink. Awake registers the component with the scene under its range type, and
 * GetInstance looks it up the same way. Start lays the dots out once, tilting each to the ground
 * slope, and gives them all one shared material so SetColor tints the whole ring in a single call.
 * BlinkFeedback restarts a blink, which Update plays by sampling the animation curve.
 */
using System.Collections.Generic;
using UnityEngine;

public class RangeFeedback : MonoBehaviour
{
	private class RangeDot{
		public Vector3 position;
		public Quaternion rotation;
	}
	
	[SerializeField] private RangeData.ERange _eRange;
	[SerializeField] private float _dotSpacing = 10.0f;
	[SerializeField] private GameObject _dotPrefab = null;
	[SerializeField] private AnimationCurve _blinkingCurve = new AnimationCurve();
	[SerializeField] private Color _unblinkingColor = new Color(1.0f, 1.0f, 1.0f, 0.23f);
	[SerializeField] private Color _maxblinkingColor = new Color(1.0f, 0.5f, 0.0f, 1.0f);


	private static InGameScene.InGameSceneAccessor _accessor = null;

	/// <summary>
	/// A copy made in Start and assigned to every dot, so changing its tint recolours all of them.
	/// </summary>
	private Material _sharedMaterial;

	/// <summary>
	/// Half the x scale of the prefab's first child. It is the offset used to sample ground height
	/// on each side of a dot.
	/// </summary>
	private float _dotOrientationSampleDistance = 1.0f;
	private bool _blinking;
	private float _blinkingTime;
	private float _blinkingDuration;
	private float _blinkingInverseDuration;
	private GameObject _container;
	public bool Activated
	{
		get
		{
			return _container.activeSelf;
		}
		// Does nothing while the container has not been created, as when Start stopped early
		// because there was no terrain.
		set
		{
			if(_container != null && _container.activeSelf && !value)
			{
				_container.SetActive(false);
			}
			else if(_container != null && !_container.activeSelf && value)
			{
				_container.SetActive(true);
			}
		}
	}

	public static RangeFeedback GetInstance(RangeData.ERange eRange)
	{
		if(_accessor == null)
			return null;

		return _accessor.InGameSceneInstance.GetRange(eRange);
	}

	void OnDestroy()
	{
		if(_accessor != null)
		{
			_accessor.DismissAccessor();
		}
		_accessor = null;
	}

	void Awake ()
	{
		// The accessor is static and shared by all instances, so only the first one to wake
		// fetches it.
		if(_accessor == null)
		{
			_accessor = InGameScene.GetInGameSceneAccessor();
		}
		_accessor.InGameSceneInstance.RegisterRange(_eRange, this);
	}

	private void Start () 
	{
		if(Terrain.activeTerrain == null)
		{
			ValbezoDebug.LogWarning("[Range] we abort here because there are no terrain");
			return;
		}
	
		// Init values 
		_blinkingDuration = _blinkingCurve[_blinkingCurve.length - 1].time;
		// The blink duration is the time of the curve's last key.
		_blinkingInverseDuration = 1.0f/_blinkingDuration;

		// The radius comes from the global range table, indexed by this component's range type.
		float radius = StaticGameData.ranges[(int)_eRange].RangeDistance;

		_container = new GameObject("RangeBorder"+_eRange);
		_container.transform.parent = this.transform.parent;
		
		if(_dotPrefab == null)
		{
			ValbezoDebug.LogError("Range feedback has no prefab!!!");
			return;
		}
		_dotOrientationSampleDistance = _dotPrefab.transform.GetChild(0).transform.localScale.x * 0.5f;
		// Uses enough dots to keep spacing at most _dotSpacing. A radius of 100 and spacing of 10
		// give ceil(628.3 / 10) = 63 dots, about 0.0997 radians apart.
		int dotCount = Mathf.CeilToInt(2.0f * radius * Mathf.PI / _dotSpacing) ;
		float angleStep = 2.0f * Mathf.PI / dotCount;
		Vector3 start = Bunker.Instance.GetStartPoint();
		Vector3 positionBound1 = Terrain.activeTerrain.transform.position;
		Vector3 size = Terrain.activeTerrain.terrainData.size;
		Vector3 positionBound2 = positionBound1 + size;
		List<RangeDot> _dots = new List<RangeDot>();


		for(int i = 0 ; i < dotCount ; i++)
		{
			float angle = i * angleStep;
			Vector3 position = start + new Vector3(radius * Mathf.Cos(angle), 0.0f, radius * Mathf.Sin(angle));
			// is the position inside the level?
			if(position.x > positionBound1.x && position.z > positionBound1.z && position.x < positionBound2.x && position.z < positionBound2.z)
			{
				// yep, let's instantiate the dot there
				Vector3 mainPosition = position;
				// Four samples around the dot, one offset each way along x and z, give the local
				// slope.
				Vector3 leftPosition = position + Vector3.left * _dotOrientationSampleDistance;
				Vector3 rightPosition = position - Vector3.left * _dotOrientationSampleDistance;
				Vector3 upPosition = position + Vector3.forward * _dotOrientationSampleDistance;
				Vector3 downPosition = position - Vector3.forward * _dotOrientationSampleDistance;
				// SampleHeight is relative to the terrain, so the terrain's own y is added back.
				mainPosition.y = Terrain.activeTerrain.SampleHeight(position) + positionBound1.y;
				leftPosition.y = Terrain.activeTerrain.SampleHeight(leftPosition) + positionBound1.y;
				rightPosition.y = Terrain.activeTerrain.SampleHeight(rightPosition) + positionBound1.y;
				upPosition.y = Terrain.activeTerrain.SampleHeight(upPosition) + positionBound1.y;
				downPosition.y = Terrain.activeTerrain.SampleHeight(downPosition) + positionBound1.y;

				// The following operations are done as if the dot buckle is the unity Y axis
				float horizontalDeltaHeight = leftPosition.y - rightPosition.y;
				float verticalDeltaHeight = upPosition.y - downPosition.y;

				float horizontalHeightMean = (rightPosition.y + leftPosition.y)*0.5f;
				float verticalHeightMean = (downPosition.y + upPosition.y)*0.5f;

				RangeDot motherDot = new RangeDot();
				motherDot.position = mainPosition;
				// Lifted to the highest of the centre height and the two averages, so the tilted
				// dot does not dip into the ground.
				motherDot.position.y = Mathf.Max(new float[]{horizontalHeightMean, verticalHeightMean, mainPosition.y});
				motherDot.rotation = Quaternion.identity;
				// Tilts about z by the left-right slope and about x by the front-back slope, each
				// angle being the atan of the height difference over the sampling span. The last
				// rotation turns about y to follow the ring: at angle 0 the yaw is 90 degrees.
				motherDot.rotation *= Quaternion.AngleAxis(-Mathf.Atan2(horizontalDeltaHeight, _dotOrientationSampleDistance * 2.0f) * Mathf.Rad2Deg, Vector3.forward);
				motherDot.rotation *= Quaternion.AngleAxis(Mathf.Atan2(verticalDeltaHeight, _dotOrientationSampleDistance * 2.0f) * Mathf.Rad2Deg, Vector3.left);
				motherDot.rotation *= Quaternion.AngleAxis((-angle + Mathf.PI*0.5f) * Mathf.Rad2Deg, Vector3.up);
				_dots.Add(motherDot);
			}
		}

		// A temporary instance supplies the renderer material to copy, and is then destroyed.
		GameObject sharedMaterialHolder = (GameObject)GameObject.Instantiate(_dotPrefab);
		_sharedMaterial = new Material(sharedMaterialHolder.GetComponentInChildren<Renderer>().material);
		GameObject.Destroy(sharedMaterialHolder);

		foreach(RangeDot meterDot in _dots)
		{
			GameObject dot = (GameObject)GameObject.Instantiate(_dotPrefab);
			dot.transform.parent = _container.transform;
			// Raised 0.3 above the computed height and marked static, since the dots never move.
			dot.transform.position = meterDot.position + Vector3.up * 0.3f;
			dot.transform.rotation = meterDot.rotation;
			dot.isStatic = true;
			dot.GetComponentInChildren<Renderer>().material = _sharedMaterial;
		}
		SetColor(0.0f);
	}

	void Update()
	{
		if (_blinking && !InGameScene.Paused)
		{
			// Time advances at 1/duration per second and is clamped at the duration. With a curve
			// ending at 2, it rises 0.5 per second and stops after 4 seconds, leaving the final
			// curve value applied.
			_blinkingTime += Time.deltaTime * _blinkingInverseDuration;
			if(_blinkingTime >= _blinkingDuration)
			{
				_blinkingTime = _blinkingDuration;
				_blinking = false;
			}
			float ratio = _blinkingCurve.Evaluate(_blinkingTime);
			SetColor(ratio);
		}
	}

	void SetColor(float ratio)
	{
		// A ratio of 0 gives the resting colour and 1 gives the full blink colour.
		_sharedMaterial.SetColor ("_TintColor", Color.Lerp(_unblinkingColor, _maxblinkingColor, ratio));
	}

	public void BlinkFeedback()
	{
		// Refuses to blink when the prefab is missing, because Start then created no dots.
		if(_dotPrefab == null)
		{
			ValbezoDebug.LogError("No Dot, Unable to blink!");
			return;
		}
		_blinking = true;
		_blinkingTime = 0.0f;
	}
}
