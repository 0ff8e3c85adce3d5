// Stand-in for uGUI's layout (UnityEngine.UI LayoutGroup, GridLayoutGroup, AspectRatioFitter, LayoutRebuilder
// and the layout interfaces): the built-in groups and fitters hold their settings and place nothing (no
// screen); a rebuild calls the layout methods of the components under the root, as the canvas update does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutController
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; SetDirty(); } }
        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected override void OnEnable() { base.OnEnable(); SetDirty(); }
        protected void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }

        // Places a child along one axis (0 horizontal from the left, 1 vertical from the top) at pos with size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; SetDirty(); } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; SetDirty(); } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; SetDirty(); } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); SetDirty(); } }

        // No screen: the grid does not measure or place its cells.
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class AspectRatioFitter : UIBehaviour, ILayoutController
    {
        [SerializeField] float m_AspectRatio = 1f;

        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }

        // No screen: the fitter does not resize its rect.
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public class LayoutRebuilder
    {
        static readonly List<RectTransform> pending = new List<RectTransform>();

        static LayoutRebuilder()
        {
            EngineLoop.OnLateUpdate += RebuildPending;
            Canvas.willRenderCanvases += RebuildPending;
        }

        // Queues the rect for the rebuild at the end of the frame's updates.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || pending.Any(r => ReferenceEquals(r, rect))) return;
            pending.Add(rect);
        }

        static void RebuildPending()
        {
            var roots = pending.ToArray();
            pending.Clear();
            foreach (var r in roots) if (r != null && r.gameObject.activeInHierarchy) ForceRebuildLayoutImmediate(r);
        }

        // The layout inputs are gathered children first, then the controllers place from the root down:
        // horizontal, then vertical.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            var inParentsFirst = layoutRoot.GetComponentsInChildren<Component>().Where(c => c is MonoBehaviour b && b.isActiveAndEnabled).ToList();
            var inChildrenFirst = Enumerable.Reverse(inParentsFirst).ToList();
            foreach (var e in inChildrenFirst.OfType<ILayoutElement>()) e.CalculateLayoutInputHorizontal();
            foreach (var c in inParentsFirst.OfType<ILayoutController>()) c.SetLayoutHorizontal();
            foreach (var e in inChildrenFirst.OfType<ILayoutElement>()) e.CalculateLayoutInputVertical();
            foreach (var c in inParentsFirst.OfType<ILayoutController>()) c.SetLayoutVertical();
        }
    }
}
