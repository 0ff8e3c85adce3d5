using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace pelvotro.unityui
{
	/// <summary>
	/// Symbol that overrides the size of a menu item based apon a parent layout.
	/// Note that this component adds overhead (at least right now during spawn)
	/// and should be sparingly added only where needed.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
    public class UILockedSizeSymbol : MonoBehaviour, SymbolPrePostSpawnable
    {
        #region Editable fields

        /// <summary>
        /// If true, this will lock the width of the attached label to
        /// the width of the tempSpawnedobject matching size.
        /// </summary>
		public bool LockWidth;

        /// <summary>
        /// If true, this will lock the height of the attached label to
        /// the height of the tempSpawnedobject matching size.
        /// </summary>
        public bool LockHeight;

        /// <summary>
        /// Internal variable used to store our set locked size
        /// </summary>
        [SerializeField]
        [HideInInspector]
        Vector2 originalSize;

        #endregion

        #region ISymbolPrePost implementation

        /// <summary>
        /// No pre-spawn state is kept, so PostSpawnSymbol always receives null data.
        /// </summary>
        public object PreSpawnSymbol()
        {
            return null;
        }
    
        public void PostSpawnSymbol(object data, GameObject tempSpawnedObject)
        {
			RectTransform myRect = GetComponent<RectTransform>();
			RectTransform parentRect = tempSpawnedObject.GetComponent<RectTransform>();

			// If the spawned object has no RectTransform, the stored size is left as it was.
			if(myRect && parentRect)
			{
				// The size is taken from the temporary spawned object, not from this object's own
				// rect.
				originalSize = parentRect.sizeDelta;
				ApplySize();
			}
        }

        public void OnSymbolSpawned()
        {
            ///NO OP
        }

		#endregion

        #region Skinning

        /// <summary>
        /// Applies the skins iff all checks pass.
        /// </summary>
		public void ApplySize()
        {
			RectTransform myRect = GetComponent<RectTransform>();
			if(!myRect) return;

			Vector2 newSize = myRect.sizeDelta;

			// A stored size of zero or less leaves that axis alone. For example, with (0, 40) and
			// both locks on, only the height changes.
			if(LockWidth && originalSize.x > 0f)
			{
				newSize.x = originalSize.x;
			}
			
			if(LockHeight && originalSize.y > 0f)
			{
				newSize.y = originalSize.y;
			}
			
			myRect.sizeDelta = newSize;
        }
       
        #endregion
    }
}
