using UnityEngine;

/// <summary>
/// Removes editor-only objects in builds, before any of their other components run.
/// </summary>
public class DestroyIfRuntime : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		if (!Application.isEditor) {
			DestroyImmediate(gameObject);
		}
	}	
}
