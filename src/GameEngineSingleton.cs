using System;
using UnityEngine;

/// <summary>
/// Base of the game's singletons. Instance finds the live instance, else instantiates the prefab
/// named by [Prefab], else creates a GameObject with T; a created instance is kept across scene
/// loads. A destroyed instance compares equal to null and is replaced on the next access.
/// Subclasses declare their own Awake, so nothing here relies on one.
/// </summary>
public class GameEngineSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					instance = Create();
				}
			}
			return instance;
		}
	}

	public static void Initialize()
	{
		T unused = Instance;
	}

	static T Create()
	{
		GameObject go = null;
		PrefabAttribute prefab = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
		if (prefab != null)
		{
			GameObject asset = Resources.Load<GameObject>(prefab.name ?? typeof(T).Name);
			if (asset != null)
			{
				// The clone's Awake may read Instance again (PlayerProfile initializes
				// RewardManager, which reads PlayerProfile): the clone is then found in the scene.
				go = (GameObject)Instantiate(asset);
				go.name = asset.name;
			}
		}
		if (go == null)
		{
			go = new GameObject(typeof(T).Name);
		}
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		DontDestroyOnLoad(go);
		return component;
	}
}
