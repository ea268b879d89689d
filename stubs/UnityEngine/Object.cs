// Stand-in for the Unity engine: UnityEngine.Object (null semantics, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] int instanceId = ++lastId;
		[NonSerialized] string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

		internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { if ((object)obj != null) Engine.destroys.Add(obj); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		// Clones a GameObject's hierarchy with its components (as Unity does: serialized fields are copied,
		// references into the cloned hierarchy point at the clones), then wakes the clones.
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null) {
				// Reference-type fields end up shared with the original because this is a shallow
				// copy, unlike Unity, which gives an instantiated ScriptableObject its own copy of
				// its serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++lastId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source.transform, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			root.name = source.name + "(Clone)";
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			root.RefreshActive();
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform t, Dictionary<object, object> map)
		{
			GameObject src = t.gameObject;
			var go = new GameObject(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfField = src.activeSelf;
			Transform ct = go.transform;
			ct.localPositionField = t.localPosition;
			ct.localRotationField = t.localRotation;
			ct.localScaleField = t.localScale;
			map[src] = go;
			map[t] = ct;
			foreach (Component c in src.components.ToArray())
				if (!(c is Transform) && Alive(c)) map[c] = go.CreateComponent(c.GetType());
			foreach (Transform child in t.children.ToArray()) {
				GameObject cc = CloneTree(child, map);
				cc.transform.parentField = ct;
				ct.children.Add(cc.transform);
			}
			return go;
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			object mapped;
			return value != null && map.TryGetValue(value, out mapped) ? mapped : value;
		}

		// Copies the fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type type = src.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType) {
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
					if (!Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
				}
			}
		}

		static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || type.IsPrimitive || type.IsEnum) return value;
			if (value is Object) return Remap(value, map);
			if (type.IsArray) {
				var a = (Array)value;
				var copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map, depth), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(CopyValue(item, type.GetGenericArguments()[0], map, depth));
				return list;
			}
			if (type.IsValueType || depth >= 7 || type.IsAbstract) return value;
			object clone = Activator.CreateInstance(type, true);
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface) return false;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
		}
	}

	[Flags]
	public enum HideFlags { DontSave = 52 }

	public class ScriptableObject : Object { }
}
