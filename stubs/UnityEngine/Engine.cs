// Stand-in for the Unity engine (UnityEngine): the frame loop and its host members, time, input, screen,
// application, Debug and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal struct InvokeCall
		{
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		internal static readonly List<GameObject> roots = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody> ();
		internal static readonly List<BoxCollider> colliders = new List<BoxCollider> ();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		internal static readonly List<InvokeCall> invokes = new List<InvokeCall> ();
		private static readonly List<KeyValuePair<int, Action>> laters = new List<KeyValuePair<int, Action>> ();
		private static readonly Dictionary<(Type, string), (MethodInfo, int)> messages = new Dictionary<(Type, string), (MethodInfo, int)> ();
		internal static int frameCount;
		private static double accumulator;

		// host member
		public static bool QuitRequested { get; internal set; }

		// host member: the full-screen views (ads, videos) that the stand-ins show now, covering the screen
		public static int Covering { get; internal set; }

		// host member
		public static List<GameObject> Roots
		{
			get { return roots; }
		}

		// host member
		public static void Reset ()
		{
			foreach (GameObject root in roots.ToArray ())
			{
				root.SetActive (false);
			}
			roots.Clear ();
			behaviours.Clear ();
			bodies.Clear ();
			colliders.Clear ();
			coroutines.Clear ();
			invokes.Clear ();
			laters.Clear ();
			Physics.clear ();
			Input.clear ();
			frameCount = 0;
			accumulator = 0;
			Time.now = Time.fixedNow = 0;
			Time.frameDelta = 0;
			Time.inFixed = false;
			Time.timeScale = 1;
			AudioListener.pause = false;
			QuitRequested = false;
			Covering = 0;
		}

		// host member
		public static void Frame ()
		{
			frameCount++;
			Input.beginFrame ();
			// Every frame lasts exactly a sixtieth of a second times timeScale, unlike Unity,
			// whose frame time follows the real clock.
			float dt = Time.timeScale / 60f;
			Time.frameDelta = dt;
			Time.now += dt;
			accumulator += dt;
			runStarts ();
			while (accumulator >= Time.fixedDeltaTime - 1e-6)
			{
				accumulator -= Time.fixedDeltaTime;
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				foreach (MonoBehaviour mb in runnable ())
				{
					mb.call ("FixedUpdate");
				}
				Physics.step (Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			runStarts ();
			foreach (MonoBehaviour mb in runnable ())
			{
				mb.call ("Update");
			}
			foreach (Coroutine c in coroutines.ToArray ())
			{
				if (!c.done && !c.endOfFrame && frameCount >= c.frame && Time.now >= c.until)
				{
					step (c);
				}
			}
			foreach (InvokeCall call in invokes.ToArray ())
			{
				if (Time.now >= call.due && invokes.Remove (call))
				{
					call.target.call (call.method);
				}
			}
			foreach (MonoBehaviour mb in runnable ())
			{
				mb.call ("LateUpdate");
			}
			foreach (Coroutine c in coroutines.ToArray ())
			{
				if (!c.done && c.endOfFrame)
				{
					step (c);
				}
			}
			coroutines.RemoveAll (c => c.done);
			foreach (KeyValuePair<int, Action> later in laters.ToArray ())
			{
				if (later.Key <= frameCount && laters.Remove (later))
				{
					try
					{
						later.Value ();
					}
					catch (Exception e)
					{
						logError (e);
					}
				}
			}
			Input.endFrame ();
		}

		// host member
		public static void Run (float seconds)
		{
			int frames = Mathf.CeilToInt (seconds * 60);
			for (int i = 0; i < frames; i++)
			{
				Frame ();
			}
		}

		// host member
		public static void Touch (TouchPhase phase, Vector2 position)
		{
			Input.feedTouch (phase, position);
		}

		// host member
		public static void KeyUp (KeyCode key)
		{
			Input.feedKeyUp (key);
		}

		// host member
		public static void ApplicationPause (bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray ())
			{
				if (mb.awoken && mb.gameObject.activeInHierarchy)
				{
					mb.call ("OnApplicationPause", paused);
				}
			}
		}

		// host member
		public static void Later (int frames, Action action)
		{
			laters.Add (new KeyValuePair<int, Action> (frameCount + frames, action));
		}

		internal static void register (Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Add (mb);
			}
			else if (c is Rigidbody rb)
			{
				bodies.Add (rb);
			}
			else if (c is BoxCollider box)
			{
				colliders.Add (box);
			}
		}

		// The object's place in the hierarchy became active or inactive; its active children follow.
		internal static void changeActive (GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToArray ())
			{
				if (go.activeInHierarchy != nowActive)
				{
					return;
				}
				if (c is MonoBehaviour mb)
				{
					if (nowActive)
					{
						mb.activate ();
					}
					else
					{
						mb.deactivate ();
					}
				}
			}
			foreach (Transform child in go.transform.children.ToArray ())
			{
				if (child.gameObject.activeSelf)
				{
					changeActive (child.gameObject, nowActive);
				}
			}
		}

		internal static void step (Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext ())
				{
					c.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				c.done = true;
				logError (e);
				return;
			}
			object y = c.routine.Current;
			c.frame = frameCount + 1;
			// Null, another coroutine or any value but these two waits only until the next frame
			// here, unlike Unity, which waits for a yielded coroutine to finish.
			c.until = y is WaitForSeconds w ? Time.now + w.seconds : 0;
			c.endOfFrame = y is WaitForEndOfFrame;
		}

		internal static MethodInfo findMessage (Type type, string name, out int parameters)
		{
			if (!messages.TryGetValue ((type, name), out (MethodInfo method, int count) found))
			{
				for (Type t = type; t != null && found.method == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods (BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (m.Name == name && m.GetParameters ().Length <= 1)
						{
							found = (m, m.GetParameters ().Length);
							break;
						}
					}
				}
				messages [(type, name)] = found;
			}
			parameters = found.count;
			return found.method;
		}

		// As Unity logs it: the exception and the game's part of its stack, not the engine's.
		internal static void logError (Exception e)
		{
			string text = e.ToString ();
			foreach (string engine in new[] { "   at InvokeStub_", "   at UnityEngine.EngineHost." })
			{
				int cut = text.IndexOf (engine, StringComparison.Ordinal);
				text = cut > 0 ? text.Substring (0, cut).TrimEnd () : text;
			}
			Console.WriteLine ("[error] " + text);
		}

		private static void runStarts ()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray ())
			{
				if (mb.live && !mb.started)
				{
					mb.started = true;
					mb.call ("Start");
				}
			}
		}

		private static List<MonoBehaviour> runnable ()
		{
			var list = new List<MonoBehaviour> ();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.live && mb.started)
				{
					list.Add (mb);
				}
			}
			return list;
		}
	}

	public static class Time
	{
		internal static double now;
		internal static double fixedNow;
		internal static float frameDelta;
		internal static bool inFixed;

		public static float time
		{
			get { return (float)(inFixed ? fixedNow : now); }
		}

		public static float deltaTime
		{
			get { return inFixed ? fixedDeltaTime : frameDelta; }
		}

		public static float fixedDeltaTime
		{
			// This is fixed at 0.02 with no setter in this stub, unlike Unity, where it can be
			// set.
			get { return 0.02f; }
		}

		public static float timeScale { get; set; } = 1f;

		public static float timeSinceLevelLoad
		{
			// This uses the same clock as time here, so it counts from the last Reset rather than
			// from a scene load as in Unity.
			get { return time; }
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		private static Touch? pendingTouch;
		private static Touch? touch;
		private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode> ();
		private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode> ();

		public static int touchCount
		{
			// At most one touch exists per frame in this stub, unlike Unity, which reports every
			// finger on the screen.
			get { return touch.HasValue ? 1 : 0; }
		}

		public static Touch GetTouch (int index)
		{
			if (index != 0 || !touch.HasValue)
			{
				throw new ArgumentException ("Index out of bounds.");
			}
			return touch.Value;
		}

		public static bool GetKeyUp (KeyCode key)
		{
			return keysUp.Contains (key);
		}

		internal static void feedTouch (TouchPhase phase, Vector2 position)
		{
			pendingTouch = new Touch { phase = phase, position = position };
		}

		internal static void feedKeyUp (KeyCode key)
		{
			pendingKeys.Add (key);
		}

		internal static void beginFrame ()
		{
			touch = pendingTouch;
			pendingTouch = null;
			keysUp.UnionWith (pendingKeys);
			pendingKeys.Clear ();
		}

		internal static void endFrame ()
		{
			touch = null;
			keysUp.Clear ();
		}

		internal static void clear ()
		{
			pendingTouch = touch = null;
			pendingKeys.Clear ();
			keysUp.Clear ();
		}
	}

	public static class Screen
	{
		public static int width
		{
			// The size is a fixed 1280 by 720 in this stub, unlike Unity, which gives the device's
			// screen size.
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		/// <summary>
		/// Setting this changes nothing here, because Frame always advances a sixtieth of a second,
		/// unlike Unity, which paces frames by it.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL (string url)
		{
			// The address is only printed in this stub; Unity opens it in the system's browser or
			// handler.
			Console.WriteLine ("[app] open url " + url);
		}

		public static void Quit ()
		{
			foreach (MonoBehaviour mb in EngineHost.behaviours.ToArray ())
			{
				if (mb.awoken && mb.gameObject.activeInHierarchy)
				{
					mb.call ("OnApplicationQuit");
				}
			}
			// Frames keep running after this in the stub and the host reads QuitRequested, where
			// Unity would close the player.
			EngineHost.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine ("[log] " + message);
		}
	}

	// Kept in memory; read on first use from the file PLAYERPREFS_FILE names (default PlayerPrefs.json), Save writes it.
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;

		private static string file
		{
			get { return Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE") ?? "PlayerPrefs.json"; }
		}

		private static Dictionary<string, object> prefs
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object> ();
					if (File.Exists (file))
					{
						using (JsonDocument doc = JsonDocument.Parse (File.ReadAllText (file)))
						{
							foreach (JsonProperty p in doc.RootElement.EnumerateObject ())
							{
								if (p.Value.ValueKind == JsonValueKind.String)
								{
									values [p.Name] = p.Value.GetString ();
								}
								else if (p.Value.TryGetInt32 (out int i))
								{
									values [p.Name] = i;
								}
								else
								{
									values [p.Name] = p.Value.GetSingle ();
								}
							}
						}
					}
				}
				return values;
			}
		}

		public static string GetString (string key, string defaultValue = "")
		{
			return prefs.TryGetValue (key, out object v) && v is string s ? s : defaultValue;
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			return prefs.TryGetValue (key, out object v) && !(v is string) ? Convert.ToInt32 (v) : defaultValue;
		}

		public static float GetFloat (string key, float defaultValue = 0f)
		{
			return prefs.TryGetValue (key, out object v) && !(v is string) ? Convert.ToSingle (v) : defaultValue;
		}

		public static void SetString (string key, string value)
		{
			prefs [key] = value;
		}

		public static void SetInt (string key, int value)
		{
			prefs [key] = value;
		}

		public static void SetFloat (string key, float value)
		{
			prefs [key] = value;
		}

		public static bool HasKey (string key)
		{
			return prefs.ContainsKey (key);
		}

		public static void DeleteKey (string key)
		{
			prefs.Remove (key);
		}

		public static void DeleteAll ()
		{
			prefs.Clear ();
		}

		public static void Save ()
		{
			File.WriteAllText (file, JsonSerializer.Serialize (prefs));
		}
	}
}
