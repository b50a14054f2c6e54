// Stand-in for the Unity engine (UnityEngine): sound, animation, camera, renderer, material and texture.
// Nothing is drawn or heard; each keeps the state the game's scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play ()
		{
			// This only sets the flag and nothing plays, so isPlaying stays true until Stop,
			// unlike Unity, where it clears once the clip ends.
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class AnimationState
	{
		public float speed { get; set; } = 1f;
	}

	public class Animation : Behaviour
	{
		private Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip> ();
		private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState> ();
		private string playing;

		// host member
		public void AddClip (string name, float length)
		{
			clips [name] = new AnimationClip { name = name, length = length };
			states [name] = new AnimationState ();
		}

		public bool Play (string name)
		{
			if (!clips.ContainsKey (name))
			{
				return false;
			}
			// IsPlaying stays true for this clip until Stop or another Play; Unity ends a clip
			// that does not loop at its length.
			playing = name;
			return true;
		}

		public void CrossFade (string name)
		{
			// The clip switches at once here, with no fade as in Unity.
			Play (name);
		}

		public bool IsPlaying (string name)
		{
			return playing == name;
		}

		public AnimationClip GetClip (string name)
		{
			return clips.TryGetValue (name, out AnimationClip clip) ? clip : null;
		}

		public AnimationState this [string name]
		{
			get { return states.TryGetValue (name, out AnimationState state) ? state : null; }
		}

		public void Rewind (string name)
		{
		}

		public void Sample ()
		{
		}

		public void Stop (string name)
		{
			if (playing == name)
			{
				playing = null;
			}
		}

		public void Stop ()
		{
			playing = null;
		}

		internal override void onCloned ()
		{
			clips = new Dictionary<string, AnimationClip> (clips);
			var copy = new Dictionary<string, AnimationState> ();
			foreach (KeyValuePair<string, AnimationState> s in states)
			{
				copy [s.Key] = new AnimationState { speed = s.Value.speed };
			}
			states = copy;
		}
	}

	public struct AnimatorStateInfo
	{
		public float length { get; internal set; }
	}

	public class Animator : Behaviour
	{
		private Dictionary<string, bool> bools = new Dictionary<string, bool> ();
		private Dictionary<string, float> lengths = new Dictionary<string, float> ();
		private string lastSet;
		private string current;
		private int setFrame = -1;

		public float speed { get; set; } = 1f;

		// host member
		public void AddState (string boolName, float length)
		{
			lengths [boolName] = length;
		}

		// host member
		public bool GetBool (string name)
		{
			return bools.TryGetValue (name, out bool value) && value;
		}

		public void SetBool (string name, bool value)
		{
			bools [name] = value;
			if (value)
			{
				if (setFrame != EngineHost.frameCount)
				{
					current = lastSet;
				}
				lastSet = name;
				setFrame = EngineHost.frameCount;
			}
		}

		// The state of the bool set true last; the Animator moves to it at its update, after this frame's
		// scripts, so within the frame that set it the state before still plays. Transitions are instant.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex)
		{
			float length = 0f;
			string state = setFrame == EngineHost.frameCount ? current : lastSet;
			if (state != null)
			{
				lengths.TryGetValue (state, out length);
			}
			return new AnimatorStateInfo { length = length };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo (int layerIndex)
		{
			return new AnimatorStateInfo ();
		}

		public bool IsInTransition (int layerIndex)
		{
			return false;
		}

		internal override void onCloned ()
		{
			bools = new Dictionary<string, bool> (bools);
			lengths = new Dictionary<string, float> (lengths);
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float farClipPlane { get; set; } = 1000f;
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Width and height are ignored in this stub; Unity creates a texture of that size.
		/// </summary>
		public Texture2D (int width, int height)
		{
		}
	}
}
