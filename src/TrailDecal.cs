/*
 * Draws an aiming trail on the terrain as a row of pooled dot decals ending in an arrow decal.
 * Awake prepares one material shared by every dot plus a separate material for the arrow, SetColor
 * recolors both, and Move places the dots and the arrow for a given start, end and length limit.
 */
using UnityEngine;

public class TrailDecal : TrailFeedback
{
    [SerializeField]
    private GameObject _arrowDecal;
    private Material _sharedDotMaterial = null;
    private Material _arrowMaterial = null;

    [SerializeField]
    private OrderedPoolWrapper _dotDecalPool = new OrderedPoolWrapper();

    private float _dotSize = 1f;

    private void InitDot(GameObject go)
    {
        go.GetComponentInChildren<MeshRenderer>().material = _sharedDotMaterial;

        Pool.DeactivateBasicFunction(go);
    }

    private void Awake()
    {
        // Dot
        GameObject sampleDot = GameObject.Instantiate(this._dotDecalPool.Prefab) as GameObject;
        _sharedDotMaterial = GameObject.Instantiate(sampleDot.GetComponentInChildren<MeshRenderer>().material) as Material;
        _dotSize = sampleDot.GetComponentInChildren<MeshRenderer>().transform.localScale.x;
        _dotDecalPool.Start(this.gameObject, this.InitDot, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        Destroy(sampleDot);

        // Arrow
        _arrowMaterial = GameObject.Instantiate(_arrowDecal.GetComponentInChildren<MeshRenderer>().material) as Material;
        _arrowDecal.GetComponentInChildren<MeshRenderer>().material = _arrowMaterial;
    }

    public override void SetColor(Color color)
    {
        // Alpha is inverted for both the dots and the arrow, so 0.25 becomes 0.75.
        _sharedDotMaterial.SetColor("_MainColor", new Color(color.r, color.g, color.b, 1f - color.a));
        _arrowMaterial.SetColor("_MainColor", new Color(color.r, color.g, color.b, 1f - color.a));
    }

    public override Vector4 Move(Vector3 startPosition, Vector3 endPosition, float maxLength)
    {
        Vector3 startToEnd;

        // Small hack for a one more step forward
        if (endPosition == startPosition)
            startToEnd = 0.01f * Vector3.forward;
        else
            startToEnd = endPosition - startPosition;

        float length = startToEnd.magnitude;
        float DOT_SIZE = _dotSize;

        // Rounds the clamped length to the nearest whole number of dots: with dot size 1, a length
        // of 3.4 gives floor(3.9) = 3, while a length of 12 with maxLength 10 gives 10.
        float nbDotFloat = (Mathf.Clamp(length, 0f, maxLength) + DOT_SIZE * 0.5f) / DOT_SIZE;
        int nbDot = Mathf.FloorToInt(nbDotFloat);

        Vector3 direction = startToEnd / length;
        direction.y = 0f;

        Vector3 arrowPosition;
        // Past the limit, the arrow sits at the end of the last dot, snapped to terrain height;
        // otherwise it sits at the given end point.
        if (length >= maxLength)
        {
            length = maxLength;
            arrowPosition = startPosition + direction * nbDot * DOT_SIZE;
            arrowPosition.y = Terrain.activeTerrain.SampleHeight(arrowPosition) + Terrain.activeTerrain.transform.position.y;
        }
        else
            arrowPosition = endPosition;

        _arrowDecal.transform.position = arrowPosition;

        // At least one dot is shown, even for a trail of zero length.
        nbDot = Mathf.Max(1, nbDot);
        for (int i = 0; i < nbDot; ++i)
        {
            Vector3 pos = startPosition + i * DOT_SIZE * direction;
            pos.y = Terrain.activeTerrain.SampleHeight(pos) + Terrain.activeTerrain.transform.position.y;
            // Each dot faces from the terrain half a dot behind it to the terrain half a dot
            // ahead, so it tilts with the slope.
            Vector3 posMin = pos - DOT_SIZE * 0.5f * direction;
            posMin.y = Terrain.activeTerrain.SampleHeight(posMin) + Terrain.activeTerrain.transform.position.y;
            Vector3 posMax = pos + DOT_SIZE * 0.5f * direction;
            posMax.y = Terrain.activeTerrain.SampleHeight(posMax) + Terrain.activeTerrain.transform.position.y;


            _dotDecalPool[i].transform.position = pos;
            _dotDecalPool[i].transform.forward = posMax - posMin;
        }

        _dotDecalPool.NbInUseInstance = nbDot;
        _arrowDecal.transform.LookAt(startPosition);

        // xyz is the arrow position and w is the length, clamped to maxLength.
        return new Vector4(arrowPosition.x, arrowPosition.y, arrowPosition.z, length);
    }
}
