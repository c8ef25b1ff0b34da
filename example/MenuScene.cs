// The scene's part for MenuScene (see Scene.Build).
using UnityEngine;

public static class MenuScene
{
	public static void Build(GameObject root, GameObject ui)
	{
	}

	public static void Wire()
	{
	}
}
