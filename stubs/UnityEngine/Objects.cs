// Stand-in for the Unity engine: objects, components and the transform hierarchy, written from
// the calls of the game's scripts. A prefab is a GameObject with isPrefab set: no scene runs it,
// and Instantiate makes a live copy of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name { get; set; }
		internal bool destroyed;

		// Like the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Carried out at the end of the frame.
		public static void Destroy(Object obj) {
			if (!ReferenceEquals(obj, null)) {
				PlayerLoop.destroyQueue.Add(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.Root().gameObject.keep = true;
		}

		// Copies the whole hierarchy; the copy's references to parts of the original point at the
		// copy's parts.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(original, null, map);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType) {
						if (t == typeof(MonoBehaviour)) {
							continue;
						}
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
							f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
						}
					}
				}
			}
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map) {
			GameObject clone = new GameObject(original.name);
			clone.tag = original.tag;
			clone.layer = original.layer;
			clone.SetActive(original.activeSelf);
			if (original.transform is RectTransform) {
				clone.AddComponent<RectTransform>().sizeDelta = ((RectTransform)original.transform).sizeDelta;
			}
			clone.transform.parent = parent;
			clone.transform.localPosition = original.transform.localPosition;
			clone.transform.localRotation = original.transform.localRotation;
			clone.transform.localScale = original.transform.localScale;
			map[original] = clone;
			map[original.transform] = clone.transform;
			foreach (Component c in original.components) {
				if (!(c is Transform)) {
					map[c] = clone.AddComponent(c.GetType());
				}
			}
			foreach (Transform child in original.transform.children) {
				CloneTree(child.gameObject, clone.transform, map);
			}
			return clone;
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			Object o = value as Object, copy;
			if (!ReferenceEquals(o, null) && map.TryGetValue(o, out copy)) {
				return copy;
			}
			Array a = value as Array;
			if (a != null) {
				a = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) {
					a.SetValue(Remap(a.GetValue(i), map), i);
				}
				return a;
			}
			return value;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public bool isPrefab;
		internal bool keep;
		bool active = true;
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			Attach(transform);
			PlayerLoop.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		/// <summary>
		/// Only the flag changes here; unlike Unity, no OnEnable or OnDisable is sent.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		// Runs in a scene: not destroyed, active with all its parents, and not part of a prefab.
		internal bool live {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					if (!t.gameObject.active || t.gameObject.isPrefab) {
						return false;
					}
				}
				return !destroyed;
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			if (c is Transform) {
				// A GameObject holds one transform: a RectTransform takes the place of the old one.
				Transform old = transform;
				Transform parent = old.parent;
				transform = (Transform)c;
				components[components.IndexOf(old)] = c;
				c.gameObject = this;
				old.parent = null;
				transform.parent = parent;
				transform.localPosition = old.localPosition;
				transform.localRotation = old.localRotation;
				transform.localScale = old.localScale;
				foreach (Transform child in old.children.ToArray()) {
					child.parent = transform;
				}
				return c;
			}
			Attach(c);
			return c;
		}

		void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components) {
				if (c is T) {
					return (T)c;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
	}

	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		// Keeps the world position and rotation, as the engine does.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = p;
				rotation = r;
			}
		}

		internal Transform Root() { return parentTransform == null ? this : parentTransform.Root(); }

		Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set {
				if (parentTransform == null) {
					localPosition = value;
					return;
				}
				Vector3 l = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
				Vector3 s = parentTransform.lossyScale;
				localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
			}
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		// A direct child by name.
		public Transform Find(string childName) {
			foreach (Transform child in children) {
				if (child.gameObject.name == childName) {
					return child;
				}
			}
			return null;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo) {
			position += relativeTo == Space.World ? translation : rotation * translation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) { }
	}

	public class HideInInspector : Attribute { }

	public enum Space { World, Self }
}
