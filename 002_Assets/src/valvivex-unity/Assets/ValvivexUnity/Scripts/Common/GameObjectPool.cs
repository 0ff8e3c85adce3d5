using System.Collections.Generic;
using UnityEngine;

namespace pelvotro.utils
{
	/// <summary>
	/// Pools of instances, one per prefab, kept asleep under this object. TryGet hands out an instance of a
	/// prefab; Release (or PooledGameObject.Release) gives it back for the next TryGet.
	/// </summary>
	public class GameObjectPool : MonoBehaviour
	{
		// When set, a TryGet that has to instantiate is logged (the pool was not warmed enough).
		private static bool isDebug ;

		private readonly Dictionary<GameObject, PrefabPool> pools = new Dictionary<GameObject, PrefabPool>() ;

		public static void SetIsDebug( bool debug )
		{
			isDebug = debug ;
		}

		public void PrePool( GameObject prefab, int count )
		{
			if( prefab ) {
				GetPool( prefab ).Fill( count ) ;
			}
		}

		public PooledGameObject TryGet( GameObject prefab, Transform parent = null )
		{
			if( !prefab ) {
				return null ;
			}
			return GetPool( prefab ).Get( parent, isDebug ) ;
		}

		public T TryGetC<T>( T prefab, Transform parent = null ) where T : Component
		{
			if( !prefab ) {
				return null ;
			}
			PooledGameObject pooled = TryGet( prefab.gameObject, parent ) ;
			return pooled ? pooled.GetComponent<T>() : null ;
		}

		public static void Release( IPoolableGameObject poolable )
		{
			if( poolable == null || ( poolable is Object unityObject && !unityObject ) ) {
				return ;
			}
			if( poolable.PooledObject ) {
				poolable.PooledObject.Release() ;
			} else {
				PooledGameObject.Release( poolable.gameObject ) ;
			}
		}

		private PrefabPool GetPool( GameObject prefab )
		{
			PrefabPool pool ;
			if( !pools.TryGetValue( prefab, out pool ) ) {
				pool = new PrefabPool( prefab, transform ) ;
				pools[prefab] = pool ;
			}
			return pool ;
		}
	}
}
