// Stand-in for the Unity engine: GameObject (components, activation, tags, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfField = true;
		[NonSerialized] internal bool activeCache;   // active in hierarchy, as last announced to the components
		[NonSerialized] Transform transformField;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			transformField = (Transform)CreateComponent(typeof(Transform));
			activeCache = live;
			Engine.objects.Add(this);
		}

		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored as the layer, unlike Unity, which rejects values outside 0 to 31 with
		/// an error.
		/// </summary>
		public int layer { get; set; }
		public Transform transform { get { return transformField; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy { get { return activeCache && !destroyed; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			activeSelfField = value;
			RefreshActive();
		}

		// Marks the whole subtree with its new activeInHierarchy first, as the engine does, then announces
		// the change to the components (Awake, OnEnable, OnDisable), parents before children.
		internal void RefreshActive()
		{
			var changed = new List<GameObject>();
			MarkActive(changed);
			foreach (GameObject go in changed) go.Announce(go.activeCache);
		}

		void MarkActive(List<GameObject> changed)
		{
			if (destroyed) return;
			Transform p = transformField.parentField;
			bool now = activeSelfField && (p == null || p.gameObject.activeCache);
			if (now == activeCache) return;
			activeCache = now;
			changed.Add(this);
			foreach (Transform child in transformField.children) child.gameObject.MarkActive(changed);
		}

		void Announce(bool now)
		{
			foreach (Component c in components.ToArray()) {
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || activeCache != now) continue;
				if (now) {
					if (!mb.awoken) mb.DoAwake();
					else if (mb.enabledField) Engine.Send(mb, mb.messages.OnEnable);
				} else {
					if (mb.awoken && mb.enabledField) Engine.Send(mb, mb.messages.OnDisable);
					Engine.StopCoroutines(mb, null);
				}
			}
		}

		internal Component CreateComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectField = this;
			components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null) Engine.behaviours.Add(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return transformField;
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.type != null && GetComponent(r.type) == null) AddComponent(r.type);
			Component c = CreateComponent(componentType);
			var mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy) mb.DoAwake();
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type)
		{
			return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transformField.children) {
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transformField.children) child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) received |= Engine.SendMessage((MonoBehaviour)c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// "/A/B" starts at a root object; "A/B" or "Name" may start anywhere. Only active objects are found.
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (go.destroyed || go.name != parts[0] || (rooted && go.transform.parentField != null)) continue;
				Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object carries just gives an empty array here, and so null from
			// FindGameObjectWithTag, unlike Unity, which throws when the tag is not defined in the
			// project.
			return Engine.objects.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
