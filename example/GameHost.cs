// The host session: sets the engine up, builds the scene, runs frames and carries out the player's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class GameOptions
{
	public string SaveFolder;
	public string DataFolder;
	public RuntimePlatform Platform = RuntimePlatform.Android;

	// --save DIR / VALBEZO_SAVE_DIR: where the save file lives (default ./save); --data DIR / VALBEZO_DATA_DIR: a folder
	// read before the shipped Resources (a file there replaces the shipped one of the same name); --platform NAME: the
	// RuntimePlatform the engine reports (default Android).
	public static GameOptions FromArgs(string[] args)
	{
		GameOptions options = new GameOptions();
		options.SaveFolder = Environment.GetEnvironmentVariable("VALBEZO_SAVE_DIR");
		options.DataFolder = Environment.GetEnvironmentVariable("VALBEZO_DATA_DIR");
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--save")
				options.SaveFolder = args[++i];
			else if (args[i] == "--data")
				options.DataFolder = args[++i];
			else if (args[i] == "--platform")
				options.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i]);
		}
		if (string.IsNullOrEmpty(options.SaveFolder))
			options.SaveFolder = Path.Combine(Directory.GetCurrentDirectory(), "save");
		return options;
	}
}

public class GameHost
{
	public const float FrameTime = 1f / 30f;

	private readonly GameOptions _options;
	private readonly TextWriter _output;

	public bool HasQuit { get; private set; }

	// An app in the background runs no frames.
	private bool _inBackground;

	public GameHost(GameOptions options) : this(options, Console.Out)
	{
	}

	public GameHost(GameOptions options, TextWriter output)
	{
		_options = options;
		_output = output;
	}

	// Resets the engine, points it at the save and data folders, builds the scene and lets it start.
	public void Boot()
	{
		Engine.Reset();
		Engine.LogHandler = _output.WriteLine;
		Engine.PersistentDataPath = _options.SaveFolder;
		Engine.Platform = _options.Platform;
		Directory.CreateDirectory(_options.SaveFolder);
		if (!string.IsNullOrEmpty(_options.DataFolder))
			Engine.ResourceFolders.Insert(0, _options.DataFolder);
		Scene.Build();
		Wait(1f);
	}

	public void Execute(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return;
		try
		{
			switch (words[0])
			{
				case "click": Click(words[1]); break;
				case "tap": Tap(Number(words[1]), Number(words[2])); break;
				case "hold": Hold(Number(words[1]), Number(words[2]), Number(words[3])); break;
				case "swipe": Swipe(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
				case "wait": Wait(Number(words[1])); break;
				case "screen": _output.Write(Screen()); break;
				case "console": ConsoleCommand(words); break;
				case "background": _inBackground = words[1] == "on"; Engine.ApplicationPause(_inBackground); break;
				case "quit": Quit(); break;
				default: _output.WriteLine("? unknown command: " + words[0]); break;
			}
		}
		catch (IndexOutOfRangeException)
		{
			_output.WriteLine("? missing argument: " + line);
		}
		catch (FormatException)
		{
			_output.WriteLine("? not a number: " + line);
		}
	}

	private static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	public void Wait(float seconds)
	{
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
		for (int i = 0; i < frames && !HasQuit; i++)
			Frame();
	}

	private void Frame()
	{
		if (_inBackground)
			return;
		Engine.Step(FrameTime);
		if (Engine.QuitRequested)
			HasQuit = true;
	}

	// Clicks the active object named name (or Parent/Child): NGUI sends OnClick to the object under the finger.
	public bool Click(string name)
	{
		GameObject target = Scene.FindActive(name, true);
		if (target == null)
		{
			_output.WriteLine("? nothing to click named " + name);
			return false;
		}
		UICamera.Notify(target, "OnClick", null);
		Frame();
		return true;
	}

	public void Tap(float x, float y)
	{
		Touch(new Vector2(x, y), TouchPhase.Began);
		Touch(new Vector2(x, y), TouchPhase.Ended);
	}

	public void Hold(float x, float y, float seconds)
	{
		Vector2 position = new Vector2(x, y);
		Touch(position, TouchPhase.Began);
		for (float t = 0f; t < seconds; t += FrameTime)
			Touch(position, TouchPhase.Stationary);
		Touch(position, TouchPhase.Ended);
	}

	public void Swipe(float x1, float y1, float x2, float y2)
	{
		const int steps = 6;
		Touch(new Vector2(x1, y1), TouchPhase.Began);
		for (int i = 1; i <= steps; i++)
			Touch(Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), (float)i / steps), TouchPhase.Moved);
		Touch(new Vector2(x2, y2), TouchPhase.Ended);
	}

	private void Touch(Vector2 position, TouchPhase phase)
	{
		Engine.SetTouch(position, phase);
		Frame();
	}

	// Sends a debug-console command to the scene's DebugConsoleCheats or DebugConsoleUtils, as the console does: the
	// method named by the command (public or not, as a message) gets the other words, integers as long and the rest as text.
	private void ConsoleCommand(string[] words)
	{
		object[] args = new object[Math.Max(0, words.Length - 2)];
		for (int i = 0; i < args.Length; i++)
		{
			long number;
			args[i] = long.TryParse(words[i + 2], out number) ? (object)number : words[i + 2];
		}
		foreach (MonoBehaviour console in new MonoBehaviour[] {
			(MonoBehaviour)UnityEngine.Object.FindObjectOfType(typeof(DebugConsoleCheats)),
			(MonoBehaviour)UnityEngine.Object.FindObjectOfType(typeof(DebugConsoleUtils)) })
		{
			System.Reflection.MethodInfo method = console != null ? console.GetType().GetMethod(words[1], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) : null;
			if (method != null)
			{
				try
				{
					method.Invoke(console, method.GetParameters().Length == 0 ? null : new object[] { args });
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					_output.WriteLine("Error: " + e.InnerException);
				}
				Frame();
				return;
			}
		}
		_output.WriteLine("? no console command " + words[1]);
	}

	public void Quit()
	{
		Engine.ApplicationQuit();
		HasQuit = true;
	}

	// What the player sees: the active panels and popups with their visible labels.
	public string Screen()
	{
		return Scene.Describe();
	}
}
