/*
 * Holds a character's end-game animation names as comma-separated serialized strings. Init splits
 * each string into a list, and the getters pick one entry at random on every read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EndGameProperties
{
	[SerializeField] private string _defeatAnimationName = "WC_To_Walk";
	private List<String> _defeatAnimationNamesList = new List<string>();
    public string DefeatAnimationName {
        // Random.Range with int bounds excludes the maximum, so "A,B" gives index 0 or 1 with
        // equal odds; the lists are filled only by Init, which has to run first.
        get { return _defeatAnimationNamesList[ UnityEngine.Random.Range( 0, _defeatAnimationNamesList.Count ) ]; }
    }
	
	[SerializeField] private string _victoryAnimationName = "WC_To_Walk";
	private List<String> _victoryAnimationNamesList = new List<string>();
    public string VictoryAnimationName {
        get { return _victoryAnimationNamesList[ UnityEngine.Random.Range( 0, _victoryAnimationNamesList.Count ) ]; }
    }
	
	[SerializeField] private string _rescueTeamAnimationName = "Sneeze";
	private List<String> _rescueAnimationNamesList = new List<string>();
    public string RescueTeamAnimationName {
        get { return _rescueAnimationNamesList[ UnityEngine.Random.Range( 0, _rescueAnimationNamesList.Count ) ]; }
    }
	
	public void Init(){
		// Split does not trim, so "A, B" yields " B" with a leading space.
		_defeatAnimationNamesList.AddRange( _defeatAnimationName.Split( new char[] { ',' } ) );
		_victoryAnimationNamesList.AddRange( _victoryAnimationName.Split( new char[] { ',' } ) );
		_rescueAnimationNamesList.AddRange( _rescueTeamAnimationName.Split( new char[] { ',' } ) );
	}
}
