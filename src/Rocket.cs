/*
 * When a continue is used, stops this rocket's parabolic motion and plays its explosion effect at
 * its position; it listens only while enabled.
 */
using UnityEngine;

public class Rocket : MonoBehaviour {
	[SerializeField]
	GameObject _explosion;
	
	void OnEnable()
	{
		WaveManager.ContinueHasBeenUsedEvent += OnUseContinue;
	}
	
	void OnDisable()
	{
		WaveManager.ContinueHasBeenUsedEvent -= OnUseContinue;
	}
	
	void OnUseContinue()
	{
		GetComponent<ParabolicMover>().Stop();

		if ( _explosion != null)
		{
			GameObject fx = FXManager.Instance.GetInstanceByPrefab(_explosion);
			if ( fx != null)
			{
				fx.transform.position = transform.position;
				// The pooled effect disposes of itself once it finishes.
				fx.GetComponent<SimpleFx>().StartFx(finishedFx => {
					finishedFx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
				});
			}
		}
	}
}
