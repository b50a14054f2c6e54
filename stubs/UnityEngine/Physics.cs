// Stand-in for the Unity engine (UnityEngine): plain axis-aligned physics - rigid bodies, box colliders,
// contacts, triggers, raycasts and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		/// <summary>
		/// angularVelocity is stored but never applied, and the rotation freeze flags are never
		/// checked, so bodies never turn from it, unlike in Unity.
		/// </summary>
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
			{
				return;
			}
			switch (mode)
			{
			case ForceMode.VelocityChange:
				velocity += force;
				break;
			case ForceMode.Impulse:
				velocity += force / mass;
				break;
			case ForceMode.Force:
				velocity += force / mass * Time.fixedDeltaTime;
				break;
			case ForceMode.Acceleration:
				velocity += force * Time.fixedDeltaTime;
				break;
			}
		}

		// Pushes away from the explosion (lowered by upwardsModifier), weaker with distance, none beyond radius.
		public void AddExplosionForce (float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 away = position - (explosionPosition - Vector3.up * upwardsModifier);
			float distance = away.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			Vector3 direction = distance > 1e-5f ? away / distance : Vector3.up;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			AddForce (direction * (explosionForce * falloff), mode);
		}

		public void MoveRotation (Quaternion rot)
		{
			transform.rotation = rot;
		}

		internal bool frozen (int axis)
		{
			return (constraints & (RigidbodyConstraints)(2 << axis)) != 0;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// Aligned to the world axes: rotation and scale are ignored.
		public Bounds bounds
		{
			get { return new Bounds (transform.position + center, size); }
		}

		// The body of the nearest object upwards (this one first) that has a Rigidbody.
		internal Rigidbody body ()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Rigidbody rb = t.gameObject.GetComponent<Rigidbody> ();
				if (rb != null)
				{
					return rb;
				}
			}
			return null;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Transform transform { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public float distance { get; internal set; }
		public Vector3 point { get; internal set; }
	}

	public struct LayerMask
	{
		private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Opponent" };

		public int value;

		public static int NameToLayer (string layerName)
		{
			return Array.IndexOf (names, layerName);
		}

		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }
	}

	public static class Physics
	{
		private const float contactOffset = 0.01f; // boxes this close still touch (OnCollisionStay)

		private struct Box
		{
			public BoxCollider collider;
			public Rigidbody body;
			public Vector3 min;
			public Vector3 max;

			public GameObject receiver
			{
				get { return body != null ? body.gameObject : collider.gameObject; }
			}

			public bool dynamic
			{
				get { return body != null && !body.isKinematic; }
			}
		}

		private static HashSet<long> contacts = new HashSet<long> ();
		private static HashSet<long> triggers = new HashSet<long> ();

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default (RaycastHit);
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Box b in boxes ())
			{
				// Triggers are always skipped here, whereas Unity's Raycast hits trigger colliders
				// by default because Physics.queriesHitTriggers starts as true.
				if (b.collider.isTrigger || ((1 << b.collider.gameObject.layer) & layerMask) == 0)
				{
					continue;
				}
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				for (int axis = 0; axis < 3 && near <= far; axis++)
				{
					float o = get (origin, axis), d = get (dir, axis), lo = get (b.min, axis), hi = get (b.max, axis);
					if (Math.Abs (d) < 1e-8f)
					{
						if (o < lo || o > hi)
						{
							far = float.NegativeInfinity;
						}
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					near = Math.Max (near, Math.Min (t1, t2));
					far = Math.Min (far, Math.Max (t1, t2));
				}
				if (near <= far && near >= 0f && near <= best)
				{
					best = near;
					found = true;
					hitInfo = new RaycastHit
					{
						collider = b.collider,
						rigidbody = b.body,
						transform = b.receiver.transform,
						distance = near,
						point = origin + dir * near
					};
				}
			}
			return found;
		}

		internal static void clear ()
		{
			contacts.Clear ();
			triggers.Clear ();
		}

		// One fixed step: move the bodies, then contacts and triggers, pushing overlapping boxes apart.
		internal static void step (float dt)
		{
			foreach (Rigidbody rb in EngineHost.bodies)
			{
				if (rb.isKinematic || !rb.gameObject.activeInHierarchy)
				{
					continue;
				}
				// Bodies move only by their velocity and useGravity is never read, so no gravity
				// acts here, unlike Unity, which adds Physics.gravity each step to bodies with
				// useGravity set.
				Vector3 v = rb.velocity;
				for (int axis = 0; axis < 3; axis++)
				{
					if (rb.frozen (axis))
					{
						set (ref v, axis, 0f);
					}
				}
				rb.velocity = v;
				rb.position += v * dt;
			}
			List<Box> list = boxes ();
			var nowContacts = new HashSet<long> ();
			var nowTriggers = new HashSet<long> ();
			var events = new List<Action> ();
			for (int i = 0; i < list.Count; i++)
			{
				for (int j = i + 1; j < list.Count; j++)
				{
					Box a = list [i], b = list [j];
					if ((a.body != null && a.body == b.body) || apart (a, b))
					{
						continue;
					}
					long key = pairKey (a.collider, b.collider);
					if (a.collider.isTrigger || b.collider.isTrigger)
					{
						if ((a.body != null || b.body != null) && least (a, b, out _, out _) > 0f)
						{
							nowTriggers.Add (key);
							if (!triggers.Contains (key))
							{
								events.Add (() => trigger (a, b));
								// Only OnTriggerEnter is sent; this stub sends no OnTriggerStay or
								// OnTriggerExit, both of which Unity sends.
								events.Add (() => trigger (b, a));
							}
						}
						continue;
					}
					if (!a.dynamic && !b.dynamic)
					{
						continue;
					}
					float overlap = least (a, b, out int axis, out float sign);
					if (overlap <= -contactOffset)
					{
						continue;
					}
					nowContacts.Add (key);
					Vector3 normal = Vector3.zero;
					set (ref normal, axis, sign);
					Vector3 point = (Vector3.Max (a.min, b.min) + Vector3.Min (a.max, b.max)) * 0.5f;
					separate (a, b, axis, sign, Math.Max (overlap, 0f));
					// No OnCollisionExit is ever sent when a pair stops touching, unlike Unity.
					string message = contacts.Contains (key) ? "OnCollisionStay" : "OnCollisionEnter";
					events.Add (() => collide (message, a, b, normal, point));
					events.Add (() => collide (message, b, a, -normal, point));
				}
			}
			contacts = nowContacts;
			triggers = nowTriggers;
			foreach (Action e in events)
			{
				e ();
			}
		}

		private static List<Box> boxes ()
		{
			var list = new List<Box> ();
			foreach (BoxCollider c in EngineHost.colliders)
			{
				if (c.enabled && c.gameObject.activeInHierarchy)
				{
					Bounds bounds = c.bounds;
					list.Add (new Box { collider = c, body = c.body (), min = bounds.min, max = bounds.max });
				}
			}
			return list;
		}

		private static bool apart (Box a, Box b)
		{
			return a.min.z > b.max.z + contactOffset || b.min.z > a.max.z + contactOffset
				|| a.min.x > b.max.x + contactOffset || b.min.x > a.max.x + contactOffset
				|| a.min.y > b.max.y + contactOffset || b.min.y > a.max.y + contactOffset;
		}

		// Overlap along the axis where it is least; sign points from b towards a on that axis.
		private static float least (Box a, Box b, out int axis, out float sign)
		{
			float best = float.PositiveInfinity;
			axis = 0;
			for (int k = 0; k < 3; k++)
			{
				float o = Math.Min (get (a.max, k), get (b.max, k)) - Math.Max (get (a.min, k), get (b.min, k));
				if (o < best)
				{
					best = o;
					axis = k;
				}
			}
			sign = get (a.min, axis) + get (a.max, axis) >= get (b.min, axis) + get (b.max, axis) ? 1f : -1f;
			return best;
		}

		private static void separate (Box a, Box b, int axis, float sign, float overlap)
		{
			bool moveA = a.dynamic && !a.body.frozen (axis);
			bool moveB = b.dynamic && !b.body.frozen (axis);
			float share = moveA && moveB ? overlap * 0.5f : overlap;
			Vector3 va = moveA ? a.body.velocity : Vector3.zero;
			Vector3 vb = moveB ? b.body.velocity : Vector3.zero;
			float closing = (get (va, axis) - get (vb, axis)) * sign;
			float common = 0f;
			if (moveA && moveB)
			{
				common = (get (va, axis) * a.body.mass + get (vb, axis) * b.body.mass) / (a.body.mass + b.body.mass);
			}
			if (moveA)
			{
				Vector3 p = a.body.position;
				set (ref p, axis, get (p, axis) + sign * share);
				a.body.position = p;
				if (closing < 0f)
				{
					set (ref va, axis, common);
					a.body.velocity = va;
				}
			}
			if (moveB)
			{
				Vector3 p = b.body.position;
				set (ref p, axis, get (p, axis) - sign * share);
				b.body.position = p;
				if (closing < 0f)
				{
					set (ref vb, axis, common);
					b.body.velocity = vb;
				}
			}
		}

		private static void collide (string message, Box self, Box other, Vector3 normal, Vector3 point)
		{
			var collision = new Collision
			{
				gameObject = other.receiver,
				collider = other.collider,
				rigidbody = other.body,
				transform = other.receiver.transform,
				contacts = new[] { new ContactPoint { normal = normal, point = point } }
			};
			send (self.receiver, message, collision);
		}

		private static void trigger (Box self, Box other)
		{
			send (self.receiver, "OnTriggerEnter", other.collider);
			if (self.collider.gameObject != self.receiver)
			{
				send (self.collider.gameObject, "OnTriggerEnter", other.collider);
			}
		}

		// Physics messages reach disabled behaviours too, as in Unity, but not inactive objects.
		private static void send (GameObject target, string message, object arg)
		{
			if (!target.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in target.components.ToArray ())
			{
				if (c is MonoBehaviour mb)
				{
					mb.call (message, arg);
				}
			}
		}

		private static long pairKey (Collider a, Collider b)
		{
			int x = a.GetInstanceID (), y = b.GetInstanceID ();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		private static float get (Vector3 v, int axis)
		{
			return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
		}

		private static void set (ref Vector3 v, int axis, float value)
		{
			if (axis == 0)
			{
				v.x = value;
			}
			else if (axis == 1)
			{
				v.y = value;
			}
			else
			{
				v.z = value;
			}
		}
	}
}
