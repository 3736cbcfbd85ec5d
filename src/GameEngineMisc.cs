using UnityEngine;

/// <summary>
/// Scene helpers of the engine layer.
/// </summary>
public static class GameEngineMisc
{
	/// <summary>
	/// Destroys the children of parent, e.g. the nodes of a list before it is built again.
	/// Destroy only takes effect at the end of the frame, so detaching takes the children out of
	/// parent at once and deactivating stops them from running or being found until then.
	/// </summary>
	public static void DestroyChildGameObjects(Transform parent, bool includeInactive, bool detach, bool deactivate)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			Transform child = parent.GetChild(i);
			if (!includeInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			if (deactivate)
			{
				child.gameObject.SetActive(false);
			}
			if (detach)
			{
				child.SetParent(null);
			}
			Object.Destroy(child.gameObject);
		}
	}
}
