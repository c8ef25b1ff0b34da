/*
 * Drives a character's damage visuals. MatchState turns on the destruction-state object for the
 * current hit-point ratio and retargets a deformation factor, which Update eases over one second
 * along an elastic curve for Character to read as ScaleFactor and PositionFactor. Init parses the
 * serialized death animation list, sending "[TAG]Name" entries to a per-ammo lookup and keeping
 * the rest for random choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo.Game;

[Serializable]
public class HitProperties{
	
	public GameObject hitPrefab;
	public GameObject fatalHitPrefab;
	[SerializeField] private GameObject _frozenDeathFxPrefab;
	
	/// <summary>
	/// Deformation factor for each destruction-state index; index 0 means no deformation.
	/// </summary>
	private static readonly float[] _factorPerStateIndex = new float[] { 0f, 0.5f, 1f, 1f, 1f, 1f };
	private float _factor;
	public float ScaleFactor {
		get { return _factor; }
	}
	
	private float _positionFactor;
	public float PositionFactor {
		get { return _positionFactor; }
	}
	
	private bool _updating;
	private float _currentTime;
	
	private float _fromFactor;
	private float _targetFactor;
	
	private int _currentDestructionStateIndex;
	public GameObject FrozenDeathFxPrefab {
		get { return _frozenDeathFxPrefab; }
	}
	
	[SerializeField] private string _deathAnimationNames = "Death_Bullet,[E_INCENDIARY]Death_Napal_Stand";
	[SerializeField] List<GameObject> _destructionStates;
	private List<string> _deathAnimationNamesList = new List<string>();
	private Dictionary<AmmoType, string> _deathAnimationNamesDictionary = new Dictionary<AmmoType, string>();
	
	public void MatchState( float currentHitPointRatio ){
		foreach( GameObject go in _destructionStates ) go.SetActive( false );
		// The index grows as hit points fall. With 4 states, a ratio of 1 gives raw -0.04 and
		// index 0, 0.5 gives 1.96 and index 2, and 0 gives 3.96, clamped to index 3. The 0.01
		// keeps ratios within 0.01 of full, such as 0.995, at index 0.
		float rawIndex = ( 1f - ( currentHitPointRatio + 0.01f ) ) * _destructionStates.Count;
		_currentDestructionStateIndex = Mathf.Clamp( Mathf.CeilToInt( rawIndex ), 0, _destructionStates.Count - 1 );
		// The blend restarts from the previous target, not from the current eased value.
		_fromFactor = _targetFactor;
		_targetFactor = _factorPerStateIndex[ _currentDestructionStateIndex ];
		_destructionStates[ _currentDestructionStateIndex ].SetActive( true );
		_updating = true;
		_currentTime = 0f;
	}
	
	public Renderer MeshToFreeze {
		get {
			return _destructionStates[ _currentDestructionStateIndex ].GetComponentInChildren<Renderer>();
		}
	}
	
	
	public void Update( float dt ){
		
		if( _updating ){
			float duration = 1f;
			_currentTime += dt;
			if( _currentTime >= duration ){
				_factor = _targetFactor;
				_updating = false;
			}
			else{
				float progressEase = ElasticEaseOut( _currentTime, 0f, 1f, duration, 2.5f, 0.333f );
				// The eased progress starts at 0 and overshoots 1 before settling; Clamp01 keeps
				// the old factor's weight within 0 to 1, while the new factor's weight is the raw
				// progress.
				_factor = Mathf.Clamp01( 1f - progressEase ) * _fromFactor + progressEase * ( _targetFactor );
				_positionFactor = _fromFactor * ( 1f - _currentTime / duration ) + _targetFactor * ( _currentTime / duration );
				// The position factor averages a linear blend with the eased scale factor.
				_positionFactor = _positionFactor * 0.5f + _factor * 0.5f;
			}
		}
    }
	
    float ElasticEaseOut( float t, float begin, float end, float duration, float amplitude, float period ){
        // With begin 0, end 1 and amplitude 2.5, phaseShift makes the result at t=0 equal
        // 2.5*sin(-asin(0.4))+1 = 0.
        float phaseShift = period / ( 2f * Mathf.PI ) * Mathf.Asin( end / amplitude );
        return amplitude * Mathf.Pow( 2f, -10f * t ) * Mathf.Sin( ( t * duration - phaseShift ) * ( 2f * Mathf.PI ) / period ) + end + begin;
    }
	
	public string DeathAnimationName( AmmoType eAmmoType ){
		// An ammo type with a tagged entry always gets that animation; any other gets a random
		// untagged name.
		if( _deathAnimationNamesDictionary.ContainsKey( eAmmoType ) ) return _deathAnimationNamesDictionary[ eAmmoType ];
		return _deathAnimationNamesList[ UnityEngine.Random.Range( 0, _deathAnimationNamesList.Count ) ];
	}
	
	public void Init (){
		
		foreach( string aniAfterSplit in _deathAnimationNames.Split( new char[] { ',' } ) ){
			_deathAnimationNamesList.Add( aniAfterSplit );
		}
		
		List<string> taggedAniNameList = _deathAnimationNamesList.FindAll( ( string s ) => s.StartsWith( "[" ) );
		foreach( string taggedAniName in taggedAniNameList ){
			string[] parsed = taggedAniName.Split( new char[] { ']' } );
			// Splitting on ']' turns "[E_INCENDIARY]Death_Napal_Stand" into "[E_INCENDIARY" and
			// "Death_Napal_Stand". Only the E_INCENDIARY tag is recognised, and Add throws if it
			// appears twice.
			if( parsed[0] == "[E_INCENDIARY" ){
				_deathAnimationNamesDictionary.Add( AmmoType.E_INCENDIARY, parsed[1] );
			}
			else{
				ValbezoDebug.LogError( "Unknown Tag \"" + parsed[0] + "\", ignoring" );
			}
		}
		
		// Tagged entries are dropped from the random pool, so the default string leaves only
		// "Death_Bullet" there.
		_deathAnimationNamesList.RemoveAll( ( string s ) => s.StartsWith( "[" ) );
	}
}
