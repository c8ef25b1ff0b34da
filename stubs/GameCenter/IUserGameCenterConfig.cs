// Stand-in for the game-centre SDK's config interfaces a game implements (only what the stand-in reads).
namespace Valbezo
{
	public interface IUserGameCenterConfig
	{
		string[] Achievements { get; }
	}

	public interface IUserGameCenteriOSConfig
	{
	}

	public interface IUserGameCenterGooglePlayConfig
	{
	}

	public interface IUserGameCenterGameCircleConfig
	{
	}
}
