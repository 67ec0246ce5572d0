// Stand-in for the Unity engine: objects, components, game objects and transforms. Behaviours get
// Unity's messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) from Runtime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { None, HideAndDontSave = 61 }
	public enum Space { World, Self }

	public class Object
	{
		internal bool _destroyed;
		private string _name;

		public string name
		{
			get { return this is Component c ? c.gameObject._name : _name; }
			set { if (this is Component c) c.gameObject._name = value; else _name = value; }
		}
		public HideFlags hideFlags { get; set; }

		/// <summary>Unity's "still alive" test: false for null and for destroyed objects.</summary>
		public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists._destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static Object Instantiate(Object original) => Runtime.Clone((GameObject)original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Runtime.Clone((GameObject)original, new Pose(position, rotation));
		public static void Destroy(Object obj) => Runtime.Destroy(obj, false);
		public static void DestroyObject(Object obj) => Destroy(obj);
		public static void DestroyImmediate(Object obj) => Runtime.Destroy(obj, true);
		public static T[] FindObjectsOfType<T>() where T : Component => Runtime.FindAll<T>();
		public override string ToString() => name;
	}

	internal struct Pose
	{
		public Vector3 position;
		public Quaternion rotation;
		public Pose(Vector3 p, Quaternion r) { position = p; rotation = r; }
	}

	public class Component : Object
	{
		internal GameObject _go;
		internal bool _awoken;

		public GameObject gameObject => _go;
		public Transform transform => _go.transform;
		public string tag { get => _go.tag; set => _go.tag = value; }
		public T GetComponent<T>() => _go.GetComponent<T>();
		public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();
		public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true, _started;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_awoken && _go.activeInHierarchy) Runtime.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => _enabled && _go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour { }

	public class ScriptableObject : Object { }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true;
		internal string _scene;

		public Transform transform { get; }
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { _go = this };
			_components.Add(transform);
			Runtime.Register(this);
		}

		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			if (was != activeInHierarchy) Runtime.Activate(this, value);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			_components.Add(c);
			Runtime.Added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in _components)
				if (c is T t && !c._destroyed) return t;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			var all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list)
		{
			foreach (var c in _components)
				if (c is T t && !c._destroyed) list.Add(t);
			foreach (var child in transform._children) child.gameObject.Collect(list);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public static GameObject Find(string name) => Runtime.Find(name);
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
			set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Transform parent { get => _parent; set => SetParent(value, true); }
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
		}

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : rotation * translation;
		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
	}
}
