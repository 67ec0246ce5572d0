// Stand-in for the Unity engine's built-in components: box colliders with ray casts and trigger
// messages, rigidbodies and locked joints, renderers, cameras, lights and audio. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public RaycastHit(Collider collider, Vector3 point, float distance) { this.collider = collider; this.point = point; this.distance = distance; }
		public Collider collider { get; }
		public Vector3 point { get; }
		public float distance { get; }
	}

	public static class Physics
	{
		private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

		/// <summary>The nearest collider on the mask that the ray meets within maxDistance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (var c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Intersect(origin, dir, out float d) && d <= maxDistance)
				{
					maxDistance = d;
					hitInfo = new RaycastHit(c, origin + dir * d, d);
					found = true;
				}
			return found;
		}

		/// <summary>Moves jointed objects, then sends OnTriggerEnter and OnTriggerExit where a rigidbody's collider
		/// meets a trigger.</summary>
		internal static void Step()
		{
			foreach (var joint in Object.FindObjectsOfType<Joint>()) joint.Follow();
			var all = Object.FindObjectsOfType<Collider>();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var trigger in all)
				if (trigger.enabled && trigger.isTrigger)
					foreach (var body in all)
						if (body.enabled && !body.isTrigger && body.GetComponentInParent<Rigidbody>() != null && trigger.bounds.Intersects(body.bounds))
							now.Add((trigger, body));
			foreach (var p in _touching)
				if (!now.Contains(p) && p.Item1 && p.Item2) Notify(p, "OnTriggerExit");
			foreach (var p in now)
				if (!_touching.Contains(p)) Notify(p, "OnTriggerEnter");
			_touching = now;
		}

		private static void Notify((Collider trigger, Collider body) p, string message)
		{
			foreach (var c in p.trigger.gameObject._components.ToArray()) Runtime.Send(c, message, p.body);
			foreach (var c in p.body.GetComponentInParent<Rigidbody>().gameObject._components.ToArray()) Runtime.Send(c, message, p.trigger);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		internal bool Intersect(Vector3 origin, Vector3 dir, out float distance)
		{
			float near = 0f, far = float.MaxValue;
			Vector3 lo = bounds.min, hi = bounds.max;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
				float d = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
				float a = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
				float b = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
				if (Mathf.Abs(d) < 1e-6f)
				{
					if (o < a || o > b) return false;
					continue;
				}
				float t1 = (a - o) / d, t2 = (b - o) / d;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far) return false;
			}
			distance = near;
			return true;
		}
	}

	/// <summary>An axis-aligned box around the object's position.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds => new Bounds(transform.position + transform.rotation * center, size);
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
	}

	/// <summary>A joint whose linear motions are all locked holds its object where it was on the connected body.</summary>
	public class Joint : Component
	{
		private Rigidbody _body;
		private Vector3 _offset;
		private Quaternion _turn;

		public Rigidbody connectedBody
		{
			get { return _body; }
			set
			{
				_body = value;
				if (value == null) return;
				_offset = Quaternion.Inverse(value.transform.rotation) * (transform.position - value.transform.position);
				_turn = Quaternion.Inverse(value.transform.rotation) * transform.rotation;
			}
		}

		internal void Follow()
		{
			var c = this as ConfigurableJoint;
			if (!_body || c == null || c.xMotion != ConfigurableJointMotion.Locked || c.yMotion != ConfigurableJointMotion.Locked || c.zMotion != ConfigurableJointMotion.Locked) return;
			transform.position = _body.transform.position + _body.transform.rotation * _offset;
			transform.rotation = _body.transform.rotation * _turn;
		}
	}

	public enum ConfigurableJointMotion { Locked, Limited, Free }

	public class ConfigurableJoint : Joint
	{
		public ConfigurableJointMotion xMotion, yMotion, zMotion;
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		/// <summary>The size of what is drawn, around the object's position.</summary>
		public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
		public Bounds bounds => new Bounds(transform.position + localBounds.center, localBounds.size);
	}

	public class Camera : Behaviour
	{
		public float farClipPlane = 1000f;
		public float fieldOfView = 60f;
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;

		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			clip = oneShot;
			volume = volumeScale;
			isPlaying = true;
		}
	}

	public static class AudioListener
	{
		public static bool pause;
	}
}
