// Stand-in for NGUI's UIPopupList and EventDelegate: a list of items with a chosen value; the host chooses.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private Callback callback;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public void Execute()
	{
		if (callback != null)
		{
			callback();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate item in list.ToArray())
		{
			item.Execute();
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public string value;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public void Clear()
	{
		items.Clear();
	}

	// Host member: the user picks an item (one of items); returns false, changing nothing, if it is not there.
	public bool Choose(string item)
	{
		if (!items.Contains(item))
		{
			return false;
		}
		Console.WriteLine("[ngui] popup \"" + gameObject.name + "\": " + item);
		value = item;
		current = this;
		EventDelegate.Execute(onChange);
		return true;
	}
}
