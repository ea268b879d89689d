// Stand-in for the Unity engine: Component, Transform, Behaviour and the plain built-in components.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectField;

		public GameObject gameObject { get { return gameObjectField; } }
		public Transform transform { get { return gameObjectField.transform; } }
		public override string name { get { return gameObjectField.name; } set { gameObjectField.name = value; } }
		public string tag { get { return gameObjectField.tag; } set { gameObjectField.tag = value; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObjectField.GetComponentsInChildren<T>(false); }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentField;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] internal Vector3 localPositionField;
		[NonSerialized] internal Quaternion localRotationField = Quaternion.identity;
		[NonSerialized] internal Vector3 localScaleField = Vector3.one;

		public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
		public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
		public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

		public Vector3 position
		{
			get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
			set { localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
			set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent
		{
			get { return parentField; }
			set {
				if (value == parentField) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (parentField != null) parentField.children.Remove(this);
				parentField = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				gameObject.RefreshActive();
			}
		}
		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.gameObject.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool enabledField = true;
		public bool enabled
		{
			get { return enabledField; }
			set {
				if (enabledField == value) return;
				enabledField = value;
				var mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && !destroyed && gameObject.activeInHierarchy)
					Engine.Send(mb, value ? mb.messages.OnEnable : mb.messages.OnDisable);
			}
		}
	}

	// Plain built-in components: they keep what is set on them.
	public class Renderer : Component
	{
		[SerializeField] bool enabledField = true;
		public bool enabled { get { return enabledField; } set { enabledField = value; } }
		public Material material { get; set; } = new Material();
		/// <summary>
		/// Here sharedMaterial and material are the same object, unlike Unity, where reading
		/// material gives the renderer its own copy of the shared material.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component
	{
		[SerializeField] Mesh meshField;
		public Mesh mesh { get { return meshField ?? (meshField = new Mesh()); } set { meshField = value; } }
	}

	public class Collider : Component
	{
		[SerializeField] bool enabledField = true;
		public bool enabled { get { return enabledField; } set { enabledField = value; } }
		// No physics scene: a ray hits nothing.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Matrix4x4 projectionMatrix = Matrix4x4.identity;
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

		// The first enabled camera tagged "MainCamera", as in Unity.
		public static Camera main
		{
			get {
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera")) {
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// Screen point to the camera's view, as a perspective projection (at the near plane at least).
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = pixelRect;
			float x = (p.x - r.x) / r.width, y = (p.y - r.y) / r.height, aspect = r.height == 0 ? 1f : r.width / r.height;
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Max(p.z, nearClipPlane);
			return transform.TransformPoint(new Vector3((x - 0.5f) * 2f * h * aspect, (y - 0.5f) * 2f * h, p.z));
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(origin, (origin - transform.position).normalized);
		}
	}

	// Nothing is heard: a clip "plays" from Play() until Stop(), or until its length (zero for a blank clip) has passed.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] float playStart;
		public bool isPlaying { get { return playing && clip != null && Time.time - playStart < clip.length; } }
		public void Play() { playing = true; playStart = Time.time; }
		/// <summary>
		/// Does nothing and leaves isPlaying as it was, unlike Unity, which plays the clip once
		/// alongside the source's own clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void Stop() { playing = false; }
	}

	public class Animation : Behaviour
	{
		public bool playAutomatically = true;
		/// <summary>
		/// Plays nothing and always gives false, which Unity does only when there is no clip to
		/// play.
		/// </summary>
		public bool Play() { return false; }
	}

	// No particles are drawn: a system (it loops) plays from Play() until Stop().
	public class ParticleSystem : Component
	{
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play(bool withChildren)
		{
			playing = true;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
		}
		public void Stop(bool withChildren)
		{
			playing = false;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
		}
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying) return true;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this && p.isPlaying) return true;
			return false;
		}
	}
}
