/*
 * Recycles List<T> instances: Get hands out a pooled list or makes a new one, and Release empties
 * a list and returns it to the pool.
 */
using System.Collections.Generic;
using TorviNex.Linq;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.model {
	public class ListPool<T> {
		private readonly List<List<T>> lists = new List<List<T>>();

		public ListPool(int numPrePool = 1, int initialCapacity = 4) {
			for (int i = 0; i < numPrePool; i++) {
				lists.Add(new List<T>(initialCapacity));
			}			
		}

		public List<T> Get(int capacity = 4) {
			if (lists.Count > 0) {
				// The capacity argument applies only when the pool is empty; a pooled list keeps
				// its own capacity.
				return lists.Pop();
			}

			return new List<T>(capacity);
		}

		public void Release(List<T> l) {
			// Clearing first means Get always returns an empty list. The caller must stop using a
			// list after releasing it.
			l.Clear();
			lists.Push(l);
		}
	}
}
