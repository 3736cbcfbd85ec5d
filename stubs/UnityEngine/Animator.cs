// Stand-in for Unity's Animator (Mecanim): a small state machine per layer. SetTrigger, SetInteger and Play
// enter a state; a state runs for its length (default AnimatorStates.DefaultLength) and then ends, going back
// to the layer's default state. What a project keeps in its animator controller assets (default states,
// lengths, looping states, which int value leads to which state, animation events) is set per controller
// name through UnityEngine.StandIn.AnimatorStates; an Animator uses the one named like its
// runtimeAnimatorController. Animation events are sent to the Animator's GameObject. The player loop calls
// Animator.UpdateAll once per frame.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Avatar : Object
	{
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		readonly int hash;
		readonly float len;

		internal AnimatorStateInfo(int hash, float length)
		{
			this.hash = hash;
			len = length;
		}

		public int shortNameHash { get { return hash; } }
		public float length { get { return len; } }
	}

	public class Animator : Behaviour
	{
		// Transition time after a trigger or int parameter moved the state machine.
		const float TransitionTime = 0.1f;

		class Layer
		{
			public string state;
			public float time;
			public float transition;
			public float weight;
		}

		class Data
		{
			public Layer[] layers;
			public HashSet<string> triggers = new HashSet<string>();
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public List<KeyValuePair<string, int>> changedInts = new List<KeyValuePair<string, int>>();
		}

		static readonly List<Animator> all = new List<Animator>();
		// Keyed by identity, so a cloned Animator starts with a fresh state machine.
		static readonly ConditionalWeakTable<Animator, Data> data = new ConditionalWeakTable<Animator, Data>();

		Avatar avatarValue;
		RuntimeAnimatorController controllerValue;

		internal Animator()
		{
			all.Add(this);
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controllerValue; }
			set { controllerValue = value; }
		}

		StandIn.AnimatorStates States
		{
			get { return StandIn.AnimatorStates.Of(controllerValue == null ? "" : controllerValue.name); }
		}

		public Avatar avatar
		{
			get { return avatarValue; }
			set { avatarValue = value; }
		}

		Data Machine()
		{
			return data.GetValue(this, a => new Data { layers = new Layer[0] });
		}

		Layer GetLayer(int index)
		{
			Data d = Machine();
			if (index >= d.layers.Length) {
				Layer[] layers = new Layer[index + 1];
				for (int i = 0; i < layers.Length; i++) {
					layers[i] = i < d.layers.Length ? d.layers[i] : new Layer { state = States.DefaultState(i), weight = i == 0 ? 1 : 0 };
				}
				d.layers = layers;
			}
			return d.layers[index];
		}

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (char c in name) {
				crc ^= (byte)c;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return (int)~crc;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer layer = GetLayer(layerIndex);
			return new AnimatorStateInfo(StringToHash(layer.state), States.Length(layer.state));
		}

		public bool IsInTransition(int layerIndex)
		{
			return GetLayer(layerIndex).transition > 0;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return GetLayer(layerIndex).weight;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			GetLayer(layerIndex).weight = weight;
		}

		public void SetTrigger(string name)
		{
			Machine().triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			Machine().triggers.Remove(name);
		}

		public void SetInteger(string name, int value)
		{
			Data d = Machine();
			int old;
			if (d.ints.TryGetValue(name, out old) && old == value) {
				return;
			}
			d.ints[name] = value;
			d.changedInts.Add(new KeyValuePair<string, int>(name, value));
		}

		// Enters the state at once, without a transition.
		public void Play(string stateName, int layer)
		{
			Machine().triggers.Remove(stateName);
			Enter(GetLayer(layer), stateName, 0);
		}

		// Back to the default states; parameters are kept.
		public void Rebind()
		{
			Data d = Machine();
			d.triggers.Clear();
			for (int i = 0; i < d.layers.Length; i++) {
				Enter(d.layers[i], States.DefaultState(i), 0);
			}
		}

		static void Enter(Layer layer, string state, float transition)
		{
			layer.state = state;
			layer.time = 0;
			layer.transition = transition;
		}

		// Called by the player loop once per frame with the scaled frame time.
		internal static void UpdateAll(float dt)
		{
			foreach (Animator animator in all.ToArray()) {
				if (animator == null) {
					all.Remove(animator);
					continue;
				}
				if (animator.enabled && animator.gameObject.activeInHierarchy) {
					animator.Step(dt);
				}
			}
		}

		void Step(float dt)
		{
			Data d = Machine();
			GetLayer(0);
			foreach (string trigger in d.triggers) {
				int layerIndex = States.LayerOf(trigger);
				Layer layer = GetLayer(layerIndex);
				if (layer.state != trigger) {
					Enter(layer, trigger, TransitionTime);
				}
			}
			d.triggers.Clear();
			foreach (KeyValuePair<string, int> change in d.changedInts) {
				string state = States.StateOf(change.Key, change.Value);
				if (state != null) {
					Layer layer = GetLayer(States.LayerOf(state));
					if (layer.state != state) {
						Enter(layer, state, TransitionTime);
					}
				}
			}
			d.changedInts.Clear();
			foreach (Layer layer in d.layers) {
				string state = layer.state;
				float length = States.Length(state);
				float before = layer.time;
				layer.time += dt;
				layer.transition -= dt;
				foreach (KeyValuePair<float, string> ev in States.Events(state)) {
					float at = ev.Key * length;
					bool crossed = States.Loops(state)
						? System.Math.Floor((before - at) / length) != System.Math.Floor((layer.time - at) / length) && layer.time >= at
						: before < at && layer.time >= at;
					if (crossed) {
						StandIn.Engine.SendMessageTo(gameObject, ev.Value);
					}
				}
				string idle = States.DefaultState(System.Array.IndexOf(d.layers, layer));
				if (layer.state == state && state != idle && layer.time >= length && !States.Loops(state)) {
					Enter(layer, idle, 0);
				}
			}
		}
	}
}

namespace UnityEngine.StandIn
{
	// What an animator controller asset holds, by controller name: state lengths (seconds), looping states,
	// the layer of a state, the default state per layer, which (int parameter, value) leads to which state,
	// and animation events (normalized time, method sent to the Animator's GameObject). A trigger enters
	// the state of its own name; an unknown state lasts DefaultLength.
	public class AnimatorStates
	{
		public const float DefaultLength = 0.6f;
		static readonly Dictionary<string, AnimatorStates> controllers = new Dictionary<string, AnimatorStates>();

		readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
		readonly HashSet<string> loops = new HashSet<string>();
		readonly Dictionary<string, int> layers = new Dictionary<string, int>();
		readonly Dictionary<int, string> defaults = new Dictionary<int, string>();
		readonly Dictionary<string, string> intStates = new Dictionary<string, string>();
		readonly Dictionary<string, List<KeyValuePair<float, string>>> events = new Dictionary<string, List<KeyValuePair<float, string>>>();
		static readonly List<KeyValuePair<float, string>> none = new List<KeyValuePair<float, string>>();

		public static AnimatorStates Of(string controller)
		{
			AnimatorStates states;
			if (!controllers.TryGetValue(controller, out states)) {
				controllers[controller] = states = new AnimatorStates();
			}
			return states;
		}

		public AnimatorStates State(string state, float length, bool loop = false, int layer = 0)
		{
			lengths[state] = length;
			if (loop) loops.Add(state); else loops.Remove(state);
			layers[state] = layer;
			return this;
		}

		public AnimatorStates Default(int layer, string state)
		{
			defaults[layer] = state;
			return this;
		}

		public AnimatorStates MapInteger(string parameter, int value, string state)
		{
			intStates[parameter + "=" + value] = state;
			return this;
		}

		public AnimatorStates Event(string state, float normalizedTime, string method)
		{
			List<KeyValuePair<float, string>> list;
			if (!events.TryGetValue(state, out list)) {
				events[state] = list = new List<KeyValuePair<float, string>>();
			}
			if (!list.Contains(new KeyValuePair<float, string>(normalizedTime, method))) {
				list.Add(new KeyValuePair<float, string>(normalizedTime, method));
			}
			return this;
		}

		internal float Length(string state)
		{
			float length;
			return lengths.TryGetValue(state, out length) ? length : DefaultLength;
		}

		internal bool Loops(string state)
		{
			return loops.Contains(state);
		}

		internal int LayerOf(string state)
		{
			int layer;
			return layers.TryGetValue(state, out layer) ? layer : 0;
		}

		internal string DefaultState(int layer)
		{
			string state;
			return defaults.TryGetValue(layer, out state) ? state : "Default";
		}

		internal string StateOf(string parameter, int value)
		{
			string state;
			return intStates.TryGetValue(parameter + "=" + value, out state) ? state : null;
		}

		internal List<KeyValuePair<float, string>> Events(string state)
		{
			List<KeyValuePair<float, string>> list;
			return events.TryGetValue(state, out list) ? list : none;
		}
	}
}
