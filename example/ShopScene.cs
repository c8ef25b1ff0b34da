// The scene's part for ShopScene (see Scene.Build).
using UnityEngine;

public static class ShopScene
{
	public static void Build(GameObject root, GameObject ui)
	{
	}

	public static void Wire()
	{
	}
}
