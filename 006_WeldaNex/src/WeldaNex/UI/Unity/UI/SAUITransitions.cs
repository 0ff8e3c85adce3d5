/*
 * Keeps one current transition overlay for the SARootUI on the same object. Show reuses that
 * transition while it is fading in or faded in. Otherwise it instantiates the prefab registered
 * under the name, or a bare SAUIDefaultTransition, places it under the root's transition layer and
 * locks interaction. Show returns the lock from Retain for the caller to release. State, progress
 * and text calls forward to the current transition, with defaults when there is none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace pelvotro.unityui {

	[RequireComponent(typeof(SARootUI))]
	public class SAUITransitions : MonoBehaviour {
		
		#region Basic Public Interface
		
		public bool FadedOut { get { return Current ? Current.FadedOut : true; } }
		public bool Transitioning { get { return (Current ? Current.Transitioning : false); } }

		#endregion
		
		#region Methods called by monobehavior lifecycle
		
		protected virtual void Awake() {
			rootUi = GetComponent<SARootUI>();
		}
		
		#endregion
		
		#region Transition Locking
		
		public SAUITransitionLock Show(string name = null) {
			return TryShow (name).Retain ();
		}
		
		/// <summary>
		/// Takes a lock immediately and returns a callback that passes its argument on, then
		/// releases that lock.
		/// </summary>
		public Action<T> ShowUntil<T>(Action<T> callback, string name = null) {
			SAUITransitionLock tLock = Show (name);
			
			Action<T> wrappedCallback = (wrappedCallbackParam) => {
				callback(wrappedCallbackParam);
				tLock.Release();
			};
			
			return wrappedCallback;
		}
		
		public SAUITranstionState State { get { return Current ? Current.State : SAUITranstionState.FadedOut; } }
		
		#endregion
		
		#region Settings and Configuration
		
		public void ReleaseAllLocks () {
			if (Current) {
				Current.ReleaseAll ();
			}
		}
		
		public void RegisterDefaultTransition(SAUITransition prefab) {
			typeToPrefabMap[string.Empty] = prefab;
		}
		
		public void RegisterTransitionType(SAUITransition prefab, string name) {
			typeToPrefabMap[name] = prefab;
		}
		
		protected virtual SAUITransition GetPrefab(string name) {
			SAUITransition prefab = null;
			typeToPrefabMap.TryGetValue(name, out prefab);
			return prefab;
		}
		
		#endregion
		
		#region Transition Manipulation & Control
		
		public void SetText(string text, int layer = 0) {
			if (Current) {
				Current.SetText(text, layer);
			}
		}
		
		public virtual float Progress {
			get {
				return Current ? Current.Progress : 0f;
			}
			set {
				if (Current) {
					Current.Progress = value;
				}
			}
		}

		public void AddFakeProgress() {
			float dt = Time.deltaTime;
			// Adds at most a quarter of progress per second, shrinking near 1: at Progress 0.9
			// with a 0.02 s frame it adds min(0.25, 0.1) × 0.02 = 0.002.
			Progress += (Mathf.Min(.25f, 1f - Progress)) * dt;
		}
		
		public virtual void FastForward() {
			if (Current) {
				Current.FastForward();
			}
		}
		
		#endregion
		
		#region Getting an instance to show/hide
		
		private SAUITransition TryShow (string name) {
			// A transition that is fading out or faded out is not reused; Current is overwritten
			// with a new instance.
			if (Current && State != SAUITranstionState.FadingOut && State != SAUITranstionState.FadedOut) {
				return Current;
			}
			
			if (name == null) {
				name = string.Empty;
			}
			// A null name was mapped to the empty key that RegisterDefaultTransition fills; an
			// unregistered name yields null and falls through to a new default transition.
			SAUITransition template = GetPrefab(name);
			if (template) {
				Current = Object.Instantiate(template.gameObject).GetComponent<SAUITransition>();
			} else {
				var go = new GameObject("DefaultTransition", typeof (SAUIDefaultTransition));
				Current = go.GetComponent<SAUIDefaultTransition>();
			}
			
			SetupCurrentTransition();
			return Current;
		}
		
		/// <summary>
		/// Relies on rootUi, which is set in Awake, so Show must not run before Awake.
		/// </summary>
		protected virtual void SetupCurrentTransition() {
			Current.LockInteraction(rootUi);
			Current.transform.SetParent(rootUi.TransitionLayer, false);
			Current.gameObject.SetActive(true);
		}
		
		#endregion
		
		#region private state
		
		private SAUITransition Current;
		protected SARootUI rootUi;
		private Dictionary<string, SAUITransition> typeToPrefabMap = new Dictionary<string, SAUITransition>();
		
		#endregion
	}
}
