// A read-only view of one side of a cloud-save conflict; no cloud service exists, so none is made.
namespace Valbezo.Game
{
	public class SaveDataReadOnlyWrapper
	{
	}
}
