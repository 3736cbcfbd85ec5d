// Stand-in for UnityEngine's yield instructions (YieldInstruction, CustomYieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, Coroutine, AsyncOperation), written for this project; only the members the game's scripts use.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly StandIn.Routine routine;
		internal Coroutine(StandIn.Routine routine) { this.routine = routine; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string sceneToLoad;
		internal float progressValue;
		internal bool done;
		internal int createdFrame;

		public bool allowSceneActivation { get; set; } = true;
		public float progress => progressValue;
		public bool isDone => done;
	}
}
