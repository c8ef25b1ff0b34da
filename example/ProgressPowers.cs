// The scene's super powers that the continue screen and the HUD launch (ContinueYeti, Triangle, Sneeze): each with the
// trigger volume its wave detects enemies in, its wave (a sphere whose material fades as it grows) and its start effect.
using UnityEngine;

public static class ProgressPowers
{
	// Where the waves start (the powers' own default), beside the yeti.
	private static readonly Vector3 WaveStart = new Vector3(17f, 36f, -67f);

	public static void Build(GameObject root)
	{
		GameObject powers = Scene.Child(root, "Powers");
		ContinueYeti continueYeti = Power<ContinueYeti>(powers, "ContinueYeti");
		Scene.Set(continueYeti, "_wavePrefab", Wave<TriangleSoundWave>("Wave_Continue").gameObject);
		Scene.Set(continueYeti, "_continueAnimationPrefab", Engine.CreatePrefab("Fx_Continue").AddComponent<SimpleFx>().gameObject);
		Triangle triangle = Power<Triangle>(powers, "Triangle");
		Scene.Set(triangle, "_wavePrefab", Wave<TriangleSoundWave>("Wave_Triangle").gameObject);
		Scene.Set(triangle, "_triangleAnimationPrefab", Engine.CreatePrefab("Fx_Triangle").AddComponent<SimpleFx>().gameObject);
		Sneeze sneeze = Power<Sneeze>(powers, "Sneeze");
		Scene.Set(sneeze, "_sneezePrefab", Wave<SneezeWave>("Wave_Sneeze"));
		Scene.Set(sneeze, "_sneezeAnimationPrefab", Engine.CreatePrefab("Fx_Sneeze").AddComponent<SimpleFx>());
	}

	private static T Power<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Scene.Child(parent, name);
		go.transform.position = WaveStart;
		GameObject detector = Scene.Child(go, "Detector");
		detector.AddComponent<SphereCollider>().isTrigger = true;
		detector.AddComponent<ContinuousTriggerAreaDetection>();
		return Scene.Register(name, go.AddComponent<T>());
	}

	private static T Wave<T>(string name) where T : Component
	{
		GameObject prefab = Engine.CreatePrefab(name);
		GameObject sphere = Scene.Child(prefab, "Sphere");
		sphere.AddComponent<MeshRenderer>();
		T wave = prefab.AddComponent<T>();
		Scene.Set(wave, "_sphere", sphere);
		return wave;
	}
}
