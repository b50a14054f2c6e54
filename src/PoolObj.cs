/*
 * Wraps a pooled GameObject with a free flag and a type; each instance takes the next id from a
 * static counter, which Pool uses to reject duplicates.
 */
using UnityEngine;
using System;

public class PoolObj  {

	static int NumInstances				= 0;

	int id;
	GameObject obj;
	bool free;
	PoolObjType type;

	public int Id {
		get {
			return id;
		}
	}
	public GameObject Obj {
		get {
			return obj;
		}
	}
	public bool Free {
		get {
			return free;
		}
	}
	public PoolObjType Type {
		get {
			return type;
		}
	}

	public PoolObj (GameObject obj, PoolObjType type) {
		this.id					= NumInstances++;
		this.obj 					= obj;
		this.free 					= true;
		this.type 					= type;
	}

	public void UseObj () {
		free						= false;
	}

	public void ReleaseObj () {
		free						= true;
	}
}
