// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms, behaviours,
// coroutines, scriptable objects, Resources and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class Object
	{
		private static int nextId;
		private int id = ++nextId;
		private string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID ()
		{
			return id;
		}

		// Copies the whole hierarchy; references inside it point to the copy, the rest stay shared.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			GameObject copy = GameObject.cloneTree (source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (Object o in map.Values)
			{
				if (o is MonoBehaviour)
				{
					remapFields (o, map);
				}
			}
			EngineHost.roots.Add (copy);
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			if (copy.activeSelf)
			{
				EngineHost.changeActive (copy, true);
			}
			return comp != null ? map [comp] : copy;
		}

		internal Object cloneObject ()
		{
			Object o = (Object)MemberwiseClone ();
			o.id = ++nextId;
			return o;
		}

		private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>> ();

		private static void remapFields (Object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in fieldsOf (target.GetType ()))
			{
				object value = f.GetValue (target);
				if (value is Object o)
				{
					if (map.TryGetValue (o, out Object mapped))
					{
						f.SetValue (target, mapped);
					}
				}
				else if (value is Array array)
				{
					Array copy = (Array)array.Clone ();
					for (int i = 0; i < copy.Length; i++)
					{
						if (copy.GetValue (i) is Object e && map.TryGetValue (e, out Object m))
						{
							copy.SetValue (m, i);
						}
					}
					f.SetValue (target, copy);
				}
				else if (value is IList list && value.GetType ().IsGenericType && value.GetType ().GetGenericTypeDefinition () == typeof (List<>))
				{
					IList copy = (IList)Activator.CreateInstance (value.GetType (), value);
					for (int i = 0; i < copy.Count; i++)
					{
						if (copy [i] is Object e && map.TryGetValue (e, out Object m))
						{
							copy [i] = m;
						}
					}
					f.SetValue (target, copy);
				}
			}
		}

		// The fields of the game's own classes (and the other stand-ins), not the engine's bookkeeping.
		private static List<FieldInfo> fieldsOf (Type type)
		{
			if (!fieldCache.TryGetValue (type, out List<FieldInfo> list))
			{
				list = new List<FieldInfo> ();
				for (Type t = type; t != typeof (MonoBehaviour); t = t.BaseType)
				{
					list.AddRange (t.GetFields (BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
				}
				fieldCache [type] = list;
			}
			return list;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		private bool active = true;
		private Transform tr;

		/// <summary>
		/// Any string is accepted here, whereas Unity throws when a tag is set that is not defined
		/// in its tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject () : this ("New Game Object")
		{
		}

		public GameObject (string name)
		{
			this.name = name;
			tr = new Transform ();
			attach (tr);
			EngineHost.roots.Add (this);
		}

		private GameObject (GameObject source)
		{
			name = source.name;
			tag = source.tag;
			layer = source.layer;
			active = source.active;
		}

		public Transform transform
		{
			get { return tr; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			if (value == active)
			{
				return;
			}
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
			{
				EngineHost.changeActive (this, !was);
			}
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent (typeof (T));
		}

		public Component AddComponent (Type type)
		{
			Component c = (Component)Activator.CreateInstance (type, true);
			attach (c);
			if (c is MonoBehaviour mb && activeInHierarchy)
			{
				mb.activate ();
			}
			return c;
		}

		public T GetComponent<T> ()
		{
			foreach (Component c in components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default (T);
		}

		public T GetComponentInChildren<T> ()
		{
			return tr.GetComponentInChildren<T> ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			return tr.GetComponentsInChildren<T> (includeInactive);
		}

		public void SendMessage (string methodName)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			// A message that no component handles is dropped silently here, whereas Unity's
			// SendMessage with its default RequireReceiver option logs an error; as in Unity,
			// disabled behaviours still receive it.
			foreach (Component c in components.ToArray ())
			{
				if (c is MonoBehaviour mb)
				{
					mb.call (methodName);
				}
			}
		}

		private void attach (Component c)
		{
			c.owner = this;
			components.Add (c);
			EngineHost.register (c);
		}

		internal static GameObject cloneTree (GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject (source);
			map [source] = copy;
			foreach (Component c in source.components)
			{
				Component k = (Component)c.cloneObject ();
				k.owner = copy;
				k.onCloned ();
				map [c] = k;
				copy.components.Add (k);
				EngineHost.register (k);
			}
			copy.tr = (Transform)map [source.tr];
			copy.tr.parentTransform = parent;
			if (parent != null)
			{
				parent.children.Add (copy.tr);
			}
			foreach (Transform child in source.tr.children)
			{
				cloneTree (child.gameObject, copy.tr, map);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public T GetComponent<T> ()
		{
			return owner.GetComponent<T> ();
		}

		public T GetComponentInChildren<T> ()
		{
			return transform.GetComponentInChildren<T> ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			return transform.GetComponentsInChildren<T> (includeInactive);
		}

		public void SendMessage (string methodName)
		{
			owner.SendMessage (methodName);
		}

		// Gives a copy made by Instantiate its own engine state.
		internal virtual void onCloned ()
		{
		}
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		private Vector3 localPos;
		private Quaternion localRot = Quaternion.identity;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent (value, true); }
		}

		public void SetParent (Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			if (parentTransform != null)
			{
				parentTransform.children.Remove (this);
			}
			else
			{
				EngineHost.roots.Remove (gameObject);
			}
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add (this);
			}
			else
			{
				EngineHost.roots.Add (gameObject);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			if (was != gameObject.activeInHierarchy)
			{
				EngineHost.changeActive (gameObject, !was);
			}
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		/// <summary>
		/// The stub has no scale, so world position is the parent's position plus the rotated local
		/// position; Unity also applies the parents' scale.
		/// </summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * localPos; }
			set { localPos = parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * value; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild (int index)
		{
			return children [index];
		}

		/// <summary>
		/// Only a direct child with exactly this name matches; unlike Unity, a path such as "a/b"
		/// is not followed into grandchildren.
		/// </summary>
		public Transform Find (string childName)
		{
			foreach (Transform t in children)
			{
				if (t.name == childName)
				{
					return t;
				}
			}
			return null;
		}

		public void Rotate (Vector3 eulers)
		{
			localRot = localRot * Quaternion.Euler (eulers);
		}

		// Depth first, this object first; inactive objects are skipped.
		public new T GetComponentInChildren<T> ()
		{
			if (!gameObject.activeInHierarchy)
			{
				return default (T);
			}
			T found = gameObject.GetComponent<T> ();
			if (found != null)
			{
				return found;
			}
			foreach (Transform child in children)
			{
				found = child.GetComponentInChildren<T> ();
				if (found != null)
				{
					return found;
				}
			}
			return default (T);
		}

		public new T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			var list = new List<T> ();
			collect (list, includeInactive);
			return list.ToArray ();
		}

		private void collect<T> (List<T> list, bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in gameObject.components)
			{
				if (c is T t)
				{
					list.Add (t);
				}
			}
			foreach (Transform child in children)
			{
				child.collect (list, includeInactive);
			}
		}

		internal override void onCloned ()
		{
			children = new List<Transform> ();
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled != value)
				{
					isEnabled = value;
					enabledChanged ();
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && gameObject.activeInHierarchy; }
		}

		internal virtual void enabledChanged ()
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool live; // OnEnable sent and OnDisable not yet

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Console.WriteLine ("[error] Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine (this, routine);
			EngineHost.coroutines.Add (c);
			EngineHost.step (c);
			return c;
		}

		public void StopCoroutine (Coroutine routine)
		{
			if (routine != null)
			{
				routine.done = true;
			}
		}

		public void StopCoroutine (IEnumerator routine)
		{
			foreach (Coroutine c in EngineHost.coroutines)
			{
				if (c.owner == this && c.routine == routine)
				{
					c.done = true;
				}
			}
		}

		public void StopAllCoroutines ()
		{
			foreach (Coroutine c in EngineHost.coroutines)
			{
				if (c.owner == this)
				{
					c.done = true;
				}
			}
		}

		public void Invoke (string methodName, float time)
		{
			EngineHost.invokes.Add (new EngineHost.InvokeCall { target = this, method = methodName, due = Time.time + time });
		}

		internal void activate ()
		{
			if (!awoken)
			{
				awoken = true;
				call ("Awake");
			}
			if (enabled && !live && gameObject.activeInHierarchy)
			{
				live = true;
				call ("OnEnable");
			}
		}

		internal void deactivate ()
		{
			if (live)
			{
				live = false;
				call ("OnDisable");
			}
			StopAllCoroutines ();
		}

		internal override void enabledChanged ()
		{
			if (!awoken || !gameObject.activeInHierarchy)
			{
				return;
			}
			if (enabled && !live)
			{
				live = true;
				call ("OnEnable");
			}
			else if (!enabled && live)
			{
				live = false;
				call ("OnDisable");
			}
		}

		internal override void onCloned ()
		{
			awoken = started = live = false;
		}

		// Calls the message by name (private and inherited methods too); faults are printed, not thrown.
		internal void call (string message, object arg = null)
		{
			MethodInfo m = EngineHost.findMessage (GetType (), message, out int count);
			if (m == null)
			{
				return;
			}
			try
			{
				m.Invoke (this, BindingFlags.DoNotWrapExceptions, null, count == 0 ? null : new object[] { arg }, null);
			}
			catch (Exception e)
			{
				EngineHost.logError (e);
			}
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		internal int frame;        // resumes in a later frame than this one
		internal double until;     // game time a WaitForSeconds waits for
		internal bool endOfFrame;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T> () where T : ScriptableObject
		{
			return (T)CreateInstance (typeof (T));
		}

		public static ScriptableObject CreateInstance (Type type)
		{
			// The instance is made by its constructor only; unlike Unity, no Awake or OnEnable
			// message is sent to the new ScriptableObject.
			return (ScriptableObject)Activator.CreateInstance (type, true);
		}
	}

	public static class Resources
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			Converters = { new JsonStringEnumConverter () }
		};

		// Fills a ScriptableObject of the type called `path` from Resources/<path>.json beside the program.
		public static Object Load (string path)
		{
			string file = Path.Combine (AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists (file))
			{
				return null;
			}
			Type type = null;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies ())
			{
				// The type is looked up by a full name equal to path, so path must include any
				// namespace; Unity's Resources.Load takes a folder path and can return an asset of
				// any type.
				type = type ?? asm.GetType (path);
			}
			if (type == null || !typeof (ScriptableObject).IsAssignableFrom (type))
			{
				return null;
			}
			ScriptableObject asset = ScriptableObject.CreateInstance (type);
			asset.name = path;
			using (JsonDocument doc = JsonDocument.Parse (File.ReadAllText (file)))
			{
				foreach (JsonProperty p in doc.RootElement.EnumerateObject ())
				{
					// Only public instance fields are filled, so private fields marked
					// SerializeField keep their defaults, unlike Unity's serializer; JSON keys
					// with no matching field are ignored.
					FieldInfo f = type.GetField (p.Name, BindingFlags.Public | BindingFlags.Instance);
					if (f != null)
					{
						f.SetValue (asset, p.Value.Deserialize (f.FieldType, options));
					}
				}
			}
			return asset;
		}
	}

	public class PropertyAttribute : Attribute
	{
		public int order { get; set; }
	}

	public class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute (string header)
		{
		}
	}

	public class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute (float height)
		{
		}
	}

	public class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute (float min, float max)
		{
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public class ExecuteInEditMode : Attribute
	{
	}

	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu (string menuName)
		{
		}
	}

	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type argument is ignored, so AddComponent does not add the required component as
		/// Unity does.
		/// </summary>
		public RequireComponent (Type type)
		{
		}
	}
}

namespace UnityEngine.UI
{
	// Only so that `using UnityEngine.UI;` compiles.
	internal static class Placeholder
	{
	}
}
