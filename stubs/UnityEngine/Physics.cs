// Stand-in for Unity's physics (Collider, BoxCollider, SphereCollider, CapsuleCollider, Rigidbody,
// RaycastHit, Collision, Physics, LayerMask), plain: colliders are axis-aligned boxes, bodies move
// in fixed steps with gravity, forces and drag, swept so a fast bullet can't pass through a body.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public Vector3 center;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal abstract Vector3 HalfSize { get; }
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = transform.lossyScale;
			// The half-size is not rotated, so the box stays aligned with the world axes however
			// the object turns, whereas Unity's colliders rotate with their transform.
			Vector3 h = Vector3.Scale(HalfSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			min = c - h;
			max = c + h;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Vector3 HalfSize { get { return size / 2; } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		/// <summary>
		/// A sphere counts as the box around it, so its corners collide where Unity's round sphere
		/// would not.
		/// </summary>
		internal override Vector3 HalfSize { get { return new Vector3(radius, radius, radius); } }
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2;
		/// <summary>
		/// A capsule likewise counts as its bounding box, not Unity's rounded shape.
		/// </summary>
		internal override Vector3 HalfSize { get { return new Vector3(radius, Math.Max(height / 2, radius), radius); } }
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool freezeRotation;
		internal Vector3 force;
		// Velocity += force / mass x fixed step, at the next step.
		public void AddForce(Vector3 f) { force += f; }
		/// <summary>
		/// The position is ignored, so no torque results, unlike Unity.
		/// </summary>
		public void AddForceAtPosition(Vector3 f, Vector3 position) { force += f; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Transform transform { get { Rigidbody rb = rigidbody; return rb ? rb.transform : collider.transform; } }
	}

	public class Collision
	{
		public Collider collider;
		/// <summary>
		/// Carries only the other collider, with none of Unity's contact points or relative
		/// velocity.
		/// </summary>
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).Live) list.Add((Collider)c);
			return list;
		}

		public static void IgnoreCollision(Collider a, Collider b) { ignored.Add((a, b)); ignored.Add((b, a)); }

		// Where the ray (origin + t dir) enters the box, or -1; a ray starting inside gives -1.
		static float Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out Vector3 normal)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			normal = Vector3.zero;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
				float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
				float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
				float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
				if (Math.Abs(da) < 1e-9f)
				{
					if (oa < lo || oa > hi) return -1;
					continue;
				}
				float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				if (Math.Min(t1, t2) > near)
				{
					near = Math.Min(t1, t2);
					normal = Vector3.zero;
					float s = da > 0 ? -1 : 1;
					if (axis == 0) normal.x = s; else if (axis == 1) normal.y = s; else normal.z = s;
				}
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || near < 0) return -1;
			return near;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
		// The nearest hit, skipping colliders that hold the origin and layers not in the mask.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = maxDistance;
			bool hit = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 min, max, n;
				c.Bounds(out min, out max);
				float t = Enter(origin, d, min, max, out n);
				if (t < 0 || t > best) continue;
				best = t;
				hit = true;
				hitInfo = new RaycastHit { point = origin + d * t, distance = t, collider = c };
			}
			return hit;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Colliders().FindAll(c =>
			{
				Vector3 min, max;
				c.Bounds(out min, out max);
				Vector3 p = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				return (p - position).sqrMagnitude <= radius * radius;
			}).ToArray();
		}

		// One fixed step: gravity, forces, drag, the swept move, push-out from contacts, then
		// OnCollisionEnter on a contact's first step and OnCollisionStay after, to both objects.
		internal static void Step(float dt)
		{
			List<Collider> all = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> order = new List<(Collider, Collider)>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				Rigidbody rb = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
				if (!rb) continue;
				Vector3 v = rb.velocity;
				if (rb.useGravity) v += gravity * dt;
				v += rb.force / rb.mass * dt;
				rb.force = Vector3.zero;
				v *= Mathf.Clamp01(1 - rb.drag * dt);
				Collider body = all.Find(c => c.gameObject == go);
				if (!body) { go.transform.position += v * dt; rb.velocity = v; continue; }
				List<Collider> others = all.FindAll(c => c.gameObject != go && !ignored.Contains((body, c)) && c.attachedRigidbody != rb);
				Vector3 min, max;
				body.Bounds(out min, out max);
				Vector3 half = (max - min) / 2, mid = (max + min) / 2, move = v * dt;
				float first = 1;
				Collider hitFirst = null;
				Vector3 hitNormal = Vector3.zero;
				foreach (Collider o in others)
				{
					Vector3 omin, omax, n;
					o.Bounds(out omin, out omax);
					float t = Enter(mid, move, omin - half, omax + half, out n);
					if (t >= 0 && t < first) { first = t; hitFirst = o; hitNormal = n; }
				}
				go.transform.position += move * first;
				if (hitFirst) v -= hitNormal * Math.Min(0, Vector3.Dot(v, hitNormal));
				foreach (Collider o in others)
				{
					Vector3 omin, omax;
					body.Bounds(out min, out max);
					o.Bounds(out omin, out omax);
					float px = Math.Min(max.x, omax.x) - Math.Max(min.x, omin.x);
					float py = Math.Min(max.y, omax.y) - Math.Max(min.y, omin.y);
					float pz = Math.Min(max.z, omax.z) - Math.Max(min.z, omin.z);
					if (o != hitFirst && (px <= 0 || py <= 0 || pz <= 0)) continue;
					if (o != hitFirst)
					{
						// Out along the axis of least depth, the velocity into it removed.
						Vector3 n = Vector3.zero, oc = (omin + omax) / 2, bc = (min + max) / 2;
						if (px <= py && px <= pz) n.x = bc.x < oc.x ? -px : px;
						else if (py <= pz) n.y = bc.y < oc.y ? -py : py;
						else n.z = bc.z < oc.z ? -pz : pz;
						go.transform.position += n;
						n = n.normalized;
						v -= n * Math.Min(0, Vector3.Dot(v, n));
					}
					if (!now.Contains((o, body)) && now.Add((body, o))) order.Add((body, o));
				}
				rb.velocity = v;
			}
			// Pairs that stop touching just drop out of contacts; no OnCollisionExit is sent,
			// whereas Unity sends one.
			HashSet<(Collider, Collider)> before = contacts;
			contacts = now;
			foreach ((Collider a, Collider b) in order)
			{
				string message = before.Contains((a, b)) || before.Contains((b, a)) ? "OnCollisionStay" : "OnCollisionEnter";
				Notify(a.gameObject, b, message);
				Notify(b.gameObject, a, message);
			}
		}

		static void Notify(GameObject go, Collider other, string message)
		{
			if (!go.activeInHierarchy) return;
			try { Engine.Send(go, message, new Collision { collider = other }, true, SendMessageOptions.DontRequireReceiver); }
			catch (Exception e) { Engine.Report(e); }
		}
	}
}
