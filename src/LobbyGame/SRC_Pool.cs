/*
 * Keeps reusable instances per prefab in a static list shared by every caller. GetFreeObject finds
 * or creates the prefab's entry, drops destroyed objects, reuses the first inactive instance or
 * instantiates a new one, and activates it. Callers release an object by deactivating it;
 * DeactivateAllObject releases everything at once, and Flush forgets the pool without destroying
 * anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LobbyGame
{
	public class PoolEntry
	{
		public GameObject prefab;
		public List<GameObject> list = new List<GameObject>();

		public PoolEntry(GameObject pfb)
		{
			prefab = pfb;
		}

	}

	public class SRC_Pool : MonoBehaviour
	{
		/// <summary>
		/// Static, so entries outlive any scene or component; entries are matched by prefab
		/// reference with a linear search.
		/// </summary>
		static List<PoolEntry> entries = new List<PoolEntry>();

		static GameObject GetFreeObjectFromEntry(PoolEntry entry, GameObject prefab, GameObject parent = null)
		{
			GameObject freeObject = null;
			// Objects destroyed since they were pooled (e.g. by a scene unload) leave the pool.
			entry.list.RemoveAll(pooled => pooled == null);
			using (List<GameObject>.Enumerator enumerator = entry.list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject pooledObject = enumerator.Current;
					// activeSelf reads only the object's own flag, so an object switched on under
					// an inactive parent still counts as in use.
					if (!pooledObject.activeSelf)
					{
						freeObject = pooledObject;
						break;
					}
				}
			}
			if (freeObject == null)
			{
				freeObject = parent ? UnityEngine.Object.Instantiate(prefab, parent.transform) : UnityEngine.Object.Instantiate(prefab);
				if(parent)
				{
					freeObject.transform.SetParent(parent.transform);
				}
				entry.list.Add(freeObject);
			}
			freeObject.SetActive(true);
			return freeObject;
		}

		public static GameObject GetFreeObject(GameObject prefab, GameObject parent = null)
		{
			PoolEntry poolEntry = null;
			using (List<PoolEntry>.Enumerator enumerator = entries.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PoolEntry candidate = enumerator.Current;
					if (candidate.prefab == prefab)
					{
						poolEntry = candidate;
						break;
					}
				}
			}
			if (poolEntry == null)
			{
				poolEntry = new PoolEntry(prefab);
				entries.Add(poolEntry);
			}
			return GetFreeObjectFromEntry(poolEntry, prefab, parent);
		}

		/// <summary>
		/// Returns the live list, not a copy, creating an empty entry if the prefab is unknown.
		/// </summary>
		public static List<GameObject> GetObjectList(GameObject prefab)
		{
			PoolEntry poolEntry = null;
			using (List<PoolEntry>.Enumerator enumerator = entries.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PoolEntry candidate = enumerator.Current;
					if (candidate.prefab == prefab)
					{
						poolEntry = candidate;
						break;
					}
				}
			}
			if (poolEntry == null)
			{
				poolEntry = new PoolEntry(prefab);
				entries.Add(poolEntry);
			}
			return poolEntry.list;
		}

		public static void DeactivateAllObject()
		{
			foreach (PoolEntry entry in entries)
			{
				entry.list.RemoveAll(pooled => pooled == null);
				foreach (GameObject pooledObject in entry.list)
				{
					// Unparented objects move to the scene root, so destroying their former parent
					// no longer destroys them.
					pooledObject.transform.SetParent(null);
					pooledObject.SetActive(false);
				}
			}
		}

		public static void Flush()
		{
			foreach (PoolEntry poolEntry in entries)
			{
				// Instances are dropped from tracking but not destroyed.
				poolEntry.list.Clear();
			}
			entries.Clear();
		}
	}
}
