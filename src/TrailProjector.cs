/*
 * Draws an aiming trail like TrailDecal, but with two projectors: one stretched over the row of
 * dots and one showing the arrow. Awake gives each projector its own copy of its material, so
 * SetColor changes only this trail.
 */
using UnityEngine;

public class TrailProjector : TrailFeedback
{

    [SerializeField]
    private GameObject _dotProjectorObject;
    private Projector _dotProjector;

    [SerializeField]
    private GameObject _arrowProjectorObject;
    private Projector _arrowProjector;

    void Awake()
    {
        _dotProjector = _dotProjectorObject.GetComponentInChildren<Projector>();
        _dotProjector.material = GameObject.Instantiate(_dotProjector.material) as Material;


        _arrowProjector = _arrowProjectorObject.GetComponentInChildren<Projector>();
        _arrowProjector.material = GameObject.Instantiate(_arrowProjector.material) as Material;
    }

    public override void SetColor(Color color)
    {
        // Unlike TrailDecal, the dot color is used as given and only the arrow's alpha is
        // inverted.
        _dotProjector.material.color = color;
        _arrowProjector.material.color = new Color(color.r, color.g, color.b, 1f - color.a);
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
        // The dot size is the projector's full height, which is twice its orthographic size.
        float DOT_SIZE = _dotProjector.orthographicSize * 2;

        float nbDotFloat = (Mathf.Clamp(length, 0f, maxLength) + DOT_SIZE * 0.5f) / DOT_SIZE;
        int nbDot = Mathf.FloorToInt(nbDotFloat);

        Vector3 direction = startToEnd / length;
        direction.y = 0f;

        Vector3 arrowPosition;
        if (length >= maxLength)
        {
            length = maxLength;
            arrowPosition = startPosition + direction * nbDot * DOT_SIZE;
            arrowPosition.y = Terrain.activeTerrain.SampleHeight(arrowPosition) + Terrain.activeTerrain.transform.position.y;
        }
        else
            arrowPosition = endPosition;

        _arrowProjectorObject.transform.position = arrowPosition;

        nbDot = Mathf.Max(1, nbDot);
        // The projector's aspect ratio and the material's _XTiling are both set to the dot count,
        // so four dots give 4.
        _dotProjector.aspectRatio = nbDot;
        _dotProjector.material.SetFloat("_XTiling", nbDot);

        Vector3 endNoY = endPosition;
        endNoY.y = startPosition.y;

        // Centered between the first and last dot centers, so a dot size of 2 and 4 dots puts it 3
        // units from the start; looking at the end point at start height keeps it level.
        _dotProjectorObject.transform.position = Middle(startPosition, startPosition + direction * (nbDot - 1) * DOT_SIZE);
        _dotProjectorObject.transform.LookAt(endNoY);
        _arrowProjectorObject.transform.LookAt(startPosition);

        return new Vector4(arrowPosition.x, arrowPosition.y, arrowPosition.z, length);
    }

    private Vector3 Middle(Vector3 start, Vector3 end)
    {
        return start + 0.5f * (end - start);
    }
}
