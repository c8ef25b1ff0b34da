// Identifies a cloud-save conflict to resolve; no cloud service exists, so none is made.
namespace Valbezo.Game
{
	public abstract class AConflictIdentity
	{
	}
}
