// Stand-ins for what lies outside the engine: the game's Android plugin (ads, events, exit) and the operating
// system's side of Application.OpenURL/Quit. Written for this project.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	// The Android plugin: records every call ("ShowVideolAd", "OnClickEven <arg>"). It has no video to show, so
	// ShowVideolAd is answered, as the plugin would through UnitySendMessage (on the next frame), with
	// AndroidInteraction.ShowVideolFail. Only a test may answer success (AnswerVideoSuccess).
	public static class AndroidPlugin
	{
		public static readonly List<string> Calls = new List<string>();

		internal static void Clear() => Calls.Clear();

		internal static void Receive(string method, object[] args)
		{
			Calls.Add(args == null || args.Length == 0 ? method : method + " " + string.Join(" ", args));
			if (method == "ShowVideolAd") Engine.Post(() => SendToGame("ShowVideolFail", "fail"));
		}

		public static void AnswerVideoSuccess() => SendToGame("ShowVideolSuccess", "success");

		static void SendToGame(string method, string arg)
		{
			foreach (var go in Engine.sceneObjects.ToArray())
			{
				if (go.isDestroyed) continue;
				foreach (var c in go.components)
					if (c.GetType().Name == "AndroidInteraction" && !c.isDestroyed)
					{
						Engine.SendMessageTo(go, method, arg);
						return;
					}
			}
		}
	}

	// What the game asked of the operating system.
	public static class AppRecord
	{
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitCalled;

		internal static void Clear()
		{
			OpenedUrls.Clear();
			QuitCalled = false;
		}
	}
}
