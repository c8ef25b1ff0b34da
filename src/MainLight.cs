// Scene component the in-game scene has a slot for; nothing in play reads it.
using UnityEngine;

public class MainLight : MonoBehaviour
{
}
