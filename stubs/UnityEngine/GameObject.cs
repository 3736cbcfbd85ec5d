// Stand-in for UnityEngine.GameObject, written for this project; only the members the game's scripts use.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelfFlag = true;
		internal bool isAsset;          // a loaded prefab (not in the scene, no messages)
		internal bool dontDestroyOnLoad;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			objectName = name;
			isAsset = Engine.creatingAssets > 0;
			var t = new Transform();
			t.go = this;
			tr = t;
			components.Add(t);
			if (!isAsset) Engine.RegisterGameObject(this);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;

		public bool activeSelf => activeSelfFlag;

		public bool activeInHierarchy
		{
			get
			{
				for (var t = tr; t != null; t = t.parentTr)
					if (!t.go.activeSelfFlag) return false;
				return true;
			}
		}

		// Obsolete Unity 4 property: the getter is activeInHierarchy, the setter SetActive.
		public bool active { get => activeInHierarchy; set => SetActive(value); }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			Engine.RefreshHierarchy(this);
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T t && !c.isDestroyed) return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components)
				if (c is T t && !c.isDestroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(tr, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.go.activeSelfFlag) return;
			foreach (var c in t.go.components)
				if (c is T x && !c.isDestroyed) list.Add(x);
			foreach (var child in t.children) Collect(child, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			// Every ancestor is searched whether it is active or not. Unity's GetComponentInParent
			// without includeInactive returns components only from active GameObjects.
			for (var t = tr; t != null; t = t.parentTr)
			{
				var c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

		public static GameObject Find(string name) => Engine.FindGameObject(name);
	}
}
