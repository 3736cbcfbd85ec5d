// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass, written for this project; only the members the
// game's scripts use. Every call goes to UnityEngine.StandIn.AndroidPlugin, a plain stand-in for the game's
// Android plugin (its main activity), which records the calls and shows no video.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args) => AndroidPlugin.Receive(methodName, args);

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			if (methodName == "getInstance" && typeof(ReturnType) == typeof(AndroidJavaObject))
				return (ReturnType)(object)new AndroidJavaObject(className);
			return default;
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
