/*
 * Inspector-set limits and start behavior for object pooling.
 */
using UnityEngine;

namespace pelvotro.utils
{
	public class PoolingSettings : MonoBehaviour
	{
		public int MaxCreateSize;
		public int MaxPoolSize;
		public bool SimulateAwakeStart;
	}
}
