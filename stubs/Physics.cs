// Stands in for Unity (UnityEngine): plain physics, run headless. Not Unity itself. A Rigidbody's
// velocity moves its transform each step; when two colliders start to overlap and one of the two
// objects has a Rigidbody, both objects get OnCollisionEnter. No gravity, no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public abstract class Collider : Component
	{
		public Vector3 center;

		internal Vector3 worldCenter { get { return transform.position + transform.rotation * center; } }
	}

	/// <summary>Tested as a box along the world axes, whatever the rotation.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	public static class Physics
	{
		static HashSet<Tuple<Collider, Collider>> s_touching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Clear() { s_touching.Clear(); }

		internal static void Step(List<GameObject> live, float dt)
		{
			foreach (GameObject go in live) {
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb)
					go.transform.position += rb.velocity * dt;
			}

			List<Collider> colliders = live.SelectMany(go => go.components.OfType<Collider>()).ToList();
			bool[] hasBody = colliders.Select(c => (bool)c.GetComponent<Rigidbody>()).ToArray();
			HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || (!hasBody[i] && !hasBody[j]))
						continue;
					if (!Overlap(a, b))
						continue;
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					touching.Add(pair);
					if (!s_touching.Contains(pair)) {
						Enter(a.gameObject, b.gameObject);
						Enter(b.gameObject, a.gameObject);
					}
				}
			s_touching = touching;
		}

		static void Enter(GameObject go, GameObject other)
		{
			if (!go || !go.activeInHierarchy)
				return;
			Collision collision = new Collision { gameObject = other };
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				if (mb.enabled)
					Headless.Send(mb, "OnCollisionEnter", collision);
		}

		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null)
				return (sa.worldCenter - sb.worldCenter).sqrMagnitude <= (sa.radius + sb.radius) * (sa.radius + sb.radius);
			if (sa == null && sb == null) {
				Vector3 d = a.worldCenter - b.worldCenter;
				Vector3 s = (((BoxCollider)a).size + ((BoxCollider)b).size) * 0.5f;
				return Math.Abs(d.x) <= s.x && Math.Abs(d.y) <= s.y && Math.Abs(d.z) <= s.z;
			}
			SphereCollider sphere = sa ?? sb;
			BoxCollider box = (BoxCollider)(sa == null ? a : b);
			Vector3 c = sphere.worldCenter, bc = box.worldCenter, h = box.size * 0.5f;
			Vector3 nearest = new Vector3(
				Math.Max(bc.x - h.x, Math.Min(c.x, bc.x + h.x)),
				Math.Max(bc.y - h.y, Math.Min(c.y, bc.y + h.y)),
				Math.Max(bc.z - h.z, Math.Min(c.z, bc.z + h.z)));
			return (nearest - c).sqrMagnitude <= sphere.radius * sphere.radius;
		}
	}
}
