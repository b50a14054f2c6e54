/*
 * Five lane singletons at x = -7, -3.5, 0, 3.5 and 7 metres. The constructors are private, so no
 * other instances can exist and lanes are compared by reference. Each lane has a shared, mutable
 * Free flag that starts true.
 */
using UnityEngine;

public class Lane
{
	private static readonly Lane left = new Lane(-7);
	private static readonly Lane middleLeft = new Lane(-3.5f);
	private static readonly Lane middle = new Lane(0);
	private static readonly Lane middleRight = new Lane(3.5f);
	private static readonly Lane right = new Lane(7);

	private bool free;
	private float pos; // m

	private Lane()
	{
	}

	private Lane(float pos)
	{
		this.pos = pos;
		free = true;
	}

	public static Lane Left
	{
		get{ return left; }
	}
	
	public static Lane MiddleLeft
	{
		get{ return middleLeft; }
	}
	
	public static Lane Middle
	{
		get{ return middle; }
	}
	
	public static Lane MiddleRight
	{
		get{ return middleRight; }
	}
	
	public static Lane Right
	{
		get{ return right; }
	}

	public bool Free
	{
		get{ return free; }
		set{ free = value; }
	}
	
	public float Pos
	{
		get{ return pos; }
	}
}
