using System;
using UnityEngine;

namespace pelvotro.unityui
{
    /// <summary>
    /// Sort key read by ApplyOrdering from direct children of the sorted parent.
    /// </summary>
    public class SAUIOrdering : MonoBehaviour, SAUIOrderable
    {
        [SerializeField]
        private int _UISortOrdering;

        public int UISortOrder
        {
            get { return _UISortOrdering; }
            set { _UISortOrdering = value; }
        }

        /// <summary>
        /// Example: children with orders 1000, none and -2000 end up as -2000, 0, 1000. The final
        /// loop moves elements to index 0 from last to first, so elements[0] ends up first.
        /// </summary>
        public static void ApplyOrdering(Transform parent)
        {
            //sort the child transforms in the parent by their SAUIOrdering component: <0 is beginning (or throughout), >0 is rendered later (top)
            //higher order gets rendered last (at the end). The group of 0 are the safe area and should be completely sequential in their ordering.
            var childCount = parent.childCount;
            // Any SAUIOrderable supplies the order; a child without one counts as 0.
            var elements = new OrderingElement[childCount];
            for (var i = 0; i < childCount; ++i)
            {
                var t = parent.GetChild(i);
                var order = t.GetComponent<SAUIOrderable>();
                // Array.Sort is not stable. The sibling-index tie-break keeps equal orders in
                // their existing relative order, and all indices are read before any are changed.
                elements[i] = new OrderingElement(t, order == null ? 0 : order.UISortOrder);
            }

            //sorting by order: undefined default are always 0
            Array.Sort(elements, delegate(OrderingElement a, OrderingElement b) { var c = a.order.CompareTo(b.order); return c != 0 ? c : a.transform.GetSiblingIndex().CompareTo(b.transform.GetSiblingIndex()); });

            //reassign the siblings in sequential order (identical sort orders remain in their original relative order placement) so the 0 group sequence remains intact
            for (var i = childCount - 1; i >= 0; --i)
                elements[i].transform.SetSiblingIndex(0);
        }

        private struct OrderingElement
        {
            public Transform transform;
            public int order;

            public OrderingElement(Transform t, int o)
            {
                transform = t;
                order = o;
            }
        }
    }
}
