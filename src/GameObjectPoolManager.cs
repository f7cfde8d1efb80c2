using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps one pool per prefab: Spawn hands out an inactive copy when one is free and makes a new
/// one otherwise; Destroy deactivates the object and puts it back.
/// </summary>
public static class GameObjectPoolManager {
	private static Dictionary<GameObject, PoolObjectModel> pools = new Dictionary<GameObject, PoolObjectModel> ();
	private static Dictionary<GameObject, PoolObjectModel> owners = new Dictionary<GameObject, PoolObjectModel> ();

	public static GameObject Spawn (GameObject prefab, Vector3 pos, Quaternion rot) {
		PoolObjectModel pool;
		if (!pools.TryGetValue (prefab, out pool) || pool.Prefab == null) {
			pool = new PoolObjectModel { Prefab = prefab, PrefabName = prefab.name, All = new ArrayList (), Available = new Stack () };
			pools[prefab] = pool;
		}
		GameObject go = null;
		// Pooled objects destroyed with their parent (a level change) are skipped.
		while (go == null && pool.Available.Count > 0) {
			go = (GameObject)pool.Available.Pop ();
		}
		if (go == null) {
			go = Object.Instantiate (prefab, pos, rot);
			pool.All.Add (go);
			owners[go] = pool;
		} else {
			go.transform.position = pos;
			go.transform.rotation = rot;
		}
		go.SetActive (true);
		return go;
	}

	/// <summary>
	/// Objects the pool did not spawn are destroyed for real.
	/// </summary>
	public static void Destroy (GameObject go) {
		PoolObjectModel pool;
		if (go == null) {
			return;
		}
		if (!owners.TryGetValue (go, out pool)) {
			Object.Destroy (go);
			return;
		}
		go.SetActive (false);
		if (!pool.Available.Contains (go)) {
			pool.Available.Push (go);
		}
	}
}
