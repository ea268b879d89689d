// Stand-in for the Unity engine: the frame loop that the host and the tests drive (EngineLoop), and its scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	// One frame: Start of new behaviours, Update, Invoke, coroutines, LateUpdate,
	// end-of-frame coroutines, pending Destroys. Time follows the real clock.
	public static class EngineLoop
	{
		static bool ticking;

		public static void Tick()
		{
			if (ticking) return;
			ticking = true;
			try {
				Time.Advance();
				Engine.phase = Engine.Phase.Frame;
				Engine.RunStarts();
				// Coroutines waiting on WaitForFixedUpdate resume exactly once a frame here, and
				// no FixedUpdate message is sent, unlike Unity, whose fixed steps run at their own
				// rate, none or several in a frame.
				Engine.ResumeCoroutines(Engine.Wait.FixedUpdate);
				Engine.RunStarts();
				Engine.ForEachActive(m => m.Update);
				Engine.RunInvokes();
				Engine.ResumeCoroutines(Engine.Wait.Frame);
				Engine.ForEachActive(m => m.LateUpdate);
				Engine.phase = Engine.Phase.EndOfFrame;
				Engine.ResumeCoroutines(Engine.Wait.EndOfFrame);
				Engine.RunDestroys();
			} finally {
				Engine.phase = Engine.Phase.Outside;
				ticking = false;
			}
		}

		// Ticks, sleeping 5 ms between frames, until done() or the timeout; returns whether done.
		public static bool RunUntil(Func<bool> done, float timeoutSeconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done()) {
				if (clock.Elapsed.TotalSeconds >= timeoutSeconds) return false;
				Tick();
				Thread.Sleep(5);
			}
			return true;
		}

		// Runs frames at 60 a second until Application.Quit().
		public static void Run()
		{
			while (!Engine.quit) {
				Stopwatch frame = Stopwatch.StartNew();
				Tick();
				Thread.Sleep(Math.Max(1000 / 60 - (int)frame.ElapsedMilliseconds, 1));
			}
		}

		// Destroys every object and clears all scheduled work and the clock (for test isolation).
		public static void Reset()
		{
			foreach (GameObject go in Engine.objects.ToArray())
				if (!go.destroyed && go.transform.parentField == null) Engine.DestroyNow(go);
			Engine.objects.Clear();
			Engine.behaviours.Clear();
			Engine.pendingStart.Clear();
			Engine.coroutines.Clear();
			Engine.invokes.Clear();
			Engine.destroys.Clear();
			Engine.quit = false;
			Time.Reset();
		}
	}

	internal static class Engine
	{
		internal enum Phase { Outside, Frame, EndOfFrame }
		internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Poll, Coroutine }
		internal sealed class InvokeCall { public MonoBehaviour target; public string method; public float time; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		internal static readonly List<Object> destroys = new List<Object>();
		internal static Phase phase;
		internal static bool quit;

		// The messages a behaviour type answers, found by name at any access level, as Unity does.
		internal sealed class Messages
		{
			internal sealed class Msg { public MethodInfo method; public int args; }
			static readonly Dictionary<Type, Messages> types = new Dictionary<Type, Messages>();
			static readonly Dictionary<KeyValuePair<Type, string>, Msg> found = new Dictionary<KeyValuePair<Type, string>, Msg>();
			/// <summary>
			/// The loop sends only these messages, so FixedUpdate and OnGUI methods are not called
			/// each frame as Unity calls them; SendMessage can still reach any method by name.
			/// </summary>
			internal Msg Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationQuit;

			internal static Messages For(Type t)
			{
				Messages m;
				if (!types.TryGetValue(t, out m)) {
					types[t] = m = new Messages {
						Awake = Find(t, "Awake"), Start = Find(t, "Start"), Update = Find(t, "Update"), LateUpdate = Find(t, "LateUpdate"),
						OnEnable = Find(t, "OnEnable"), OnDisable = Find(t, "OnDisable"),
						OnDestroy = Find(t, "OnDestroy"), OnApplicationQuit = Find(t, "OnApplicationQuit")
					};
				}
				return m;
			}

			internal static Msg Find(Type t, string name)
			{
				var key = new KeyValuePair<Type, string>(t, name);
				Msg msg;
				if (found.TryGetValue(key, out msg)) return msg;
				for (Type type = t; msg == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
					foreach (MethodInfo mi in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition && (msg == null || mi.GetParameters().Length == 0))
							msg = new Msg { method = mi, args = mi.GetParameters().Length };
				return found[key] = msg;
			}
		}

		internal static Type FindType(string name)
		{
			foreach (Type t in typeof(Engine).Assembly.GetTypes()) if (t.Name == name || t.FullName == name) return t;
			return null;
		}

		// Calls a message; an exception is logged, as Unity does, and the caller goes on.
		internal static object Call(MonoBehaviour mb, Messages.Msg m, object arg)
		{
			if (m == null) return null;
			try {
				return m.method.Invoke(mb, m.args == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			return null;
		}
		internal static void Send(MonoBehaviour mb, Messages.Msg m)
		{
			var routine = Call(mb, m, null) as IEnumerator;
			if (routine != null) StartCoroutine(mb, routine, null);
		}
		internal static bool SendMessage(MonoBehaviour mb, string name, object arg)
		{
			Messages.Msg m = Messages.Find(mb.GetType(), name);
			if (m == null) return false;
			Call(mb, m, arg);
			return true;
		}

		internal static void RunStarts()
		{
			foreach (MonoBehaviour mb in pendingStart.ToArray()) {
				if (mb.destroyed) { pendingStart.Remove(mb); continue; }
				if (mb.started || !mb.enabledField || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				pendingStart.Remove(mb);
				Send(mb, mb.messages.Start);
			}
		}

		internal static void ForEachActive(Func<Messages, Messages.Msg> message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				Messages.Msg m = message(mb.messages);
				if (m != null && mb.started && mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, m, null);
			}
		}

		internal static void RunInvokes()
		{
			foreach (InvokeCall call in invokes.ToArray()) {
				if (!invokes.Contains(call) || call.time > Time.time) continue;
				invokes.Remove(call);
				if (call.target.destroyed) continue;
				Messages.Msg m = Messages.Find(call.target.GetType(), call.method);
				if (m == null || m.args != 0) Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
				else Call(call.target, m, null);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.destroyed || owner.gameObjectField == null || !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner.gameObjectField == null ? "" : owner.name) + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		// Runs a coroutine up to its next yield and files it under what it waits for.
		static void Step(Coroutine c)
		{
			object y;
			try {
				bool more = c.routine.MoveNext();
				if (c.done) return;
				if (!more) { Finish(c); return; }
				y = c.routine.Current;
			} catch (Exception e) {
				Debug.LogException(e);
				Finish(c);
				return;
			}
			c.frame = Time.frameCount + 1;
			c.wait = Wait.Frame;
			if (y is WaitForSeconds) {
				c.wait = Wait.Seconds;
				c.time = Time.time + ((WaitForSeconds)y).seconds;
			} else if (y is WaitForEndOfFrame) {
				c.wait = Wait.EndOfFrame;
				if (phase == Phase.Frame) c.frame = Time.frameCount;
			} else if (y is WaitForFixedUpdate) {
				c.wait = Wait.FixedUpdate;
			} else if (y is WWW) {
				var www = (WWW)y;
				c.wait = Wait.Poll;
				c.ready = () => www.isDone;
			} else if (y is AsyncOperation) {
				var op = (AsyncOperation)y;
				c.wait = Wait.Poll;
				c.ready = () => op.isDone;
			} else if (y is IEnumerator || y is Coroutine) {
				Coroutine child = y as Coroutine ?? StartCoroutine(c.owner, (IEnumerator)y, null);
				if (child != null && !child.done) {
					c.wait = Wait.Coroutine;
					child.onDone += () => { if (!c.done && c.wait == Wait.Coroutine) Step(c); };
				}
			}
		}

		static void Finish(Coroutine c)
		{
			if (c.done) return;
			c.done = true;
			coroutines.Remove(c);
			if (c.onDone != null) c.onDone();
		}

		// Resumes the coroutines due at this point of the frame (Frame also covers WaitForSeconds, WWW and AsyncOperation).
		internal static void ResumeCoroutines(Wait point)
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.frame > Time.frameCount) continue;
				bool due = c.wait == point;
				if (point == Wait.Frame)
					due |= c.wait == Wait.Seconds && c.time <= Time.time || c.wait == Wait.Poll && c.ready();
				if (due) Step(c);
			}
		}

		// Stops the coroutines of a behaviour that match (all when match is null).
		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			List<Coroutine> stopped = coroutines.FindAll(c => c.owner == (object)owner && (match == null || match(c)));
			foreach (Coroutine c in stopped) { c.done = true; coroutines.Remove(c); }
			foreach (Coroutine c in stopped) if (c.onDone != null) c.onDone();
		}

		internal static void RunDestroys()
		{
			foreach (Object d in destroys.ToArray()) {
				destroys.Remove(d);
				DestroyNow(d);
			}
		}

		// Destroys at once: OnDisable and OnDestroy for the behaviours that were awake, the object becomes null.
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			var go = obj as GameObject;
			if (go != null) {
				Transform parent = go.transform.parentField;
				if (parent != null) parent.children.Remove(go.transform);
				go.transform.parentField = null;
				var all = new List<GameObject>();
				Collect(go, all);
				foreach (GameObject g in all) {
					bool wasActive = g.activeCache;
					g.activeCache = false;
					foreach (Component c in g.components.ToArray()) {
						var mb = c as MonoBehaviour;
						if (mb != null && wasActive && mb.awoken && mb.enabledField && !mb.destroyed) Send(mb, mb.messages.OnDisable);
					}
				}
				foreach (GameObject g in all) {
					foreach (Component c in g.components.ToArray()) DestroyComponent(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				return;
			}
			var comp = obj as Component;
			if (comp is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (comp != null) {
				var mb = comp as MonoBehaviour;
				if (mb != null && mb.awoken && mb.enabledField && comp.gameObject.activeInHierarchy) Send(mb, mb.messages.OnDisable);
				DestroyComponent(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.transform.children) Collect(t.gameObject, all);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb != null) {
				StopCoroutines(mb, null);
				if (mb.awoken) Send(mb, mb.messages.OnDestroy);
				StopCoroutines(mb, null);
				behaviours.Remove(mb);
				pendingStart.Remove(mb);
			}
			c.destroyed = true;
			if (!(c is Transform)) c.gameObject.components.Remove(c);
		}

		/// <summary>
		/// Only sets quit and sends OnApplicationQuit: objects stay alive and get no OnDisable or
		/// OnDestroy, unlike Unity, which also destroys the scene's objects on quitting.
		/// </summary>
		internal static void ApplicationQuit()
		{
			if (quit) return;
			quit = true;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken) Send(mb, mb.messages.OnApplicationQuit);
		}
	}
}
