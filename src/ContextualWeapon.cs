/*
 * A bare Unity component whose Start method is empty; it adds no behavior.
 */
using UnityEngine;

public class ContextualWeapon : MonoBehaviour
{
	void Start ()
	{		
	}
}
