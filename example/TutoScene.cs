// The scene's part for the tutorials and the debug console (see Scene.Build).
using UnityEngine;

public static class TutoScene
{
	public static void Build(GameObject root, GameObject ui)
	{
	}

	public static void Wire()
	{
	}
}
