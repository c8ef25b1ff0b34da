/*
 * An asset holding an integer hp and a float speed increment, both zero by default.
 */
using UnityEngine;

public class WaveStatIncrement : ScriptableObject {
	public int hpIncrement = 0;
	public float speedIncrement = 0.0f;
}
