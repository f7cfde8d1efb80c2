/*
 * Plain data record for a pool: a prefab, its name, a list and a stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoolObjectModel {
	public GameObject Prefab;
	public string PrefabName;
	public ArrayList All;
	public Stack Available;
}
