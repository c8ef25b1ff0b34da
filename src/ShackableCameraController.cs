// The studio's shakable-camera registry: the camera controller that receives the shakes.
public static class ShackableCameraController
{
	public static IShackableCameraController Driver { get; set; }
}
