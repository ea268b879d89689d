// Stand-in for the Unity engine: MonoBehaviour (messages by name, coroutines, Invoke) and yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		[NonSerialized] internal Engine.Messages messages;

		public MonoBehaviour() { messages = Engine.Messages.For(GetType()); }

		internal void DoAwake()
		{
			awoken = true;
			Engine.pendingStart.Add(this);
			Engine.Send(this, messages.Awake);
			if (enabledField && !destroyed && gameObject.activeInHierarchy) Engine.Send(this, messages.OnEnable);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			Engine.Messages.Msg m = Engine.Messages.Find(GetType(), methodName);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = Engine.Call(this, m, value) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.InvokeCall { target = this, method = methodName, time = Time.time + time });
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal Engine.Wait wait;
		internal int frame;            // the frame from which it may resume
		internal float time;           // WaitForSeconds: the game time from which it may resume
		internal Func<bool> ready;     // WWW / AsyncOperation: done
		internal bool done;
		internal Action onDone;        // resumes the coroutines waiting on this one
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// Nothing loads in the background here: an operation is done when it is made.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}
}
