// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour, written for this project; only the members
// the game's scripts use. Messages (Awake, Start, Update, ...) are dispatched by UnityEngine.StandIn.Engine.
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.tr;

		public override string name
		{
			get => go != null ? go.name : objectName;
			set { if (go != null) go.name = value; else objectName = value; }
		}

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				// Only MonoBehaviours are handed to the engine. For any other Behaviour the flag
				// is just stored, while in Unity disabling a built-in Behaviour stops it working.
				if (this is MonoBehaviour mb) Engine.Refresh(mb);
			}
		}

		public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		// lifecycle state kept by the player loop
		internal bool awoken;
		internal bool started;
		internal bool enabledState;   // OnEnable has run and OnDisable not since
		internal MessageTable messages;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => Engine.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
		public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
		public bool IsInvoking() => Engine.IsInvoking(this, null);
	}
}
