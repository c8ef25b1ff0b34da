/*
 * Empty component type that defines no data or behaviour.
 */
using UnityEngine;

public class Soldier_LowConfig : MonoBehaviour 
{
}
