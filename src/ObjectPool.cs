using UnityEngine;
using System.Collections.Generic;

namespace EvbeRo
{
public class ObjectPool : MonoBehaviour {

	/// <summary>
	/// Prefab of object we need copy
	/// </summary>
	public GameObject sample;
	
	/// <summary>
	/// In this list will be collected pooled objects
	/// </summary>
	public List<GameObject> pool;

	void OnEnable()
	{
		// The list can be null when the component is added from code rather than set up in the
		// Inspector.
		if (pool == null)
		{
			//First initialization of "pool" list
			pool = new List<GameObject>();
		}

		// Objects placed in the list by hand get a PooledObject and a back-reference here on
		// enable.
		for (int i = 0; i < pool.Count; i++)
		{
			PooledObject po = pool[i].GetComponent<PooledObject>();
			po = po ? po : pool[i].AddComponent<PooledObject>();
			//Be sure all objects have a reference
			//to their pool
			po.pool = this;
		}
	}

	/// <summary>
	/// Find a disabled object in pool instead instantiating
	/// instantiates a new one if all objects in pool are already enabled ie playing
	/// </summary>
	public GameObject Get()
	{
		//Run through all pooled objects and find first disabled one
		foreach (GameObject p in pool)
		{
			// An object counts as free while inactive. Get does not activate it, so the caller
			// must, or the next Get returns the same object.
			if (!p.activeSelf)
			{
				return p;
			}
		}
		//all objects are used... generate a new one
		return InstantiateSample(1);

	}

	/// <summary>
	/// Instantiate "count" new objects from sample
	/// </summary>	
	public GameObject InstantiateSample(int count = 1)
	{
		GameObject go = null;
		//make as many as asked
		for (int i = 0; i < count; i++)
		{
			go = GameObject.Instantiate(sample);
			pool.Add(go);
			PooledObject po = go.GetComponent<PooledObject>();
			if (!po)
			{
				po = go.AddComponent<PooledObject>();
			}
			po.pool = this;
			//make created objects a child of ObjectPool object
			//keeps Unity Hierarchy clean and well organized

			go.transform.SetParent(transform);
			// New copies start inactive, which makes them available to Get at once.
			go.SetActive(false);
		}

		// Only the last copy is returned; a count of 0 returns null.
		return go;

	}

	/// <summary>
	/// ObjectPool class will cache requested instance
	/// somewhere in its child hierarchy using this small class
	/// </summary>
	public class PooledObject : MonoBehaviour
	{
		/// <summary>
		/// Reference to the pool object which in  turn
		/// created this instance
		/// </summary>
		public ObjectPool pool;

		public void ReturnToPool()
		{
			// Without a pool reference this does nothing, and the object stays active where it is.
			if (pool)
			{
				gameObject.SetActive(false);
				transform.SetParent(pool.transform);
				//make this copy a child of pool object
				//keeps Unity Hierarchy clean and well organized
			}
		}
	}
}
}
