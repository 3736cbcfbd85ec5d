// Stand-in for UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, handler interfaces,
// ExecuteEvents), written for this project; only the members the game's scripts use.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		/// <summary>
		/// Read-only here; Unity's current can also be set.
		/// </summary>
		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(s => s == null);
				foreach (var s in systems) if (s.isActiveAndEnabled) return s;
				return null;
			}
		}

		protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system passed in is dropped; Unity's event data keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler { }

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

		// Calls the function on every active and enabled handler component of the object.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			var handlers = new List<T>();
			foreach (var c in target.components)
				if (c is T h && !c.isDestroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
			foreach (var h in handlers) functor(h, eventData);
			return handlers.Count > 0;
		}
	}
}
