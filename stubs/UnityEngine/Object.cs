// Stand-in for UnityEngine.Object and ScriptableObject, written for this project; only the members the game's
// scripts use. Destroyed objects compare equal to null ("fake null"), as in Unity.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Each object takes the next id of a static counter as its hash; destroying, cloning and
	/// finding are passed on to the engine and cloner.
	/// </summary>
	public class Object
	{
		static int s_nextId;
		internal readonly int instanceId = ++s_nextId;
		internal bool isDestroyed;
		internal string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		internal static bool IsNull(Object o) => (object)o == null || o.isDestroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		public override bool Equals(object other)
		{
			if (other == null) return isDestroyed;
			return other is Object o && this == o;
		}

		public override int GetHashCode() => instanceId;

		public override string ToString() => (IsNull(this) ? "null" : name) + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Engine.DestroyDeferred(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.DestroyDeferred(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DestroyObject(Object obj) => Engine.DestroyDeferred(obj, 0f);
		public static void DestroyObject(Object obj, float t) => Engine.DestroyDeferred(obj, t);
		public static void DontDestroyOnLoad(Object target) => Engine.MarkDontDestroy(target);

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, default, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, default, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true, position, rotation);

		public static T FindObjectOfType<T>() where T : Object => (T)Engine.FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.FindObjectOfType(type);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		/// <summary>
		/// Only constructs the object, with no Awake or OnEnable, unlike Unity's CreateInstance,
		/// which calls both.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
	}
}
