// The scene's part for ProgressScene (see Scene.Build).
using UnityEngine;

public static class ProgressScene
{
	public static void Build(GameObject root, GameObject ui)
	{
	}

	public static void Wire()
	{
	}
}
