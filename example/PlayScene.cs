// The scene's part for PlayScene (see Scene.Build).
using UnityEngine;

public static class PlayScene
{
	public static void Build(GameObject root, GameObject ui)
	{
	}

	public static void Wire()
	{
	}
}
