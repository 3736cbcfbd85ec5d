// Stand-in for UnityEngine's Time, Application, PlayerPrefs, Debug, Screen and the attributes the scripts use,
// written for this project; only the members the game's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		const float FrameSeconds = 1f / 60f;

		static float frameTime, frameDelta, unscaled, realtime, levelLoadTime, scale = 1f, fixedDelta = 1f / 60f;
		static int frames;
		internal static double fixedAccumulator;
		internal static float fixedTime;

		internal static void ResetClock()
		{
			frameTime = 0f; frameDelta = 0f; unscaled = 0f; realtime = 0f; levelLoadTime = 0f;
			scale = 1f; fixedDelta = 1f / 60f; frames = 0; fixedAccumulator = 0; fixedTime = 0f;
		}

		internal static void BeginFrame()
		{
			frames++;
			// Each frame advances by exactly 1/60 of a second here, unlike Unity, where deltaTime
			// and realtime follow the measured frame time.
			unscaled = FrameSeconds;
			realtime += FrameSeconds;
			frameDelta = FrameSeconds * scale;
			frameTime += frameDelta;
		}

		internal static void LevelLoaded() => levelLoadTime = frameTime;

		// Inside FixedUpdate (and the physics step) Unity answers fixedDeltaTime.
		public static float deltaTime => Engine.inFixedUpdate ? fixedDelta : frameDelta;
		public static float unscaledDeltaTime => unscaled;
		public static float time => Engine.inFixedUpdate ? fixedTime : frameTime;
		public static float timeSinceLevelLoad => frameTime - levelLoadTime;
		public static float realtimeSinceStartup => realtime;
		public static int frameCount => frames;

		public static float timeScale
		{
			get => scale;
			set
			{
				if (value < 0f) throw new ArgumentException("Time.timeScale is out of range");
				scale = value;
			}
		}

		public static float fixedDeltaTime
		{
			get => fixedDelta;
			set => fixedDelta = Math.Max(value, 0.0001f);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16,
	}

	public static class Application
	{
		public static string persistentDataPath => Engine.PersistentDataPath;

		public static string dataPath
		{
			get
			{
				var p = Path.Combine(AppContext.BaseDirectory, "Data");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string streamingAssetsPath
		{
			get
			{
				var p = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		/// <summary>
		/// Always LinuxPlayer and never the editor here, unlike Unity, which reports the platform
		/// that is actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;

		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestLoadAsync(name);

		/// <summary>
		/// The URL is only recorded here, unlike Unity, which opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) => AppRecord.OpenedUrls.Add(url);
		// Recorded; the scripts get OnApplicationQuit as on a real quit (the loop itself goes on for the tests).
		public static void Quit()
		{
			AppRecord.QuitCalled = true;
			foreach (var go in Engine.SceneObjects()) Engine.SendMessageTo(go, "OnApplicationQuit");
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory and are lost when the process ends, unlike Unity, which
		/// writes PlayerPrefs to disk.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal static void DeleteAll() => values.Clear();

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) => values[key] = value;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine("[Log] " + message);
		public static void LogWarning(object message) => Console.Error.WriteLine("[Warning] " + message);
		public static void LogError(object message) => Console.Error.WriteLine("[Error] " + message);
		public static void LogException(Exception exception) => Console.Error.WriteLine("[Exception] " + exception);
		// The same exception from the same place is printed once (a script failing every frame would flood the log).
		static readonly HashSet<string> seen = new HashSet<string>();

		internal static void LogException(Exception exception, string where)
		{
			string text = "[Exception] in " + where + ": " + exception;
			if (seen.Add(text)) Console.Error.WriteLine(text);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 here, unlike Unity, which reports the current window or display
		/// size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
