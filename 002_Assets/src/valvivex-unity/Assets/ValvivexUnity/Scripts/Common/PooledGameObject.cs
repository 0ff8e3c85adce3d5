/*
 * A component that returns its object to its PrefabPool when one is set, or destroys it otherwise,
 * and fires the Destroyed callback when Unity destroys it.
 */
using System;
using UnityEngine;

namespace pelvotro.utils
{
	public class PooledGameObject : MonoBehaviour
	{
		public PooledGameObject()
			: base()
		{
		}

		public void Release()
		{
			if( Pool != null ) {
				Pool.Release( this );
			} else {
				Destroy( gameObject );
			}
		}

		internal PrefabPool Pool ;
		internal Action Destroyed ;

		void OnDestroy()
		{
			if( Destroyed != null ) {
				Destroyed();
			}
		}

		public static void Release( GameObject go )
		{
			if( go ) {
				PooledGameObject rgo = go.GetComponent<PooledGameObject>() ;
				if( rgo ) {
					rgo.Release();
				} else {
					// GameObjects without this component are logged and destroyed; a null or
					// already destroyed object is ignored.
					Logger.Warn( "Tried to release GameObject not in pool - ", GameObjectUtils.GetHierarchicalPath( go ) );
					Destroy( go );
				}
			}
		}
	}
}
