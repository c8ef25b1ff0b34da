/*
 * Links a cover's occlusion feedback to the nearest ShootZone in the scene. The base class's extra
 * start hook finds that zone and registers this object with it. Because the class runs in edit
 * mode, the scene view also shows a cyan gizmo line to the linked zone.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[ExecuteInEditMode]
public class CoverFeedback : OcclusionFeedback
{
	protected override void ExtraStart()
	{
        _linkedShootZone = FindClosestShootZone(transform.position);
        if (_linkedShootZone != null)
        {
            _linkedShootZone.RegisterCoverFeedback(this);
        }
	}

    /// <summary>
    /// Scans every ShootZone by squared distance, so no square root is taken. Zones farther than
    /// about 316 units (the square root of 100000) are never picked. Because the comparison is
    /// &lt;=, a later zone wins a tie, and the method returns null when no zone is in range.
    /// </summary>
    public static ShootZone FindClosestShootZone(Vector3 position)
    {
        ShootZone result = null;
        float distance = 100000f;
        foreach (var shoot in FindSceneObjectsOfType(typeof(ShootZone)))
        {
            var shootzone = (ShootZone)shoot;
            var newDistance = (shootzone.transform.position - position).sqrMagnitude;
            if (newDistance <= distance)
            {
                distance = newDistance;
                result = shootzone;
            }
        }
        return result;
    }


    

    private ShootZone _linkedShootZone;
    
    
    private void OnDrawGizmos()
    {
        if (_originalMesh == null || _linkedShootZone == null)
            return;
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position, _linkedShootZone.transform.position);
    }
}
