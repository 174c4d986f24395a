// Stand-in for the Unity engine: sphere and box colliders, line and ray casts, and rigidbodies
// that fall, are pushed out of the colliders without a body, with friction, and report
// their first contact.
// Boxes stay axis-aligned; sizes are in world units.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public struct LayerMask {
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public struct RaycastHit {
		public Vector3 point;
		public Vector3 normal;
		public Transform transform;
	}

	public class Collision { }

	public enum ForceMode { Impulse }

	public enum CollisionDetectionMode { Discrete }

	public abstract class Collider : Component {
		// The distance along the ray to where it enters this collider, and the normal there.
		internal abstract bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal);

		// How far a sphere reaches into this collider, and the way out.
		internal abstract bool Penetration(Vector3 center, float radius, out Vector3 normal, out float depth);
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;

		// A line that starts inside reports where it leaves, with the outward normal.
		internal override bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal) {
			Vector3 center = transform.position;
			Vector3 oc = origin - center;
			float b = Vector3.Dot(oc, direction);
			float c = Vector3.Dot(oc, oc) - radius * radius;
			float disc = b * b - c;
			distance = 0f;
			normal = Vector3.zero;
			if (disc < 0f) {
				return false;
			}
			float root = (float)Math.Sqrt(disc);
			// A ray that starts inside the sphere hits its far side here, unlike Unity, which does
			// not report a collider that the ray starts in.
			distance = c > 0f ? -b - root : -b + root;
			if (distance < 0f) {
				return false;
			}
			normal = (origin + direction * distance - center).normalized;
			return true;
		}

		internal override bool Penetration(Vector3 center, float otherRadius, out Vector3 normal, out float depth) {
			Vector3 d = center - transform.position;
			float dist = d.magnitude;
			normal = dist > 1e-6f ? d / dist : Vector3.up;
			depth = radius + otherRadius - dist;
			return depth >= 0f;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;

		// A line that starts inside the box does not hit it.
		internal override bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal) {
			Vector3 center = transform.position;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			distance = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++) {
				float o = Get(origin, i) - Get(center, i), d = Get(direction, i), h = Get(size, i) * 0.5f;
				if (Math.Abs(d) < 1e-9f) {
					if (Math.Abs(o) > h) {
						return false;
					}
					continue;
				}
				float t1 = (-h - o) / d, t2 = (h - o) / d;
				if (t1 > t2) {
					float t = t1; t1 = t2; t2 = t;
				}
				if (t1 > near) {
					near = t1;
					axis = i;
				}
				far = Math.Min(far, t2);
			}
			if (near > far || near < 0f) {
				return false;
			}
			distance = near;
			normal = Set(Vector3.zero, axis, Get(direction, axis) > 0f ? -1f : 1f);
			return true;
		}

		internal override bool Penetration(Vector3 center, float radius, out Vector3 normal, out float depth) {
			Vector3 local = center - transform.position;
			Vector3 closest = local;
			for (int i = 0; i < 3; i++) {
				float h = Get(size, i) * 0.5f;
				closest = Set(closest, i, Math.Clamp(Get(local, i), -h, h));
			}
			Vector3 d = local - closest;
			float dist = d.magnitude;
			if (dist > 1e-6f) {
				normal = d / dist;
				depth = radius - dist;
				return depth >= 0f;
			}
			// The centre is inside: out through the nearest face.
			int axis = 0;
			float least = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float gap = Get(size, i) * 0.5f - Math.Abs(Get(local, i));
				if (gap < least) {
					least = gap;
					axis = i;
				}
			}
			normal = Set(Vector3.zero, axis, Get(local, axis) < 0f ? -1f : 1f);
			depth = least + radius;
			return true;
		}

		static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		static Vector3 Set(Vector3 v, int i, float value) {
			if (i == 0) v.x = value; else if (i == 1) v.y = value; else v.z = value;
			return v;
		}
	}

	public class Rigidbody : Component {
		public float mass = 1f;
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public CollisionDetectionMode collisionDetectionMode;
		bool moveAsked;
		Vector3 moveTarget;
		List<Collider> contacts;

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode) { velocity += force / mass; }

		// Carried out at the physics step.
		public void MovePosition(Vector3 target) {
			moveTarget = target;
			moveAsked = true;
		}

		internal void Step(List<Collider> fixedColliders) {
			if (moveAsked) {
				position = moveTarget;
				moveAsked = false;
			}
			if (isKinematic) {
				return;
			}
			if (useGravity) {
				velocity += Physics.gravity * Time.fixedDeltaTime;
			}
			position += velocity * Time.fixedDeltaTime;
			SphereCollider sphere = GetComponent<SphereCollider>();
			// A body without a SphereCollider moves through everything here, unlike Unity, where
			// any collider on the body takes part in collisions.
			if (sphere == null) {
				return;
			}
			List<Collider> touching = new List<Collider>();
			bool entered = false;
			foreach (Collider other in fixedColliders) {
				Vector3 normal;
				float depth;
				if (other.gameObject != gameObject && other.Penetration(position, sphere.radius, out normal, out depth)) {
					position += normal * depth;
					float push = Math.Min(0f, Vector3.Dot(velocity, normal));
					velocity -= normal * push;
					// Friction of 0.6: the sliding along the surface loses 0.6 times that push, and stops
					// where it is less.
					float slide = velocity.magnitude;
					velocity = slide <= -0.6f * push ? Vector3.zero : velocity * (1f + 0.6f * push / slide);
					touching.Add(other);
					entered |= contacts == null || !contacts.Contains(other);
				}
			}
			contacts = touching;
			if (entered) {
				// The Collision passed here carries no data, unlike Unity's, which names the other
				// collider and holds the contact points. Only the moving body is told of the
				// contact.
				PlayerLoop.SendTo(gameObject, "OnCollisionEnter", new Collision());
			}
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static List<Collider> Colliders(bool withoutBody) {
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in PlayerLoop.objects) {
				if (go.live && (!withoutBody || go.GetComponent<Rigidbody>() == null)) {
					foreach (Component c in go.components) {
						if (c is Collider) {
							colliders.Add((Collider)c);
						}
					}
				}
			}
			return colliders;
		}

		internal static void Step() {
			List<Collider> fixedColliders = Colliders(true);
			foreach (GameObject go in PlayerLoop.objects.ToArray()) {
				Rigidbody body = go.GetComponent<Rigidbody>();
				if (body != null && go.live) {
					body.Step(fixedColliders);
				}
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders(false)) {
				float distance;
				Vector3 normal;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(origin, dir, out distance, out normal) && distance <= best) {
					best = distance;
					found = true;
					hitInfo.point = origin + dir * distance;
					hitInfo.normal = normal;
					hitInfo.transform = c.transform;
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			// The default mask here takes in every layer, unlike Unity's default, which leaves out
			// the Ignore Raycast layer.
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, ~0);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) {
			return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) {
			RaycastHit hitInfo;
			return Linecast(start, end, out hitInfo, layerMask);
		}
	}
}
