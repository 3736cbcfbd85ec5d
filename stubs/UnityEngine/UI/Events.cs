// Stand-in for UnityEngine.Events (UnityAction, UnityEvent), written for this project; only the members the game's
// scripts use. Listeners added while a scene or prefab is built play the part of the ones a scene saves: a clone
// of the object gets them, pointed at the clone's own objects (Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke()
		{
			foreach (var l in listeners.ToArray()) l();
		}

		// A copy whose listeners on objects of the cloned hierarchy call their clones.
		internal UnityEvent CopyFor(Dictionary<Object, Object> map)
		{
			var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
			foreach (var l in listeners)
				copy.listeners.Add(l.Target is Object o && map.TryGetValue(o, out var clone)
					? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), clone, l.Method) : l);
			return copy;
		}
	}

}
