/*
 * Common contract for aiming trails that can be recolored and moved.
 */
using UnityEngine;

public abstract class TrailFeedback : MonoBehaviour
{
    public abstract void SetColor(Color color);

    public abstract Vector4 Move(Vector3 startPosition, Vector3 endPosition, float maxLength);
}
