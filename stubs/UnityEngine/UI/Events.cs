// Stand-in for UnityEngine.Events (UnityAction, UnityEvent), written for this project; only the members the game's
// scripts use. Only runtime listeners exist (no listeners saved in scenes).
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
	}

}
