/*
 * Keeps per-prefab lists of pooled objects on a GameObject and hands out a reusable one before
 * creating another. Get finds or adds the pool on the given transform, and GetInstance keys its
 * lists by the prefab's instance id. Update periodically trims lists that are large and mostly
 * idle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ObjectPool : MonoBehaviour {

	[SerializeField]
	private byte updateCount;

	[SerializeField]
	private readonly Dictionary<int, List<IObjectPoolElement>> pools = new Dictionary<int, List<IObjectPoolElement>>();

	public static GameObject Get(GameObject damageLabelPrefab, Transform transform, Func<IObjectPoolElement> initializer = null) {
		var poolCache = transform.gameObject;
		var pool  = poolCache.GetComponent<ObjectPool>();
		if (pool == null) pool = poolCache.AddComponent<ObjectPool>();

		return pool.GetInstance(damageLabelPrefab, initializer);
	}

	public GameObject GetInstance(GameObject prefab, Func<IObjectPoolElement> initializer = null) {
		int instanceId = prefab.GetInstanceID();

		if(!pools.ContainsKey(instanceId)){
			pools.Add(instanceId, new List<IObjectPoolElement>());
		}

		var pool = pools[instanceId];

		IObjectPoolElement element = pool.FirstOrDefault(e => e.IsReUsable());

		if(element != null)
		{
			var _go = element.GetPoolElement();
			return _go;
		}
		else if(initializer == null)
		{
			// Without an initializer the copy must carry a component implementing
			// IObjectPoolElement and is parented under the pool; initializer results are listed
			// but not reparented.
			element 		= (Instantiate(prefab) as GameObject).GetComponents<Component>().First (c => c is IObjectPoolElement) as IObjectPoolElement;
			var _go 		= element.GetPoolElement();
			_go.transform.parent	= transform;
			_go.transform.localPosition = Vector3.zero; // サブオブジェクトの場合、ガチャ演出で左上に取り残されるのを防ぐため。
    
			pool.Add(element);
			return _go;
		}
		else 
		{
			element 		= initializer();

			pool.Add(element);
			return element.GetPoolElement();
		}
	}

	void Update() {

		// As a byte, updateCount reads 0 once every 256 calls: on the first call and after each
		// wrap from 255.
		if (updateCount++ == 0) {
			foreach(var pool in pools) {
				ClearCache(pool.Value);
			}
		}

	}
	private void ClearCache(List<IObjectPoolElement> pool) {

		// E.g. 20 elements with 8 in use pass both checks and up to 10 idle ones are destroyed;
		// ToArray collects them before the list changes.
		if(pool.Count < 10 || pool.Count(i => i.IsUsing()) > pool.Count/2){
			return;
		}

		foreach(var unuse in pool.Where(i => !i.IsUsing()).Take(pool.Count/2).ToArray()) {
			pool.Remove(unuse);
			Destroy(unuse.GetPoolElement());
		}
	}
}
