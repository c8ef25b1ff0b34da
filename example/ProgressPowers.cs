// The scene's super powers that the continue screen and the HUD launch (ContinueYeti, Triangle, Sneeze): each with its
// wave (a sphere whose material fades as it grows, carrying the trigger volume that detects enemies) and its start
// effect.
using UnityEngine;

public static class ProgressPowers
{
	// Where the waves start (the powers' own default), beside the yeti.
	private static readonly Vector3 WaveStart = new Vector3(17f, 36f, -67f);
	// The waves' first radius (the powers' default) and how fast and how far they grow: the whole slope in about 3 s.
	private const float BeginRadius = 3f, RadiusPerSecond = 50f, MaximumRadius = 150f;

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
		Scene.Set(sneeze, "_freezeTime", 5f);
	}

	private static T Power<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Scene.Child(parent, name);
		go.transform.position = WaveStart;
		T power = Scene.Register(name, go.AddComponent<T>());
		Scene.Set(power, "_radiusDetectionBegin", BeginRadius);
		Scene.Set(power, "_radiusDetectionIncrease", RadiusPerSecond);
		Scene.Set(power, "_maximumRadius", MaximumRadius);
		return power;
	}

	// The wave's scale is its diameter; the detector inside it is scaled down so that its radius (set by the power to
	// the first radius) stays the drawn sphere's as the wave grows.
	private static T Wave<T>(string name) where T : Component
	{
		GameObject prefab = Engine.CreatePrefab(name);
		GameObject sphere = Scene.Child(prefab, "Sphere");
		GameObject detector = Scene.Child(prefab, "Detector");
		sphere.AddComponent<MeshRenderer>();
		detector.transform.localScale = Vector3.one / (2f * BeginRadius);
		detector.AddComponent<SphereCollider>().isTrigger = true;
		detector.AddComponent<ContinuousTriggerAreaDetection>();
		T wave = prefab.AddComponent<T>();
		Scene.Set(wave, "_sphere", sphere);
		return wave;
	}
}
