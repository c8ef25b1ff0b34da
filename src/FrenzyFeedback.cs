using UnityEngine;
using System.Collections.Generic;

public class FrenzyFeedback : MonoBehaviour {

	#region Fields and Properties

    //Previous frame's frenzy ratio
	float _previousFrameRatio;

	#endregion

	#region Fields and Properties

	[SerializeField] private List<Renderer> _yetiRenderer = new List<Renderer>();
	[SerializeField] private float _exponent = 5;
	[SerializeField] private float _maxSpeed = 2;
	List<Material> _copyMaterial = new List<Material>();

	#endregion

	#region Loader
	/// <summary>
	/// Initialization
    /// Each renderer gets its own copy of its material so the Frenzy effect can modify its colors
	/// </summary>
    void Start () {

        foreach (Renderer meshRend in _yetiRenderer)
        {
             // Copying the material keeps the shared asset from being changed by the tint.
             Material newMaterial = new Material (meshRend.material);
            _copyMaterial.Add(newMaterial);
            meshRend.material = newMaterial;
         }
    }

	#endregion

	#region Update

    /// <summary>
    /// The color's intensity follows the remaining time of the powerup, with a limited change per frame.
    /// </summary>
	void Update () {

         float frenzyFactorThisFrame = _maxSpeed * Time.deltaTime;
         // The root of the time ratio keeps the tint strong until near the end; with an exponent
         // of 5, a ratio of 0.5 gives about 0.87. The clamp limits each change to _maxSpeed per
         // second, and the value starts at 0.
         float lerpRatio = Mathf.Clamp( Mathf.Pow(  PowerUpManager.Instance.FrenzyTimeRatio, 1.0f/_exponent), (_previousFrameRatio - frenzyFactorThisFrame), (_previousFrameRatio + frenzyFactorThisFrame));
         _previousFrameRatio = lerpRatio;

        foreach (Material mat in _copyMaterial)
        {
            mat.SetFloat("_EffectFactor", lerpRatio);
        }

	}

	#endregion
}
