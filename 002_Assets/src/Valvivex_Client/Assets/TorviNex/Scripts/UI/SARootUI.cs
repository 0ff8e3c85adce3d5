/*
 * Builds and owns the persistent root canvas of the UI. On Awake it records itself as the static
 * instance and survives scene loads. It also creates four stretched layer objects (bottom, HUD,
 * dialog, transition), sorts the canvas children by sort order, finds an EventSystem, and finds or
 * adds the dialog and transition components. Callers place prefab instances into a layer through
 * the AddPrefab methods, while dialogs go through SAUIDialogs. After each scene load every layer
 * is emptied except children marked SAUISceneLoadPersisted. An interaction locker switches the
 * EventSystem off through its retained callback and back on through its fully-released callback,
 * and helpers convert between world, viewport, screen and canvas anchor positions.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace pelvotro.unityui
{
    [RequireComponent(typeof(Canvas))]
    public class SARootUI : MonoBehaviour
    {
        /// <summary>
        /// Sort orders handed to SAUIOrdering. Canvas children without an ordering component count
        /// as 0, so the bottom and HUD layers sort before them and the dialog and transition layers
        /// after, with the transition layer on top.
        /// </summary>
        public const int SortOrder_BottomLayer = -2000;
        public const int SortOrder_HudLayer = -1000;
        public const int SortOrder_DialogLayer = 1000;
        public const int SortOrder_TransitionLayer = 2000;

        // UI elements
        public Canvas Canvas { get; private set; }

        public RectTransform CanvasRect { get; private set; }

        public RectTransform BottomLayer { get; private set; }

        public RectTransform HudLayer { get; private set; }

        public RectTransform DialogLayer { get; private set; }

        public RectTransform TransitionLayer { get; private set; }

        // Complex UI components
        public EventSystem EventSystem;

        public virtual SAUIDialogs Dialogs { get; protected set; }

        public virtual SAUITransitions Transitions { get; protected set; }

        // Locking component
        public SALocker InteractionLocker { get; protected set; }

        /// <summary>
        /// True whenever the locker is not unlocked; it needs Awake to have run, since
        /// InteractionLocker is null before that.
        /// </summary>
        public bool InteractionLocked
        {
            get { return !InteractionLocker.Unlocked; }
        }

        // Internal setup
        protected Transform _transform;

        protected virtual void Awake()
        {
            // Any SARootUI that awakes later overwrites this static reference.
            InternalInstance = this;

            // Initial setup to caps/avoid GetComponent calls later
            InteractionLocker = new SALocker(OnInteractionLockRetained, OnInteractionLockFullyReleased);
            _transform = transform;
            Canvas = GetComponent<Canvas>();
            CanvasRect = GetComponent<RectTransform>();

            // Keeps the canvas and its layers across scene changes, which is why OnLevelWasLoaded
            // clears the layers instead.
            DontDestroyOnLoad(gameObject);

            // Layers are built before the dialog component is looked up or added, because
            // SAUIDialogs.Awake reads DialogLayer. When AddComponent adds it below, its Awake runs
            // right away and finds the layer already in place.
            CreateLayers();

            // An EventSystem assigned in the inspector wins; otherwise the first one found on this
            // object or its children is used.
            if (EventSystem == null)
                EventSystem = GetComponentInChildren<EventSystem>();

            if (EventSystem == null)
                Debug.LogError("RooUI is missing reference to EventSystem.");

            // Components already on this object are reused and added only when absent, so a
            // subclass of either type placed here is kept.
            Dialogs = GetComponent<SAUIDialogs>();
            if (Dialogs == null)
                Dialogs = gameObject.AddComponent<SAUIDialogs>();

            Transitions = GetComponent<SAUITransitions>();
            if (Transitions == null)
                Transitions = gameObject.AddComponent<SAUITransitions>();
        }

        protected virtual void Start()
        {
        }

        protected virtual void CreateLayers()
        {
            BottomLayer = CreateLayer("Bottom", _transform, SortOrder_BottomLayer);
            HudLayer = CreateLayer("Huds", _transform, SortOrder_HudLayer);
            DialogLayer = CreateLayer("Dialogs", _transform, SortOrder_DialogLayer);
            TransitionLayer = CreateLayer("Transition", _transform, SortOrder_TransitionLayer);
            
            // Reorders all canvas children, not just the four new layers. Example: with an
            // existing child Safe (no ordering, so 0) the result is Bottom(-2000), Huds(-1000),
            // Safe(0), Dialogs(1000), Transition(2000); children with equal order keep their
            // previous relative order.
            SAUIOrdering.ApplyOrdering(_transform);
        }

        /// <summary>
        /// Creates an empty RectTransform child filling its parent. A sortOrder of 0 adds no
        /// SAUIOrdering, which ApplyOrdering treats the same as an explicit 0. Ordering is not
        /// reapplied here, so a layer made after CreateLayers stays where SetParent put it until
        /// ApplyOrdering runs again.
        /// </summary>
        public RectTransform CreateLayer(string name, Transform parent, int sortOrder = 0)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = go.GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.StretchToParent();

            if (sortOrder != 0)
                go.AddComponent<SAUIOrdering>().UISortOrder = sortOrder;

            return rt;
        }

        public virtual T AddPrefabToUnderlay<T>(T prefab)
            where T : Component
        {
            return AddPrefabToLayer(prefab, BottomLayer);
        }

        public virtual GameObject AddPrefabToUnderlay(GameObject prefab)
        {
            return AddPrefabToLayer(prefab, BottomLayer);
        }

        public virtual T AddPrefabToHud<T>(T prefab)
            where T : Component
        {
            return AddPrefabToLayer(prefab, HudLayer);
        }

        public virtual GameObject AddPrefabToHud(GameObject prefab)
        {
            return AddPrefabToLayer(prefab, HudLayer);
        }

        /// <summary>
        /// A null prefab yields null. The instance is created unparented and then parented with
        /// worldPositionStays false, so the local layout values from the prefab are kept inside the
        /// layer.
        /// </summary>
        public virtual GameObject AddPrefabToLayer(GameObject prefab, RectTransform layer)
        {
            if (prefab == null)
                return null;

            var go = Instantiate(prefab);
            go.transform.SetParent(layer, false);

            return go;
        }

        public virtual T AddPrefabToLayer<T>(T prefab, RectTransform layer)
            where T : Component
        {
            if (prefab == null)
                return null;

            // The component is read back from the new instance, so the result belongs to the
            // clone, not the prefab.
            return AddPrefabToLayer(prefab.gameObject, layer).GetComponent<T>();
        }

        /// <summary>
        /// Delegates to SAUIDialogs, which parents the instance to DialogLayer and makes it the
        /// current dialog.
        /// </summary>
        public virtual T AddDialogPrefab<T>(T prefab)
            where T : SABaseDialog
        {
            return Dialogs.AddDialogPrefab(prefab);
        }

        public virtual GameObject AddDialogPrefab(GameObject prefab)
        {
            return Dialogs.AddDialogPrefab(prefab);
        }

        /// <summary>
        /// Unity calls this after a scene loads. Persisted elements survive, which includes every
        /// SAUITransition since it derives from SAUISceneLoadPersisted.
        /// </summary>
        protected virtual void OnLevelWasLoaded(int level)
        {
            RemoveLayerElements(true);
        }

        public virtual void RemoveLayerElements(bool keepScenePersisted)
        {
            RemoveChildren(BottomLayer, keepScenePersisted);
            RemoveChildren(HudLayer, keepScenePersisted);
            RemoveChildren(DialogLayer, keepScenePersisted);
            RemoveChildren(TransitionLayer, keepScenePersisted);
        }

        /// <summary>
        /// Walks children from last to first index and destroys each one unless keepScenePersisted
        /// is set and it carries SAUISceneLoadPersisted. The truthiness check skips children Unity
        /// already reports as destroyed.
        /// </summary>
        protected virtual void RemoveChildren(RectTransform t, bool keepScenePersisted)
        {
            var count = t.childCount;
            for(var i = count - 1; i >= 0; --i)
            {
                var child = t.GetChild(i);
                if (child)
                {
                    if(!keepScenePersisted || child.GetComponent<SAUISceneLoadPersisted>() == null)
                        Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// True when the EventSystem has a selected object. With ignorePassthrough, a selection
        /// that has SAUITouchPassthrough on itself or on any ancestor does not count.
        /// </summary>
        public virtual bool HasInputActivity(bool ignorePassthrough = false)
        {
            return EventSystem.currentSelectedGameObject != null
                   && (!ignorePassthrough || EventSystem.currentSelectedGameObject.GetComponentInParent<SAUITouchPassthrough>() == null);
        }

        /// <summary>
        /// Hides or shows the whole canvas by toggling the Canvas component; the layers and their
        /// children stay alive.
        /// </summary>
        public virtual void SetDebugVisible(bool visible)
        {
            Canvas.enabled = visible;
        }

        /// <summary>
        /// Returns Vector2.zero for a missing or destroyed camera.
        /// </summary>
        public Vector2 WorldToScreenAnchor(Vector3 worldPoint, Camera cam)
        {
            if (!cam)
                return Vector2.zero;

            return ViewportToAnchorPosition(cam.WorldToViewportPoint(worldPoint));
        }

        /// <summary>
        /// Maps viewport coordinates (0..1) to an offset from the canvas centre in canvas units,
        /// using sizeDelta as the canvas size. Example: a 1920x1080 canvas and viewport (0.75, 0.5)
        /// give (0.75*1920 - 960, 0.5*1080 - 540) = (480, 0).
        /// </summary>
        public Vector2 ViewportToAnchorPosition(Vector3 viewport)
        {
            var width = CanvasRect.sizeDelta.x;
            var height = CanvasRect.sizeDelta.y;
            return new Vector2(viewport.x * width - width * .5f, viewport.y * height - height * .5f);
        }

        /// <summary>
        /// A null camera suits a screen-space overlay canvas.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Vector3 worldPoint, Camera cam = null)
        {
            return RectTransformUtility.WorldToScreenPoint(cam, worldPoint);
        }

        public static Vector3 ScreenToUIWorldPosition(Vector2 screenPos)
        {
            // A null camera is passed, and only the ray origin is returned.
            var ray = RectTransformUtility.ScreenPointToRay(null, screenPos);
            return ray.origin;
        }

        /**
         * Lock/unlock the UI
         **/
        public static SARootUI InternalInstance;

        /// <summary>
        /// Each call takes a token from the shared locker, and input stays off until the locker
        /// invokes its fully-released callback.
        /// </summary>
        public SALocker.LockToken LockInteraction()
        {
            return InteractionLocker.Retain();
        }

        private void OnInteractionLockRetained()
        {
            // Unity's truthiness check skips a missing or destroyed EventSystem.
            if (EventSystem)
                EventSystem.enabled = false;
        }

        private void OnInteractionLockFullyReleased()
        {
            if (EventSystem)
                EventSystem.enabled = true;
        }
    }
}
