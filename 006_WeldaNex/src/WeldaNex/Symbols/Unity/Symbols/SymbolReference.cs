using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace pelvotro.unityui
{
	/// <summary>
	/// Symbol reference component, attached to the root instance of a symbol prefab
	/// </summary>
	[ExecuteInEditMode]
	[SelectionBase]
	public sealed class SymbolReference : MonoBehaviour
	{
		#region BindingFlag - Expose the symbol Variable Binding flags to the Editor scripts

		public static BindingFlags VariableBindingFlags()
		{
			return SymbolUtils.VariableBindingFlags;
		}

		#endregion

		#region Unity Editor Symbol Variable Editor Locking

		/// <summary>
		/// Editor locked state stored on the prefab instance at load
		/// </summary>
		public bool ChildrenLocked { get; private set; }
		
		/// <summary>
		/// num of components hidden
		/// </summary>
		public int NumComponentsHidden { get; private set; }

		/// <summary>
		/// This only runs in the editor outside play mode, and it hides the children rather than
		/// just making them read-only.
		/// </summary>
		private void Start()
		{
			if (Application.isEditor && !Application.isPlaying)
			{
				LockChildren(true);
			}
		}

		public void UnlockChildren() 
		{
			if (!Application.isEditor) return;
			
			ChildrenLocked = false;
			SetChildHideFlags(HideFlags.None);
			NumComponentsHidden = 0;
			
			//unlock root components
			foreach (var c in GetComponents<Component>())
			{
				// Destroyed components test false here, so they are skipped.
				if (c)
					c.hideFlags = HideFlags.None;
			}
		}

		public void LockChildren(bool hide = true) 
		{
			if (!Application.isEditor) return;
			
			ChildrenLocked = true;
			SetChildHideFlags(HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable);
			NumComponentsHidden = 0;
			
			//lock root components
			foreach (var c in GetComponents<Component>())
			{
				if (!c) continue;

				// Only spawned components with no symbol features are hidden. Components with
				// pre/post hooks or symbol variables stay editable, and a null list leaves every
				// root component visible.
				if (spawnedComponents != null && spawnedComponents.Contains(c) && !SymbolUtils.HasSymbolFeatures(c))
				{
					NumComponentsHidden++;
					
					if (hide)
						c.hideFlags = HideFlags.HideInInspector;
					else
						c.hideFlags = HideFlags.NotEditable;
				}
				else
				{
					c.hideFlags = HideFlags.None;
				}
			}
		}
		
		/// <summary>
		/// Sets the hideflags on all children objects EXCEPT this symbol instance. 
		/// </summary>
		private void SetChildHideFlags(HideFlags flags)
		{
			if (!Application.isEditor) return;
			
			Transform root = transform;
			foreach (var child in GetComponentsInChildren<Transform>(true))
			{
				// GetComponentsInChildren includes the root's own transform. Skipping it keeps the
				// instance itself selectable.
				if (child == root) continue;
				child.hideFlags = flags;
			}
		}

		#endregion
		
		#region Unity Spawner Callbacks
		/// <summary>
		/// Sent allong with data provided when instantiated via symbol spawning
		/// If we are a symbol, we will stay locked.
		/// </summary>
		public void OnDespawned()
		{
			if (Application.isEditor)
			{
				UnlockChildren();
				// UnlockChildren cleared the flag, so it is set again: the children are visible
				// but still reported as locked.
				ChildrenLocked = true;
			}
		}

		public string SymbolName;

		#endregion

		/// <summary>
		/// Restores the hide flags when the instance is removed in the editor.
		/// </summary>
		private void OnDestroy()
		{
			if (Application.isEditor && !Application.isPlaying)
			{
				UnlockChildren();
			}
		}

		public List<Component> spawnedComponents;
	}
}
