/*
 * Keeps PoolObj entries for pooled GameObjects and hands out a free one on request. GetFreeObj
 * starts its scan at a random index and wraps around, so requests spread across entries; it
 * returns null when none is free.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool  {

	List<PoolObj> poolObjs;
	public int Size {
		get {
			if (poolObjs == null) {
				return 0;
			}

			return poolObjs.Count;
		}
	}

	public Pool () {
		poolObjs						= new List<PoolObj>();
	}


	public PoolObj GetObj (int index) {
		if (index >= 0 && index < poolObjs.Count) {
			return poolObjs[index];
		}
		return null;
	}

	public PoolObj GetFreeObj() {
		int startIndex		= UnityEngine.Random.Range(0, poolObjs.Count);
		for (int i = startIndex; i < poolObjs.Count; i++) {
			if(poolObjs[i].Free) {
				return poolObjs[i];
			}
		}
		for (int i = 0; i < startIndex; i++) {
			if(poolObjs[i].Free) {
				return poolObjs[i];
			}
		}
		return null;
	}

	public void AddObj (GameObject obj, PoolObjType type) {
		PoolObj pobj					= new PoolObj(obj, type);
		addPoolObj(pobj);
	}

	void addPoolObj (PoolObj pobj) {
		for (int i=0; i<poolObjs.Count; i++) {
			if (poolObjs [i].Id == pobj.Id) {
				return;
			}
		}
		poolObjs.Add(pobj);
	}
}
