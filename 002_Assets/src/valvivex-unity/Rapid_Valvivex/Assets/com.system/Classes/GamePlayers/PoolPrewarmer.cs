using System;
using UnityEngine;

namespace pelvotro.utils
{
    /// <summary>
    /// A list of prefabs, with how many of each to make ahead, that fills a GameObjectPool before a race.
    /// </summary>
    public class PoolPrewarmer : MonoBehaviour
    {
        [Serializable]
        public class Entry
        {
            public GameObject Prefab;
            public int Count = 1;
        }

        public Entry[] Entries = new Entry[0];

        public void Prewarm(GameObjectPool pool)
        {
            foreach (var entry in Entries)
            {
                if (entry != null && entry.Prefab)
                {
                    pool.PrePool(entry.Prefab, entry.Count);
                }
            }
        }
    }
}
