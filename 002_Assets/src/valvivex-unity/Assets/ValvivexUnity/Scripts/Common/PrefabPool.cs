using System.Collections.Generic;
using UnityEngine;

namespace pelvotro.utils
{
	/// <summary>
	/// Instances of one prefab kept for reuse. A released instance is put to sleep, inactive, under the pool's
	/// container; Get wakes one up, or makes a new one when none is free.
	/// </summary>
	public class PrefabPool
	{
		private readonly GameObject prefab ;
		private readonly Transform container ;
		private readonly Stack<PooledGameObject> free = new Stack<PooledGameObject>() ;

		public PrefabPool( GameObject prefab, Transform container )
		{
			this.prefab = prefab ;
			this.container = container ;
		}

		public PooledGameObject Get( Transform parent, bool logCreation )
		{
			PooledGameObject pooled = null ;
			while( free.Count > 0 && !pooled ) {
				pooled = free.Pop() ;
			}

			if( !pooled ) {
				if( logCreation ) {
					Logger.DebugCh( "MPool", "Pool empty, instantiating", prefab.name ) ;
				}
				pooled = Create( parent ) ;
			} else {
				pooled.transform.SetParent( parent, false ) ;
				pooled.gameObject.SetActive( true ) ;
			}

			foreach( var poolable in pooled.GetComponents<IPoolableGameObject>() ) {
				poolable.OnPoolAwake() ;
			}
			return pooled ;
		}

		// Makes count sleeping instances ready for later.
		public void Fill( int count )
		{
			for( int i = 0 ; i < count ; i++ ) {
				var pooled = Create( container ) ;
				pooled.gameObject.SetActive( false ) ;
				free.Push( pooled ) ;
			}
		}

		public void Release( PooledGameObject pooled )
		{
			if( !pooled || free.Contains( pooled ) ) {
				return ;
			}

			foreach( var poolable in pooled.GetComponents<IPoolableGameObject>() ) {
				poolable.OnPoolSleep() ;
			}

			if( !container ) {
				Object.Destroy( pooled.gameObject ) ;
				return ;
			}

			pooled.gameObject.SetActive( false ) ;
			pooled.transform.SetParent( container, false ) ;
			free.Push( pooled ) ;
		}

		private PooledGameObject Create( Transform parent )
		{
			GameObject instance = Object.Instantiate( prefab, parent, false ) ;
			instance.name = prefab.name ;
			PooledGameObject pooled = instance.GetComponent<PooledGameObject>() ;
			if( !pooled ) {
				pooled = instance.AddComponent<PooledGameObject>() ;
			}
			pooled.Pool = this ;
			return pooled ;
		}
	}
}
