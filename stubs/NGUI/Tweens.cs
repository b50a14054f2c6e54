// Stand-in for the NGUI tweens (UITweener, TweenColor, TweenScale, TweenPosition): they record their from/to
// values and whether they are playing; nothing is animated.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	private bool started;

	// Host member: playing forward (PlayForward called since the last ResetToBeginning, and enabled).
	public bool Playing
	{
		get { return started && enabled; }
	}

	// Host member: how many times PlayForward was called.
	public int PlayCount { get; private set; }

	public void ResetToBeginning()
	{
		started = false;
	}

	public void PlayForward()
	{
		enabled = true;
		started = true;
		PlayCount++;
	}
}

public class TweenColor : UITweener
{
	public Color from = new Color(1f, 1f, 1f, 1f);
	public Color to = new Color(1f, 1f, 1f, 1f);
}

public class TweenScale : UITweener
{
	public Vector3 from = new Vector3(1f, 1f, 1f);
	public Vector3 to = new Vector3(1f, 1f, 1f);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
}
