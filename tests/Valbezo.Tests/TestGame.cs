// Test helper: a game session started the way the start starts it, on a save folder of its own, with the log kept.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestGame : IDisposable
{
	private readonly StringWriter _log = new StringWriter();
	public readonly GameOptions Options = new GameOptions();
	public GameHost Host;

	public TestGame(string buildConfig = null)
	{
		Options.SaveFolder = TempFolder();
		if (buildConfig != null)
			SetBuildConfig(buildConfig);
		Launch();
	}

	// A data folder whose BuildConfig.txt replaces the shipped one from the next launch on.
	public void SetBuildConfig(string buildConfig)
	{
		if (Options.DataFolder == null)
			Options.DataFolder = TempFolder();
		File.WriteAllText(Path.Combine(Options.DataFolder, "BuildConfig.txt"), buildConfig);
	}

	// Starts the app (again) on the same save and data folders.
	public void Launch()
	{
		Host = new GameHost(Options, _log);
		Host.Boot();
	}

	public string Log { get { return _log.ToString(); } }

	// Runs frames until the condition holds; fails with the end of the log after the given seconds.
	public void Until(Func<bool> condition, float seconds)
	{
		for (float t = 0f; !condition(); t += GameHost.FrameTime)
		{
			Assert.True(t < seconds, "timed out: " + Log.Substring(Math.Max(0, Log.Length - 3000)));
			Host.Wait(GameHost.FrameTime);
		}
	}

	public int Count(string logLine)
	{
		return Regex.Matches(Log, Regex.Escape(logLine)).Count;
	}

	private static string TempFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "valbezo-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	public void Dispose()
	{
		Directory.Delete(Options.SaveFolder, true);
		if (Options.DataFolder != null)
			Directory.Delete(Options.DataFolder, true);
	}
}
