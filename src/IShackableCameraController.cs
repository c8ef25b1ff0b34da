// The studio's shakable-camera contract: a camera controller the shake registry can hold.
public interface IShackableCameraController
{
}
