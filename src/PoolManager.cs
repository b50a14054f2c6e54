/*
 * Builds object pools from inspector-set prefab lists and serves them through events. Awake starts
 * a coroutine that builds one pool per list entry, one per frame, and reports loading progress.
 * Each prefab is instantiated its configured number of times, inactive and parked off-screen. An
 * ask event fills its args with a free object, growing the pool by one when all are taken. Spawn
 * and release events flip that object's free flag. A request for a type whose pool is not built
 * yet gets null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public sealed class PoolManager : MonoBehaviour {

	[System.Serializable]
	public class PoolData {
		[System.Serializable]
		public class PrefabData {
			public GameObject prefab;
			public int amount;
		}

		public PoolObjType type;
		public List<PrefabData> prefabs;
		public int TotalAmount {
			get {
				int count					= 0;
				for (int i=0; i<prefabs.Count; ++i) {
					count					+= prefabs[i].amount;
				}
				return count;
			}
		}
	}

	[HideInInspector]
	public GameCategory opponentsCategory;
	[HideInInspector]
	public GameAnimation opponentsAnimation;
	public List<PoolData> poolList;

	Dictionary<PoolObjType, Pool> poolsByType;
	Vector3 defaultPos				= new Vector3 (-1000f, -1000f, -1000f);
	float loadingProgress;


	void Awake () {
		StartCoroutine( initializePools() );
	}

	void OnEnable () {
		addListeners();
	}

	void OnDisable () {
		removeListeners();
	}

	// Event Listeners
	void addListeners () {
		EventManager.AskForFreeObj			+= askForFreeObjHandler;
		EventManager.SpawnFreeObj			+= useObjHandler;
		EventManager.ReleaseObj				+= releaseObjHandler;
	}
	void removeListeners () {
		EventManager.AskForFreeObj			-= askForFreeObjHandler;
		EventManager.SpawnFreeObj			-= useObjHandler;
		EventManager.ReleaseObj				-= releaseObjHandler;
	}



	IEnumerator initializePools () {
		loadingProgress						= 0f;
		// Each pool built adds an equal share; with 4 lists, progress reports 0.25, 0.5, 0.75,
		// then 1.
		float loadingStep					= 1f/poolList.Count;
		poolsByType							= new Dictionary<PoolObjType, Pool>();
		for (int i = 0; i < poolList.Count;  i++) {
			PoolData data					= poolList[i];
			Pool pool						= createPool(data.prefabs, data.type);
			if (pool != null) {
				// A second entry with the same type would make Add throw; an entry with no prefabs
				// gets no pool, so requests for its type return null.
				poolsByType.Add (data.type, pool);
			}
			loadingProgress					+= loadingStep;
			EventManager.OnLoading(loadingProgress);
			yield return 0;
		}
	}

	Pool createPool (List<PoolData.PrefabData> prefabs, PoolObjType type) {
		Pool pool							= null;
		if ( (prefabs != null) && (prefabs.Count >0) ) {
			pool							= new Pool();
			for (int j = 0; j < prefabs.Count; j++) {
				if (prefabs[j].prefab != null) {
					fillPool(pool, prefabs[j].prefab, prefabs[j].amount, type);
				}
			}
		}
		return pool;
	}

	void fillPool (Pool pool, GameObject prefab, int amount, PoolObjType type) {

		for (int index = 0; index < amount; index++) {
			GameObject obj					= Instantiate (prefab, defaultPos, Quaternion.identity) as GameObject;
			// The name embeds the pool size before adding, e.g. the third object becomes
			// Type[2]_PrefabName.
			obj.name						= type +"["+pool.Size+"]_"+prefab.name;
			obj.SetActive (false);
			pool.AddObj (obj, type);
		}
	}

	PoolObj getFreeObj (PoolObjType type) {
		Pool pool							= null;
		if (poolsByType.TryGetValue(type, out pool)) {
			PoolObj obj						= pool.GetFreeObj ();
			if (obj == null) {
				obj							= increasePool(type, pool);
			}
			return obj;
		}
		return null;
	}

	void askForFreeObjHandler (object sender, AskForFreeObjEventArgs e) {
		e.Obj							= getFreeObj(e.Type);
	}
	void useObjHandler (object sender, SpawnFreeObjEventArgs e) {
		if (e.Obj != null) {
			e.Obj.UseObj();
		}
	}
	void releaseObjHandler (object sender, ReleaseObjEventArgs e) {
		if (e.Obj != null) {
			e.Obj.ReleaseObj();
		}
	}

	PoolObj increasePool (PoolObjType type, Pool pool) {
		GameObject prefab					= getPrefab(type);
		if (prefab != null) {
			fillPool(pool, prefab, 1, type);
			// fillPool appended exactly one object, so the last index is the new one, returned
			// still marked free.
			return pool.GetObj(pool.Size-1);
		}
		return null;
	}

	GameObject getPrefab (PoolObjType type) {
		for (int i=0; i<poolList.Count; i++) {
			PoolData poolData			= poolList[i];
			if (poolData.type == type) {
				// Growth picks a random prefab of the type, ignoring configured amounts, and only
				// the first list entry of that type is used.
				int index				= UnityEngine.Random.Range(0, poolData.prefabs.Count);
				return poolData.prefabs[index].prefab;
			}
		}
		return null;
	}


	public List<GameObject> GetAllPrefab (PoolObjType type) {
		List<GameObject> allPrefabs		= new List<GameObject>();
		for (int i=0; i<poolList.Count; i++) {
			PoolData poolData			= poolList[i];
			if (poolData.type == type) {
				for (int j = 0; j < poolData.prefabs.Count; j++) {
					allPrefabs.Add(poolData.prefabs[j].prefab);
				}
			}
		}
		return allPrefabs;
	}

}
